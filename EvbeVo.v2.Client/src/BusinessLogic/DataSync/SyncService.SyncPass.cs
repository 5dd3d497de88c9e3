using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using Caliburn.Micro;
using Humanizer;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Sentry;
using Splat;


namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// Runs one sync pass and returns whether it succeeded plus a message. With pushOnly, only
        /// local changes are sent and the last-sync time is left unchanged. A null tablesToUpdate
        /// makes the server decide which tables to fetch.
        /// </summary>
        public async Task<(bool success, string message)> SyncAsync(bool pushOnly = false, List<UpdatedTableDefinition> tablesToUpdate = null)
        {
            bool justInitialized = false;
            // Initialisation runs at most once here. If it still fails, the method returns before
            // any dialog, token or engineer state is touched.
            if (!IsInitialized)
            {
                await InitAsync();
                // Only a run that initialised here adds the remote count report and the
                // "initialized database" text to the success message.
                justInitialized = true;
            }
            if (!IsInitialized)
                return (false, "not initialized");
            // A fresh token source is created on every run, so a cancellation from an earlier run
            // does not carry over.
            mCancellationTokenSource = new CancellationTokenSource();
            var progressConfig = new ProgressDialogConfig
            {
                AutoShow = false,
                IsDeterministic = true,
                Title = AppResources.SYNCING.CenterStringWithConstantLength(50)
            };
            var progress = mUserDialogService.Progress(progressConfig);
            mCurrentProcessStep.OnNext(SyncProcessStep.Initialized);
            mObjectsMutated?.Clear();
            // This early return comes before the try block, so the finally block does not run and
            // EndSync is never called for this failure.
            if (!await LoadCurrentEngineer())
            {
                await mUserDialogService.AlertAsync("_Cannot determine current Engineer");
                return (false, "_Cannot determine current Engineer");
            }

            // This stays Guid.Empty if the run fails before StartSync returns. EndSync in the
            // finally block is still called with the empty id.
            Guid syncRunId = Guid.Empty;
            // This placeholder text is what EndSync reports when an early return inside the try
            // leaves the message unchanged.
            var message = AppResources.BusyWith;
            try
            {
                var engineerName = mCurrentEngineer.VolledigeNaam;
                await SetLoggerAsync(engineerName);
                mLogger.WriteDebug(AppResources.STARTED_SYNCING);

                string reason = string.Empty;
                MobileServiceUser user = null;
                // The stored credentials are reused while the token is valid, so a login round
                // trip happens only after expiry.
                if (mMobileServiceClient.HasTokenExpired())
                {
                    (user, reason) = await LoginAsync(mCurrentEngineer?.Inlognaam, UserConfig.Password);
                }
                else
                {
                    user = new MobileServiceUser(UserConfig.UserId) { MobileServiceAuthenticationToken = UserConfig.Token };
                }

                // This return is inside the try, so the finally block still hides the dialog and
                // calls EndSync.
                if (user == null)
                    return (false, reason);

                // The new credentials are persisted before any remote call, so later calls and
                // later runs use the refreshed token.
                UserConfig.User = user;
                UserConfig.UserId = user.UserId;
                UserConfig.Token = user.MobileServiceAuthenticationToken;

                progress.Show();

                if (!await CheckPdaSyncAllowed(engineerName))
                    return (false, AppResources.NotAllowedToSync);

                // The device id is sent as an MD5 hash, the same form EndSync receives below.
                syncRunId = await RemoteService.StartSync(engineerName,
                    Functions.CalculateMD5Hash(mDevice.DeviceId()),
                    mDevice.DeviceName(),
                    UserConfig.MedewerkerGuid.ToString(),
                    Client);

                // The table handles must be assigned before the push and pull that use them.
                mServiceOrderTable = Client.GetSyncTable<ServiceOrder>();
                mInspectionObjectTable = Client.GetSyncTable<KeuringsObject>();
                mRelatieTable = Client.GetSyncTable<Relatie>();
                mMedewerkerTable = Client.GetSyncTable<Medewerker>();
                mRelatiePlanningConfigTable = Client.GetSyncTable<RelatiePlanningConfig>();
                mAfspraakTable = Client.GetSyncTable<Afspraak>();

                mCurrentProcessStep.OnNext(SyncProcessStep.RetrieveSyncTablesCompleted);

                string remoteCountReport = string.Empty;

                // A new database has no local changes to push and no cached items to clean up, so
                // both steps are skipped.
                if (!NewDatabase)
                {
                    (bool pushSucceeded, string pushMessage) = await PushLocalChanges();

                    // If the push fails, nothing is pulled, so pending local changes are not
                    // overwritten by server data.
                    if (!pushSucceeded)
                    {
                        return (false, pushMessage);
                    }

                    remoteCountReport = pushMessage;

                    progress.PercentComplete += 6;
                }

                if (!pushOnly)
                {
                    if (tablesToUpdate == null)
                    {
                        tablesToUpdate = await RetreiveTablesToUpdate();
                    }

                    // ServiceOrder and Afspraak are always pulled, even when the server list or
                    // the caller's list leaves them out. Names are compared without regard to
                    // case.
                    if (!tablesToUpdate.Any(c => c.Name.EqualsNoCase(nameof(ServiceOrder))))
                    {
                        tablesToUpdate.Add(new UpdatedTableDefinition() { Name = nameof(ServiceOrder) });
                    }

                    if (!tablesToUpdate.Any(q => q.Name.EqualsNoCase(nameof(Afspraak))))
                    {
                        tablesToUpdate.Add(new UpdatedTableDefinition() { Name = nameof(Afspraak) });
                    }

                    await SynchronizeTables(tablesToUpdate, progress);

                    // This runs only after the pull, because the pulled rows are the ones it
                    // fills.
                    Store.FillNonNullableFields(typeof(Medewerker), typeof(IPdaEntity));
                    mCurrentProcessStep.OnNext(SyncProcessStep.RetreiveUpdatesCompleted);
                }
                if (!NewDatabase)
                {
                    mCurrentProcessStep.OnNext(SyncProcessStep.CleaningUpExpiredCachedItems);
#if FOREIGN_CODE // CleanupDbAsync is another program's (SyncService.SyncSteps.cs)
                    await CleanupDbAsync();
#endif
                }

                mCurrentProcessStep.OnNext(SyncProcessStep.SynchronizeCompleted);
                var dataService = IoC.Get<IDataService>();
                // The data service's cache is released and reloaded so that it reflects the tables
                // just pulled.
                dataService.Dispose();
                await dataService.PreLoad(false);
                if (dataService.Licentie != null)
                    mCustomizationService.SetTorvirixBE(dataService.Licentie.LicentiehouderNummer);

                await SyncConfigFile(mLogger, dataService, ConfigName);
                // Counts are grouped by kind, for example "Service order: 3 Afspraak: 2".
                var objectsMutated = string.Join(" ",
                    mObjectsMutated.GroupBy(c => c.Key.OperationKind).Select(c =>
                        $"{c.FirstOrDefault().Key.OperationKind.Humanize()}: {c.Sum(q => q.Value)}"));

                var text = $" initialized database {mCurrentEngineer.VolledigeNaam}";

                message = "Succesvol.\r\n" +
                          (justInitialized ? remoteCountReport : string.Empty) + "\r\n" +
                          objectsMutated + "\r\n" +
                          (justInitialized ? text : string.Empty) + " " +
                          (pushOnly ? " alleen verzonden naar server!" : string.Empty);

                // only set lastsync time if push is not the only goal
                if (!pushOnly)
                    UserConfig.LastSyncDateTime =
                        Functions.GetCurrentDateTimeIsh().ToDateTimeOffset()
                            .ToOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));

                SentrySdk.ConfigureScope(scope => scope.SetTag("NetworkAccess", IoC.Get<IDevice>().GetConnectionType().Humanize()));

                mLogger.Write("Synchronosation done", LogLevel.Debug);

                // The flag is cleared only after a full success, so a failed first sync is treated
                // as a new database again next time.
                if (NewDatabase)
                {
                    NewDatabase = false;
                }

                if (await LoadCurrentEngineer())
                    Globals.SetUserEngineer(mCurrentEngineer);

                return (true, message);
            }
            catch (HttpRequestException httpRequestException)
            {
                message = $"HttpRequestException:{httpRequestException.Message}";
                mLogger.Error(httpRequestException);
                await mUserDialogService.AlertAsync(message);
            }
            catch (WebException webException)
            {
                message = $"WebException:{webException.Message}";
                mLogger.Error(webException);
                await mUserDialogService.AlertAsync(message);
            }
            catch (MobileServiceInvalidOperationException e)
            {

                message =
                    $@"Fout. {e.Message}";

                // Reading the body is awaited, but its result is not used.
                await e.Response.Content.ReadAsStringAsync();
                mLogger.Error(e);
            }
            catch (Exception e)
            {
                message = $"Fout. {e.Message}";
                mLogger.Error(e);
            }
            finally
            {

                // This runs on every path after the engineer is loaded, so every started run is
                // also closed on the server.
                progress.Hide();
                var currentEngineer = mCurrentEngineer?.VolledigeNaam;
                await RemoteService.EndSync(currentEngineer,
                    syncRunId, message,
                    UserConfig.MedewerkerGuid.ToString(),
                    Functions.CalculateMD5Hash(mDevice.DeviceId()),
                    mDevice.DeviceName(),
                    Client);
            }

            this.WriteDebug(AppResources.SYNC_COMPLETED);
            // This is reached only after a caught exception, so the returned message is always the
            // error text.
            return (false, message);
        }
    }
}
