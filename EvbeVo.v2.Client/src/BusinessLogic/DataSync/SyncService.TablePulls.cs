/*
 * Pulls server rows into the local offline store for the logged-in employee, one table at a time.
 * Appointments use a server-side SQL filter string. Most dependent tables are pulled either per
 * service order or in fixed-size groups of ids read from rows already stored locally. Call order
 * therefore matters: appointment dates are looked up from appointments that must already be local.
 * SyncServiceOrderAsync pulls everything linked to one service order and logs, rather than
 * rethrows, any failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        #region Value Syncing


        #region Tasks

        /// <summary>
        /// Sync afspraken. Als er 1 datum in het verleden ligt, weergeef het wel
        /// </summary>
        /// <returns></returns> 
        async Task SyncAfspraakAsync()
        {
            // The employee id is placed straight into the filter text, and the fragment ends with
            // AND, so the next fragment must always be appended after it.
            var filter = $"medewerkerId = '{UserConfig.MedewerkerGuid}' AND Deleted = 0 AND";

            // Keeps an appointment if its own start, or any of its AfspraakDatum rows, is later
            // than exactly 24 hours before the server's current time. For example, at 10:00 a date
            // of 11:00 the previous day still qualifies, but 09:00 the previous day does not.
            filter += " ((SELECT TOP 1 1 FROM  AfspraakDatum WHERE afspraak.afspraakId = afspraakDatum.afspraakId AND afspraakDatum.datumVan > DATEADD(DAY, -1, GETDATE())) = 1 OR afspraak.datumVan > DATEADD(DAY, -1, GETDATE()))";

            // Drops appointments whose service order has verwerkt = 1; appointments without a
            // matching service order count zero and stay in.
            filter += " AND (SELECT COUNT(*) FROM serviceOrder so WHERE afspraak.serviceOrderId = so.serviceOrderId and so.verwerkt = 1) = 0";
            await Client.GetSyncTable<Afspraak>().CustomSyncTableAsync(filter, Client, Store, mCancellationToken);
        }

        async Task SyncAfspraakDatumAsync()
        {
            // Reads appointment ids from the local table, so SyncAfspraakAsync must run first or
            // no dates are pulled. Distinct runs in memory after the list is loaded.
            var afspraakRelIdArray = (await mAfspraakTable.Select(x => x.AfspraakId).ToListAsync()).Distinct().ToArray();

            var st = Client.GetSyncTable<AfspraakDatum>();
            // Ids are sent in groups of 50, which keeps each Contains query to a bounded number of
            // values.
            await afspraakRelIdArray.Partition(50).ForEachExAsync(async (itm, count) =>
            {
                var ids = itm.ToList();
                // Each group is pulled by AfspraakId, and the same id list is handed to
                // PullIdsAsync alongside the query.
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.AfspraakId)), ids, false);
            });
        }

        async Task SyncContactPersoonAsync(Guid[] soRelIdList)
        {
            var st = Client.GetSyncTable<ContactPersoon>();
            await soRelIdList.Partition(50).ForEachExAsync(async (itm, count) =>
            {
                var ids = itm.ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.RelatieId)), ids, false);
            });
        }

        async Task SyncTaskAsync(Guid[] soTaskIdList)
        {
            var st = Client.GetSyncTable<task>();
            await soTaskIdList.Partition(150).ForEachExAsync(async (itm, count) =>
            {
                // Key is a nullable Guid, so the ids are cast to Guid? for the Contains
                // comparison, while the original Guid batch is passed on to PullIdsAsync.
                var ids = itm.Select(x => (Guid?)x).ToList();
                await PullIdsAsync(st, st.Where(x => ids.Contains(x.Key)), itm, false);
            });
        }
        #endregion

        #region Contract

        async Task SyncContract()
        {
            // Loads the service orders, then runs SyncContractsAsync once per order.
            await (await GetServiceOrdersAsync(false)).ForEachExAsync(SyncContractsAsync);
        }

        #endregion

        #region Locatie

        async Task SyncKeuringsObjectLocatieAsync()
        {
            // The predicate matches no row, so no locations are requested by this query.
            await Client.GetSyncTable<KeuringsObjectLokatie>().SyncTableAsync(Client.GetSyncTable<KeuringsObjectLokatie>().Where(x => false), mCancellationToken);
        }

        async Task SyncKeuringsObjectLokatieForServiceOrdersAsync()
        {
            await (await GetServiceOrdersAsync(false)).ForEachExAsync(SyncLocatieAsync);
        }

        #endregion


        #region Resultaat

        async Task SyncKeuringsResultaatBevindingenAsync()
        {
            await (await GetServiceOrdersAsync(false))
                .ForEachExAsync(x => SyncKeuringsResultaatBevindingenAsync(x, false));
        }

        async Task SyncKeuringsResultaatWerkzaamheden()
        {
            // Relation ids are de-duplicated, so orders sharing one relation trigger only one
            // werkzaamheden pull for it.
            await (await GetServiceOrdersAsync(false)).Select(so => so.RelatieId).Distinct().ToArray()
                .ForEachExAsync(x => SyncKeuringsResultaatWerkzaamhedenAsync(x, false));
        }
        #endregion

        #region Medewerker

        Task SyncMedewerkersAsync(string inlogId)
        {
            // Both sides are upper-cased, so the match ignores case.
            return mMedewerkerTable.SyncTableAsync(
    mMedewerkerTable.Where(x => x.Id.ToUpper() == inlogId.ToUpper()), mCancellationToken);
        }
        #endregion

        #region Keuringsresultaat Vervanging onderdelen

        async Task SynckeuringsResultaatVervangenOnderdeelAsync()
        {
            await (from so in (await GetServiceOrdersAsync(false))
                   select so.ServiceOrderId).ToArray().ForEachExAsync(SyncVervangenOnderdelen);
        }
        #endregion

        #region Monteursorders

        async Task SyncPartsRequestAsync()
        {
            await (await GetServiceOrdersAsync(false)).ForEachExAsync(SyncPartsRequests);

        }
        #endregion

        #region Planning Configurations

        async Task SyncRelatiePlanningConfigAsync()
        {
            await (await GetServiceOrdersAsync(false)).ForEachExAsync(SyncRelatiePlanningConfigForServiceOrderRelatieId);

        }
        #endregion

        #region Servicecategorie Het type keuring

        async Task SyncServiceOrderKeuringsObjectCategorieAsync()
        {
            await (await GetServiceOrdersAsync(false)).ForEachExAsync(SyncKeuringsObjectCategoriesAsync);

        }
        #endregion

        #region notitie
        /// <summary>
        /// alle notitie aan werknemerszijde naar hoofdkantoor
        /// </summary>
        /// <returns></returns>
        async Task SyncNotitiesAsync()
        {
            // Like the location pull, this query's predicate matches no row.
            var query = Client.GetSyncTable<Notities>().Where(x => false);
            await Client.GetSyncTable<Notities>().SyncTableAsync(query, mCancellationToken);
        }
        #endregion

        async Task SyncRelatieSoortnummerAsync(Guid[] soRelIdList, string key)
        {
            var st = Client.GetSyncTable<RelatieSoortnummer>();
            await soRelIdList.Partition(50).ForEachExAsync(async (itm, count) =>
            {
                var ids = itm.ToList();
                // The group index is appended to the caller's key, so every group syncs under its
                // own query id, for example "main" plus the order id plus 0.
                await st.SyncTableAsync(st.Where(x => ids.Contains(x.RelatieId)), mCancellationToken, key + count);
            });
        }

        async Task SyncStamtabelArtikelenAsync()
        {
            var st = Client.GetSyncTable<StamtabelArtikelen>();

            // For a new database, a null result from GetArticleData falls back to only shown
            // articles whose Historie is false or null.
            if (NewDatabase)
            {
                var syncTable = await GetArticleData(st) ??
                    st.Where(x => x.Historie != true && x.Tonen);
                await st.SyncTableAsync(syncTable, mCancellationToken);
            }
            else
            {
                var syncTable = await GetArticleData(st);
                if (syncTable == null)
                {
                    // Without article data on an existing database, the whole table is pulled
                    // through the client without a filter.
                    await this.Client.SyncTableAsync<StamtabelArtikelen>(mCancellationToken);
                }
                else
                {
                    await st.SyncTableAsync(syncTable, mCancellationToken);
                }
            }

        }
        #endregion

        public async Task SyncServiceOrderAsync(ServiceOrder serviceOrder)
        {
            try
            {
                // The order's relation is pulled first, because the lookup below reads it from the
                // local table.
                if (serviceOrder.RelatieId != null)
                    await SyncRelatiesAsync(new[] { serviceOrder.RelatieId.Value }, true);

                // Uses the upper-cased id string of the relation just pulled.
                var soHoofdRel = await mRelatieTable.LookupAsync(serviceOrder.RelatieId.ToString().ToUpper());

                // When the relation has a head relation, that head relation, its soortnummers and
                // its contact persons are pulled too, under a key tied to this order.
                if (soHoofdRel != null && soHoofdRel.HoofdRelatieId.HasValue)
                {
                    await SyncRelatiesAsync(new[] { soHoofdRel.HoofdRelatieId.Value }, true);
                    await
                        SyncRelatieSoortnummerAsync(new[] { soHoofdRel.HoofdRelatieId.Value },
                            "main" + serviceOrder.ServiceOrderId);
                    await SyncContactPersoonAsync(new[] { soHoofdRel.HoofdRelatieId.Value });

                }

                if (serviceOrder.RelatieId != null)
                    await SyncKeuringsObjectenAsync(new[] { serviceOrder.RelatieId.Value }, true);

                // The remaining pulls each take the order or one of its ids; they run one after
                // another, so a failure stops all later steps.
                await SyncLocatieAsync(serviceOrder);
                await SyncKeuringsObjectCategoriesAsync(serviceOrder);
                await SyncPartsRequests(serviceOrder);
                await SyncRelatieSoortnummerAsync(serviceOrder);
                await SyncRelatiePlanningConfigForServiceOrderRelatieId(serviceOrder);

                await SyncKeuringsResultaatBevindingenAsync(serviceOrder, true);
                await SyncKeuringsResultaatWerkzaamhedenAsync(serviceOrder.RelatieId, true);
                await
                     SyncVervangenOnderdelen(serviceOrder.ServiceOrderId);
                await SyncContractsAsync(serviceOrder);
                await SyncContactPersoonAsync(serviceOrder);
                await SyncKeuringsResultaatAsync(serviceOrder);
                await SyncKeuringsResultaatChecklistAsync(serviceOrder.RelatieId);
                await SyncServiceOrderTasks(serviceOrder.ServiceOrderId);
                await SyncAnnotationMapsAsync(serviceOrder);
            }
            catch (Exception ex)
            {
                // The exception is logged with the order number and not rethrown, so callers
                // cannot tell whether every step completed.
                mLogger.WriteDebug("Error SyncServiceOrderAsync serviceorder: " + serviceOrder.Nummer);
                mLogger.Error(ex);
            }
        }
    }
}
