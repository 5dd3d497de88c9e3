/*
 * Prepares the sync client and local store, signs a user in, and removes duplicate category rows.
 * InitAsync ensures a client exists, lets one caller at a time run setup guarded by mInitializing
 * and WaitHandle, and then checks the local database. On a new database it syncs the engineer's
 * record and saves user settings; otherwise it loads the engineer and builds the model, indices
 * and views under the collision lock. LoginAsync sends credentials and device data to a custom
 * login and maps known server error texts to localized messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Helpers;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using SQLitePCL;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        public async Task InitAsync()
        {
            // Set once this call holds mInitializing; only that call frees it again.
            var eigenPass = false;
            try
            {
                // The client is rebuilt when missing or when its sync context is not initialized;
                // if Client is still null afterwards, the whole pass is skipped and only the
                // finally block runs.
                if (Client == null || !Client.SyncContext.IsInitialized)
                    await InitializeClient(SyncURL);

                if (Client != null)
                {
                    // A caller arriving while another call holds the flag waits on WaitHandle
                    // until that call has ended, instead of starting a second pass over the same
                    // store. Taking the flag is one atomic step, so two callers cannot both pass.
                    while (Interlocked.Exchange(ref mInitializing, true))
                        await WaitHandle.WaitAsync(mCancellationToken);
                    eigenPass = true;
                    // Resetting makes callers that arrive later block on WaitHandle until this
                    // pass sets it again in finally.
                    WaitHandle.Reset();

                    // Callers released after a finished pass see IsInitialized and fall straight
                    // through, as does any call with no sync URL configured.
                    if (!IsInitialized && !string.IsNullOrWhiteSpace(SyncURL))
                    {
                        Device.BeginInvokeOnMainThread(() => mUserDialogService.ShowLoading(AppResources.INITIALIZING_DATASERVICE));
                        mLogger.WriteDebug(AppResources.INITIALIZING_DATASERVICE, nameof(InitAsync));

                        PreloadConfigAsync(true);

                        mLogger.WriteDebug(AppResources.DATASERVICE_INITIALIZED, nameof(InitAsync));

                        await CheckForValidDatabase();

                        Medewerker engineer;

                        // NewDatabase selects between first-time setup of user settings and reuse
                        // of the existing store.
                        if (NewDatabase)
                        {
                            mLogger.WriteDebug(AppResources.NEW_DATABASE_DETECTED__BEGINNING_INITIALIZATION_OF_USER_SETTINGS, nameof(InitAsync));

                            var userId = UserConfig.UserId;

                            // Returning here leaves IsInitialized false, so a later call tries the
                            // whole setup again.
                            if (string.IsNullOrWhiteSpace(userId) || Client.CurrentUser == null)
                                return;

                            await SyncMedewerkersAsync(userId);

                            mMedewerkerTable = Client.GetSyncTable<Medewerker>();
                            // The lookup uses the upper-case form of the id; if no record is
                            // found, the pass ends without being marked initialized.
                            engineer = await mMedewerkerTable.LookupAsync(userId.ToUpper());

                            if (engineer == null)
                                return;

                            UserConfig.MedewerkerGuid = engineer.MedewerkerId;

                            // An engineer with no default warehouse is stored with Guid.Empty.
                            UserConfig.MagazijnGuid = engineer.StandaardMagazijnid ?? Guid.Empty;

                            // The updated settings are written to User.config.json with the
                            // client's serializer settings.
                            await ConfigMethods.Save(UserConfig, "User.config.json", Client.SerializerSettings);
                        }
                        else
                        {
                            // If mCurrentEngineerId is null, engineer may be null, and the logger
                            // is then set up with a null name.
                            engineer = await mEmployeeService.GetByIdAsync(mCurrentEngineerId?.ToString().ToUpper());

                            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
                            {
                                await Task.Run(() =>
                                {
                                    using (var context = new PdaContext(true))
                                    {
                                        // Reading Model makes EF Core build the model now, on a
                                        // pool thread and inside the lock, so no other store
                                        // access interleaves with it.
                                        var _ = context.Model;
                                    }
                                });
                                // Indices and views are created in the same locked step, after the
                                // model has been built.
                                mMobileServiceClient.CreateIndices();
                                mMobileServiceClient.CreateViews();
                            });

                        }

                        await SetLoggerAsync(engineer?.VolledigeNaam);

                        // This is set only once either branch has finished without an exception.
                        IsInitialized = true;
                        engineer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure clears the flag, so the next call repeats the setup.
                IsInitialized = false;
                mLogger.Error(ex);
            }
            finally
            {
                // The finally block always hides the dialog and, in the call that holds it, clears
                // the flag and frees the waiters, even on an early return, so the loading overlay
                // cannot stay up.
                Device.BeginInvokeOnMainThread(mUserDialogService.HideLoading);
                if (eigenPass)
                {
                    mInitializing = false;
                    WaitHandle.Set();
                }
                mLogger.WriteDebug(AppResources.DATASERVICE_INITIALIZED, nameof(InitAsync));
            }
        }

        /// <summary>
        /// Returns the signed-in user with an empty message on success, or null with a message on
        /// failure.
        /// </summary>
        public async Task<(MobileServiceUser Client, string Message)> LoginAsync(string username, string password)
        {
            try
            {
                if (Client == null)
                    return (null, AppResources.ERROR_EXECUTING_SYNC_OPERATION);

                var userInfo = new JObject()
                {
                    { "username", username },
                    { "password", password },
                    { "hardwareId", Functions.CalculateMD5Hash(mDevice.DeviceId()) },
                    { "deviceName", mDevice.DeviceName() },
                    {"version", 3}
                };

                var tmpUser = await Client.LoginAsync("custom", userInfo);
                return (tmpUser, "");
            }
            catch (MobileServiceInvalidOperationException exc)
            {
                if (exc.Response?.Content != null)
                {
                    var content = await exc.Response.Content.ReadAsStringAsync();

                    // Only 401 responses are mapped, checked by substring in this order; for
                    // example, a body containing "PASSWORD INCORRECT" yields
                    // IncorrectUserNameOrPassword. Any other body is returned as it is.
                    if (exc.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        if (content.Contains("NOT ALLOWED TO SYNC")) return (null, AppResources.NotAllowedToSync);

                        if (content.Contains("PASSWORD INCORRECT")) return (null, AppResources.IncorrectUserNameOrPassword);

                        if (content.Contains("USER NOT FOUND")) return (null, AppResources.UserNotFound);
                    }

                    return (null, content);
                }

                // A failure with no response content gives null for both the user and the message.
                return (null, null);
            }
            catch (Exception ex)
            {
                // Other exceptions are logged, and their message is passed back to the caller.
                mLogger.Error(ex);
                return (null, ex.Message);
            }
        }

        private async Task RemoveDuplicates()
        {
            var duplicates = await mMobileServiceClient.CollisionLock.ExecuteLocked(async () => {
                using (var context = new PdaContext(false))
                {
                    // The whole table is loaded into memory and grouped on the client by the three
                    // key fields; only groups with more than one row remain.
                    var complexQuery =
                        context.ServiceOrderKeuringsObjectCategorie.ToList()
                            .GroupBy(
                                x =>
                                    new
                                    {
                                        x.ServiceOrderId,
                                        x.KeuringsObjectCategorieId,
                                        x.KeuringsObjectFrequentie
                                    })
                            .Where(y => y.Count() > 1)
                            .ToList();

                    var removeList = new List<ServiceOrderKeuringsObjectCategorie>();

                    foreach (var item in complexQuery)
                    {

                        // The first row of each group is kept; for example, three rows with equal
                        // keys leave one row and put two in the remove list.
                        var valueToKeep = item.FirstOrDefault();
                        // Rows are compared by Id, so a row sharing the kept row's Id is not
                        // removed.
                        removeList.AddRange(item.Where(x => x.Id != valueToKeep.Id));

                    }

                    return removeList;
                }
            });

            // The ids are collected after the lock is released, and the purge below runs outside
            // it.
            var removableIds = duplicates.Select(x => x.Id).ToList();

            // When no duplicates are found, no purge is issued.
            if (removableIds.Any())
            {
                // Purging removes the listed rows from the local sync table.
                await Client.GetSyncTable<ServiceOrderKeuringsObjectCategorie>()
                    .PurgeAsync<ServiceOrderKeuringsObjectCategorie>(x => removableIds.Contains(x.Id));
            }
        }
    }
}
