/*
 * Sync handler for pushes from the offline store: it logs the push status in debug mode, passes
 * inserts and deletes straight through, and sends updates itself with timing and logging. Update
 * failures are logged with context before being passed on. The two merge helpers copy chosen local
 * fields onto a server copy of an item and take the server's version.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Extensions.Helper;

namespace EvbeVo.v2.Client.Domain.Services.MobileService.Sync{
    internal class SyncHandler : IMobileServiceSyncHandler {
        readonly IAPKLogger mLogger;
        /// <summary>
        /// When set, push results and update timings are written to the debug log.
        /// </summary>
        readonly bool mDebugmode;

        public SyncHandler(IAPKLogger logger, bool debugmode) : base() {
            mLogger = logger;
            mDebugmode = debugmode;
        }

        /// <summary>
        /// Logging errors are caught here so they never affect the push result.
        /// </summary>
        public Task OnPushCompleteAsync(MobileServicePushCompletionResult result) {
            if(mDebugmode) { try { mLogger.WriteDebug($"{result.Status}"); } catch(Exception ex) { mLogger.Error(ex); } }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Deletes and inserts are sent as they are. An update is tried at most three times,
        /// counted by att.
        /// </summary>
        public async Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation) {
            // att restarts at 0 on every call, so attempts are counted within one operation only.
            var att = 0;

            // Sends the local item as an update; a response that is not a JObject comes back as
            // null.
            Func<Task<JObject>> networkOp = async () => {
                return await operation.Table.UpdateAsync(operation.Item) as JObject;
            };

            // Conflicts are logged as exceptions; the local item is not merged with the server
            // value here.
            Func<MobileServiceTableOperationError, Task> conflictHandler = x => Task.Run(() => mLogger.Error(new Exception($"{x}")));

            switch (operation.Kind) {
                    case MobileServiceTableOperationKind.Delete:
                    case MobileServiceTableOperationKind.Insert:
                        // ExecuteAsync runs the library's own handling for these kinds.
                        return await operation.ExecuteAsync();
                    case MobileServiceTableOperationKind.Update:
                        // Each catch below ends with throw, so a failed update stays queued and
                        // the push reports it.
                        while (att < 3) {
                            try {
                                var sw = Stopwatch.StartNew();
                                var serverVersion = await networkOp();
                                sw.Stop();
                                // Timing is logged only in debug mode and covers only the network
                                // call.
                                if (mDebugmode) { mLogger.WriteDebug($"Operation {operation.Kind.ToString()} for Id {operation.ItemId} on {operation.Table.TableName.ToString()}, Time: {sw.Elapsed.ToString()}"); }
                                return serverVersion;
                            } catch (MobileServicePreconditionFailedException mspfe) {
                                // A precondition failure (version mismatch) is logged and rethrown.
                                try { await conflictHandler(mspfe.AsTableOperationError()); } catch(Exception e){ mLogger.Error(e); }
                                throw;
                            } catch (MobileServiceConflictException msce) {
                                // att grows here only when the conflict handler itself throws.
                                try { await conflictHandler(msce.AsTableOperationError()); } catch(Exception e){ mLogger.Error(e);att += 1; }
                                throw;
                            } catch(Exception e) {
                                // Host lookup and page load errors are logged and rethrown; the
                                // operation stays queued for the next push.
                                if(att <= 2 && (e.Message.Contains("Failed to resolve host") || e.Message.Contains("Page load error"))) {
                                    // The logged message carries the attempt number and the table
                                    // so repeated host failures can be traced.
                                    mLogger.Error(new Exception($"{ e.Message} - Attempt to resolve host (att {att + 1}) for {operation.Table.TableName} - Remove table, then pull and push schema", e));
                                    att += 1;
                                    throw;
                                } else {
                                    // Writes a debug line with the attempt number and then logs
                                    // the exception itself.
                                    mLogger.WriteDebug($"{e.Message} - Attempt sync {att + 1} for {operation.Table.TableName}");
                                    mLogger.Error(e);
                                    att += 1;
                                    // Other errors wait three seconds before failing, so a caller
                                    // retrying at once does not hit the backend immediately.
                                    await Task.Delay(3000);
                                    throw;
                                }
                            }
                        };

                        break;
            }
            // Reached when the switch ends without returning.
            return null;
        }

        /// <summary>
        /// Merges a local service order into the server's copy: while the server does not report it
        /// finished, Opmerkingen, ControleVoltooid and the other listed local fields are copied
        /// over; once finished, the server copy is taken as is. The item then carries the server
        /// version, so the next update is checked against it.
        /// </summary>
        void SyncServiceOrder(IMobileServiceTableOperation operation, JObject serverValue) {
            var serverItem = serverValue;
            var propertyNames = new List<string>();

            // The flag is looked up under the FirstCharToLower form of its name; a null value
            // counts as not finished.
            var isFinished = serverItem.GetValue("ControleVoltooid".FirstCharToLower()).Value<bool?>();
            if (isFinished == null || isFinished == false) {
                propertyNames.Add("Opmerkingen");
                propertyNames.Add("ControleVoltooid");
                propertyNames.Add("HandtekeningKlant");
                propertyNames.Add("NaamVanHandtekening");
                propertyNames.Add("DatumControleVoltooid");
                propertyNames.Add("MonteurUitgevoerdId");
            }
            foreach (var propertyName in propertyNames) {
                serverItem[propertyName] = operation.Item[propertyName];
            }
            operation.Item = serverItem;
            operation.Item[MobileServiceSystemColumns.Version] = serverValue[MobileServiceSystemColumns.Version];
        }
        
        /// <summary>
        /// Always copies the thirteen listed local fields onto the server copy, so the device's
        /// values for them win, then takes the server version.
        /// </summary>
        void SyncKeuringsObject(IMobileServiceTableOperation operation, JObject serverValue) {
            var serverItem = serverValue;
            var propertyNames = new List<string>() {
                "Nummmer",
                "Serienummer",
                "RijksTypeKeurnummer",
                "LoopRouteNr",
                "Bouwjaar",
                "KeuringsFrequentie",
                "Lokatiepad",
                "LokatieId",
                "Categorieid",
                "Soortid",
                "Merkid",
                "Typeid",
                "Parentid"
            };

            foreach (var propertyName in propertyNames) {
                serverItem[propertyName] = operation.Item[propertyName];
            }
            operation.Item = serverItem;
            operation.Item[MobileServiceSystemColumns.Version] = serverValue[MobileServiceSystemColumns.Version];
        }
    }
}
