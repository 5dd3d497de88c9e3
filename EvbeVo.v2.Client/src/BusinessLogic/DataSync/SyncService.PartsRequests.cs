using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Shared.Common.Models;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        private async Task InitializeOEMorLesserUser()
        {
            // Pulls settings rows with an empty employee id together with the current employee's
            // own rows.
            await Client.GetSyncTable<PdaInstellingen>().SyncTableAsync(Client.GetSyncTable<PdaInstellingen>().Where(x => (x.MedewerkerId == Guid.Empty) || x.MedewerkerId == UserConfig.MedewerkerGuid), mCancellationToken, null, null);
        }

        public async Task SyncPartsRequests(ServiceOrder so)
        {
            var partsRequestTable = Client.GetSyncTable<PartsRequest>();

            // The first pull uses the order id as query id, so its incremental sync state is kept
            // per service order.
            await partsRequestTable.SyncTableAsync(partsRequestTable.Where(pR => so.ServiceOrderId == pR.SoId), mCancellationToken, ((PdaEntity)so).Id, null);

            // Open requests of the customer are pulled under the customer id as query id; a
            // missing customer id passes null.
            await partsRequestTable.SyncTableAsync(partsRequestTable.Where(pR => pR.RelatieId == so.RelatieId && pR.Verwerkt == false), mCancellationToken, so.RelatieId?.ToString(), null);
        }

#if FOREIGN_CODE // another program's EOD replication (App.AzureDatabaseClient, KeuringsObjectResult, ElementResult are no types of this program); nothing calls it
        /// <summary>
        /// Azure EOD daemon: Completely synchronizes the local database with the Azure server in the opposite direction of EOD-Replication. (METHOD 2)
        /// Useful for replicating the CURRENT, Finished situation in the local database, UPSERTing entities in the server using the same ID, if needed.
        /// ONLY TO BE USE FOR SENDING/CREATING DATA TO THE SERVER.
        /// </summary>
        public async Task AzureKeuringen(Guid? relatieId, bool overrideDateLimiter = false)
        {
            var koResIds = await Client.GetSyncTable<KeuringsObject>().Where(x => x.RelatieId == relatieId).Select(x => x.KeuringsObjectId).ToEnumerableAsync();
            var koResIdsList = new List<Guid>();
            // Object ids go to the server in batches of 20, which keeps each "Any" filter query
            // small.
            await koResIds.Partition(20).ForEachExAsync(async ids =>
            {
                var koRaList = await App.AzureDatabaseClient.GetTable<KeuringsObjectResult>().Where(x => ids.Any(y => y == x.KeuringsObjectId)).ToListAsync();
                foreach (var koRa in koRaList)
                {
                    if (koRa == null)
                        continue;

                    // Only the first local element result for this combination is handled; any
                    // further matches stay in place.
                    var newElement = (await Client.GetSyncTable<ElementResult>().Where(x => x.KeuringsObjectId == koRa.KeuringsObjectId && x.SiteElement == koRa.SiteElement && x.Element == koRa.Element).ToEnumerableAsync()).FirstOrDefault();
                    //Make sure old elements are overwritten in the client!
                    if (newElement != null)
                    {
                        await Client.GetSyncTable<ElementResult>().PurgeAsync(nameof(ElementResult), x => x.Id == newElement.Id, mCancellationToken);
                    }

                    //Necessery for Pull to work!
                    await App.BackendClient.AddAttachedZintInfoToKoRa(koRa);

                    //Necessery for Pull to work!
                    if (koRa.Jaar != null)
                    {
                        // With several matching settings rows, the last one returned is used; none
                        // leaves the year untouched.
                        var pdaInstelling = (await App.AzureDatabaseClient.GetTable<PdaInstellingen>().Where(x => x.MedewerkerId == koRa.MedewerkerId || x.Relatie.RelatieId == koRa.RelatieId).ToListAsync()).LastOrDefault();

                        // A year before the year after the customer-mode start is cleared; with a
                        // start in 2020, a result for 2020 loses its year and one for 2021 keeps
                        // it.
                        if (pdaInstelling?.BeginKlantmodeJaar != null && koRa.Jaar < pdaInstelling.BeginKlantmodeJaar.Year + 1)
                            koRa.Jaar = null;
                    }

                    //Make sure we overwrite the values in the Client!
                    if (koRa.SiteElementItemResultList != null)
                        await App.BackendClient.AddGemetenWaardeVeldenToKoResClient(koRa);

                    // Any local copy with the server's id is purged first, so the insert below
                    // does not fail on a duplicate key.
                    await Client.GetSyncTable<KeuringsObjectResult>().PurgeAsync(nameof(KeuringsObjectResult), x => x.Id == koRa.Id, mCancellationToken);

                    // A local result for the same object, site element and element but with a
                    // different id would sit beside the server row; it is purged so only the
                    // server's row remains for that combination.
                    var localRa = (await Client.GetSyncTable<KeuringsObjectResult>().Where(x => x.KeuringsObjectId == koRa.KeuringsObjectId && x.SiteElement == koRa.SiteElement && x.Element == koRa.Element).ToEnumerableAsync()).FirstOrDefault();
                    if (localRa != null)
                    {
                        _logger.Info($"KeuringsObjectResult with Conflict ({ids.Count()}/350,000) - {localRa.Id}, Cert: {localRa.Certificaatnr} - {DateTime.Now}");
                        await Client.GetSyncTable<KeuringsObjectResult>().PurgeAsync(nameof(KeuringsObjectResult), x => x.Id == localRa.Id, mCancellationToken);
                    }

                    if (newElement != null)
                    {
                        //Make sure to delete the Element in the ElementResultClient 
                        if (!newElement.IsDeleted)
                            _logger.Info($"Element with Conflict ({newElement.KeuringsObjectId}) - {newElement.Id}, {DateTime.Now}");

                        await Client.GetSyncTable<ElementResult>().PurgeAsync(nameof(ElementResult), x => x.Id == newElement.Id, mCancellationToken);
                    }

                    //Necessery for Pull to work!
                    await Task.WhenAll(
                        SaveGemetenWaardeVelden(koRa)
                    );

                    await Client.GetSyncTable<KeuringsObjectResult>().InsertAsync(koRa, mCancellationToken);
                    // The push is limited to the rows of this inspection object, so pending
                    // changes for other objects stay queued until they are pushed themselves.
                    await Client.GetSyncTable<KeuringsObjectResult>().PushAsync(nameof(KeuringsObjectResult), mCancellationToken, koRa.KeuringsObjectId, null);

                    Device.BeginInvokeOnMainThread(() => _globalEventService.OnSyncSpecificMessage($"Uitgevoerde keuringen voor klant '{relatieId}' bijwerken... {koRa.ElementResult}"));                    
                }
                // The whole batch is recorded even when some objects had no server result, so
                // their element results are pushed later as well.
                koResIdsList.AddRange(ids);
            });

            // Element results are pushed in batches of 500 object ids, only after every result has
            // been replaced and pushed.
            await koResIdsList.Partition(500).ForEachExAsync(async ids => await Client.GetSyncTable<ElementResult>().PushAsync(nameof(ElementResult), mCancellationToken, null, x => ids.Contains(x.KeuringsObjectId)));
        }
#endif
    }
}
