/*
 * Builds and owns the Azure Mobile Apps client that both the local and online service clients use,
 * along with the SQLite store behind its offline sync context. CreateClient checks storage
 * permission and the configured sync URL. The private overload then creates a fresh client,
 * replaces its date converter and, when needed, opens the store and initializes sync against it.
 * Subclasses reach the client through MobileServiceClient and GetSerializer, while indices, views
 * and raw queries run against the store. PostApiAsync and GetApiAsync call API controllers after
 * HasTokenExpired has loaded the stored user and checked the token's expiry.
 */
namespace EvbeVo.v2.Client.Domain.Services.MobileService
{
    using EvbeVo.v2.Client.BusinessLogic.Interfaces;
    using EvbeVo.v2.Client.Data.Queries.Indices;
    using EvbeVo.v2.Client.Data.Queries.Views;
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.MobileService.Handlers;
    using EvbeVo.v2.Client.Domain.Services.MobileService.Sync;
    using EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using EvbeVo.v2.Client.Extensions;
    using EvbeVo.v2.Shared.Common.Models;
    using Microsoft.WindowsAzure.MobileServices;
    using Microsoft.WindowsAzure.MobileServices.Sync;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Domain.Services.MobileService.Converters;

    public abstract class PdaMobileServiceClient
    {
        /// <summary>
        /// The file helper turns this name into the store's path, and every rebuild of the store
        /// opens that same path.
        /// </summary>
        private const string cLocalDbName = "localstore.db";
        private readonly bool mDebugMode;
        private readonly ILocalConfigService mLocalConfigService;
        private readonly IAPKLogger mLogger;
        private readonly IFileHelper mFileHelper;
        private PdaMobileServiceSQLiteStore mStore;
        /// <summary>
        /// Set while the private CreateClient(string) runs; a second call made during that time
        /// returns at once and builds nothing.
        /// </summary>
        private bool mInitializingClient;

        public PdaMobileServiceClient(ILocalConfigService localConfigService, IAPKLogger logger, IFileHelper fileHelper)
        {
            mLocalConfigService = localConfigService;
            mLogger = logger;
            mFileHelper = fileHelper;
            // Read once at construction and passed to each SyncHandler that the store setup
            // creates.
            mDebugMode = Preferences.Get("LoggingMode", false);
        }

        /// <summary>
        /// Returns the client from the last build, or null before the first one; a reference kept
        /// across UpdateSyncUrl still points at the replaced client.
        /// </summary>
        public IMobileServiceClient Client => MobileServiceClient;

        public IPdaMobileServiceSQLiteStore Store => mStore;

        protected IMobileServiceClient MobileServiceClient { get; private set; }

        protected bool IsInitialized { get; private set; }

        /// <summary>
        /// Each call makes a new serializer from the client's current settings, so it carries the
        /// replacement date converter set up in CreateClient(string).
        /// </summary>
        protected JsonSerializer GetSerializer() => JsonSerializer.Create(MobileServiceClient.SerializerSettings);

        /// <summary>
        /// The offline sync table itself, without the id handling of GetTable.
        /// </summary>
        public IMobileServiceSyncTable<T> GetSyncTable<T>() => MobileServiceClient.GetSyncTable<T>();

        /// <summary>
        /// Rebuilds the client for the given URL. It skips the permission and blank URL checks of
        /// CreateClient() and does not set IsInitialized.
        /// </summary>
        public async Task UpdateSyncUrl(string syncUrl)
        {
            await CreateClient(syncUrl);
        }

        /// <summary>
        /// Needs mStore, which stays null until CreateClient(string) has reached its store setup.
        /// </summary>
        public IList<JObject> ExecuteQueryOnStore(string sqlQuere) => mStore.ExecuteQuery(sqlQuere);

        /// <summary>
        /// Runs the index statements in list order, each drop before its create.
        /// </summary>
        public void CreateIndices() => IndexQueries.GetIndexQueries().ForEach(q => ExecuteQueryOnStore(q));

        /// <summary>
        /// Runs the view statements in list order, so views that join others come after them.
        /// </summary>
        public void CreateViews() => new ViewQueries().GetViewQueries().ForEach(q => ExecuteQueryOnStore(q));

        // Prepare Client to initialize (or update) sync context/local storage
        protected async void CreateClient()
        {
            // Check for needed storage permissions
            var readPermissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            // Without granted read permission no client is built and IsInitialized stays false.
            // Because this method is async void, callers such as the online client's constructor
            // carry on without waiting for it.
            if (readPermissionStatus != PermissionStatus.Granted)
            {
                return;
            }

            var syncUrl = mLocalConfigService.GetConfig().SyncUrl;
            if (string.IsNullOrWhiteSpace(syncUrl))
            {
                return;
            }

            await CreateClient(syncUrl);
            // Set once the inner call returns, also when that call returned early because another
            // build was already running.
            IsInitialized = true;
        }

        private async Task CreateClient(string syncUrl)
        {
            if (mInitializingClient)
            {
                return;
            }

            mInitializingClient = true;

            try
            {
                // Each call builds a new client, with the two handlers placed in its HTTP
                // pipeline.
                var client = new MobileServiceClient(
                   syncUrl, new LoggingHandler(), new EncodingExtensionHandler());

                client.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
                client.SerializerSettings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
                // Writes local times with seven fractional second digits and the local offset,
                // giving a time part such as 14:05:09.1234567+02:00.
                client.SerializerSettings.DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffzzz";
                MobileServiceClient = client;
                // The library's ISO converter is removed because Json.NET uses the first matching
                // converter in the list, and it would otherwise win over the converter added at
                // the end.
                var isoDateTimeConverter = MobileServiceClient.SerializerSettings.Converters
                    .FirstOrDefault(x => x.GetType() == typeof(MobileServiceIsoDateTimeConverter));
                if (isoDateTimeConverter != null)
                {
                    MobileServiceClient.SerializerSettings.Converters.Remove(isoDateTimeConverter);
                }

                MobileServiceClient.SerializerSettings.Converters.Add(new PdaMobileServiceDateTimeConverter());

                // The store is rebuilt when none exists yet or when this client's sync context is
                // not yet initialized.
                if (mStore == null || !MobileServiceClient.SyncContext.IsInitialized)
                {
                    var path = await mFileHelper.GetLocalFilePath(cLocalDbName);
                    // The previous store is disposed before a new one is opened on the same file
                    // path.
                    mStore?.Dispose();
                    mStore = new PdaMobileServiceSQLiteStore(path, mLogger);
                    // Tables are defined before InitializeAsync, since a local store takes its
                    // table definitions before the sync context initializes it.
                    // FillNonNullableFields runs only after initialization.
                    mStore.DefineAllInNameSpace(typeof(Medewerker), typeof(IPdaEntity));

                    // With this option, changes made locally and changes pulled from the server
                    // both raise store notifications.
                    await MobileServiceClient.SyncContext.InitializeAsync(mStore, new SyncHandler(mLogger, mDebugMode), StoreTrackingOptions.NotifyLocalAndServerOperations);
                    mStore.FillNonNullableFields(typeof(Medewerker), typeof(IPdaEntity));
                }
            }
            finally
            {
                // Also when a step above throws, so a later call creates the client again.
                mInitializingClient = false;
            }
        }

        /// <summary>
        /// The checks run in this order: an expired token throws before any request is sent, then
        /// 401 or 403 and 404 responses are turned into exceptions.
        /// </summary>
        public async Task<T> PostApiAsync<T>(string controller, object body)
        {
            if (HasTokenExpired())
            {
                throw new UnauthorizedAccessException("Authentication token has expired.");
            }

            // The body is serialized with default JsonConvert settings, not with the client's
            // SerializerSettings and its date converter.
            var response = await MobileServiceClient.InvokeApiAsync(controller, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), HttpMethod.Post, null, null);

            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedAccessException("User was unauthorized to do this request.");
            }

            // Only 401, 403 and 404 are mapped here; any other status falls through and its body
            // is read.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Request could not be made");
            }

            var json = await response.Content.ReadAsStringAsync();
            // An empty or whitespace body throws, so callers never receive a default T.
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new InvalidCastException("Cannot cast null to type: T");
            }

            // Deserialized with default settings, so the client's custom date converter does not
            // apply to the result.
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Makes the same checks in the same order as PostApiAsync, but sends a GET with no body.
        /// </summary>
        public async Task<T> GetApiAsync<T>(string controller)
        {
            if (HasTokenExpired())
            {
                throw new UnauthorizedAccessException("Authentication token has expired.");
            }

            var response = await MobileServiceClient.InvokeApiAsync(controller, null, HttpMethod.Get, null, null);

            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedAccessException("User was unauthorized to do this request.");
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new Exception("Request could not be made");
            }

            var json = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new InvalidCastException("Cannot cast null to type: T");
            }

            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Returns true when the token has no exp claim or its expiry lies in the past. It is also
        /// called for its side effect of setting CurrentUser.
        /// </summary>
        public bool HasTokenExpired()
        {
            if (MobileServiceClient.CurrentUser == null)
            {
                // With no current user set, the stored user id and token become the current user,
                // so later table requests carry those credentials.
                var userConfig = mLocalConfigService.GetUserConfig();
                MobileServiceClient.CurrentUser = new MobileServiceUser(userConfig.UserId)
                {
                    MobileServiceAuthenticationToken = userConfig.Token,
                };
            }

            var token = new JwtSecurityTokenHandler().ReadJwtToken(MobileServiceClient.CurrentUser?.MobileServiceAuthenticationToken);
            // exp holds the expiry in seconds since the Unix epoch.
            var expClaim = token.Claims.FirstOrDefault(x => x.Type.ToString() == "exp");

            if (expClaim == null)
            {
                return true;
            }

            var timeStampText = expClaim.Value;

            // An exp 60 seconds before now returns true and one 60 seconds after now returns
            // false. An unparseable value becomes 0, the epoch itself, which counts as expired.
            return DateTimeOffset.FromUnixTimeSeconds(long.TryParse(timeStampText, out var seconds) ? seconds : 0).UtcDateTime < DateTime.UtcNow;
        }
    }
}
