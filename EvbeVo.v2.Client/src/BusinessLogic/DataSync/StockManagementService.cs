/*
 * Wraps stock calls to the backend API, all sent through the Client of the injected ISyncService:
 * listing magezijns, reading one article's current stock in a magezijn, sending a stock update
 * between two magezijns, and reading mutation history. Every method except getMagezijns catches
 * exceptions, logs them through the IAPKLogger resolved from IoC, and returns a neutral value (0,
 * false or an empty list) instead of throwing.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public class StockManagementService
    {
        /// <summary>
        /// Set only in the constructor here; every method reads its Client, so that Client must be
        /// usable before any call.
        /// </summary>
        public ISyncService SyncService;

        public StockManagementService(ISyncService syncService)
        {
            SyncService = syncService;
        }

        /// <summary>
        /// Has no try/catch, so network or deserialization errors reach the caller, unlike the
        /// other methods.
        /// </summary>
        public async Task<List<Magezijn>> getMagezijns()
        {

            return await SyncService.Client.InvokeApiAsync<System.Collections.Generic.List<Magezijn>>("/api/Magezijn/AllWithoutArticles", new System.Threading.CancellationToken());
        }

        /// <summary>
        /// Downloads the whole magezijn with its article list and reads HuidigeVoorraad of the
        /// first entry whose ArtikelNummer equals artikel; the result can be null when that field
        /// is null.
        /// </summary>
        public async Task<decimal?> getAantal(Guid magezijn, Guid artikel)
        {
            // Stays 0 when the request or lookup throws; for example, if no entry matches artikel,
            // FirstOrDefault gives null, the property read throws, and 0 is returned after
            // logging.
            decimal? returnAantal = 0;

            try
            {
                var mag = await SyncService.Client.InvokeApiAsync<Magezijn>("/api/Magezijn/" + magezijn, HttpMethod.Get, null, new System.Threading.CancellationToken());
                returnAantal = mag.Artikelen.FirstOrDefault(x => x.ArtikelNummer == artikel).HuidigeVoorraad;
            }
            catch (Exception exception)
            {
                var logger = IoC.Get<IAPKLogger>();
                logger.WriteError(exception);
            }
            return returnAantal;
        }
        public async Task<bool> SetAantal(Guid vanMagezijn, Guid naarMagezijn, Guid artikel, decimal aantal)
        {
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "vanMagezijnId", vanMagezijn },
                    { "naarMagezijnId", naarMagezijn },
                    { "artikelId", artikel },
                    { "nieuwVoorraad", aantal }
                };

                // The four values travel as one JSON object string; the response token is
                // converted to bool, so the caller gets the server's answer, or false if anything
                // throws.
                var responce = await SyncService.Client.InvokeApiAsync("/api/Magezijn/UpdateVoorraad", Newtonsoft.Json.JsonConvert.SerializeObject(parameters));

                return responce.ToObject<bool>();

            }
            catch (Exception exception)
            {
                var logger = IoC.Get<IAPKLogger>();
                logger.WriteError(exception);
                return false;
            }
        }
        public async Task<List<VoorraadMutatie>> GetHistorie()
        {
            try
            {
                var resp = await SyncService.Client.InvokeApiAsync<List<VoorraadMutatie>>("/api/Magezijn/getHistorie/", HttpMethod.Get, null, new System.Threading.CancellationToken());
                // Sorted newest first by mutatieDatum here on the client.
                return resp.OrderByDescending(x => x.mutatieDatum).ToList();
                

            }
            catch (Exception exception)
            {
                var logger = IoC.Get<IAPKLogger>();
                logger.WriteError(exception);
                return new List<VoorraadMutatie>();
            }
        }

        /// <summary>
        /// Same as GetHistorie() but appends the id to the path, so an id g requests
        /// /api/Magezijn/getHistorie/g.
        /// </summary>
        public async Task<List<VoorraadMutatie>> GetHistorie(Guid artikelId)
        {
            try
            {
                var resp = await SyncService.Client.InvokeApiAsync<List<VoorraadMutatie>>(string.Format("/api/Magezijn/getHistorie/{0}", artikelId), HttpMethod.Get, null, new System.Threading.CancellationToken());

                return resp.OrderByDescending(x => x.mutatieDatum).ToList();


            }
            catch (Exception exception)
            {
                var logger = IoC.Get<IAPKLogger>();
                logger.WriteError(exception);
                return new List<VoorraadMutatie>();
            }
        }
    }
}
