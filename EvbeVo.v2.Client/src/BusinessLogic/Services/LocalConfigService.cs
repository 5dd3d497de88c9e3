/*
 * Supplies the app and user configuration and caches one instance of each. GetConfig and
 * GetUserConfig return the cached object, or create a default one when nothing is cached. The
 * …FromFile methods read config.json or User.config.json through the file helper, deserialize it
 * with Json.NET and replace the cache. The legacy reader uses the same user file but maps it to
 * the older type and caches nothing.
 */
using System;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.BusinessLogic.Services
{
    public class LocalConfigService : ILocalConfigService
    {
        private const string cConfigFileName = "config.json";
        private const string cUserConfigFileName = "User.config.json";

        private readonly IAPKLogger mLogger;
        private readonly IFileHelper mFileHelper;
        private ConfigfileV2 mConfig;
        private UserConfiguration mUserConfiguration;

        public LocalConfigService(IFileHelper fileHelper,IAPKLogger logger)
        {
            mFileHelper = fileHelper;
            mLogger = logger;
        }

        /// <summary>
        /// Falls back to a default-constructed config rather than the file if GetConfigFromFile has
        /// not filled the cache yet.
        /// </summary>
        public ConfigfileV2 GetConfig()
        {
            if (mConfig == null)
            {
                LoadConfig();
            }
            return mConfig;
        }

        private void LoadConfig()
        {
            // Any failure in the constructor is logged before it is rethrown to the caller.
            try
            {
                mConfig = new ConfigfileV2();
            }
            catch (Exception ex)
            {
                mLogger.Error(ex);
                throw ex;
            }
        }

        private void LoadUserConfiguration()
        {
            try
            {
                mUserConfiguration = new UserConfiguration();
            }
            catch (Exception ex)
            {
                mLogger.Error(ex);
                throw ex;
            }
        }

        public UserConfiguration GetUserConfig()
        {
            if (mUserConfiguration == null)
            {
                LoadUserConfiguration();
            }
            return mUserConfiguration;
        }

        /// <summary>
        /// When config.json is absent the cache is left as it is, so the result is null unless
        /// GetConfig or an earlier read filled it.
        /// </summary>
        public async Task<ConfigfileV2> GetConfigFromFile()
        {
            var filePath = await mFileHelper.GetLocalFilePath(cConfigFileName);
            if (mFileHelper.Exists(filePath))
            {
                var fileContents = await mFileHelper.ReadAllText(filePath);
                mConfig = JsonConvert.DeserializeObject<ConfigfileV2>(fileContents);
            }
            return mConfig;
        }

        public async Task<UserConfiguration> GetUserConfigFromFile()
        {
            var filePath = await mFileHelper.GetLocalFilePath(cUserConfigFileName);
            // A missing file yields a fresh default object that is not cached, so a later
            // GetUserConfig still creates its own instance.
            if (!mFileHelper.Exists(filePath))
            {
                return new UserConfiguration();
            }
            // Dates are read as UTC and must match this pattern: seven fractional-second digits
            // followed by a zone offset.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffzzz",
            };
            var fileContents = await mFileHelper.ReadAllText(filePath);
            mUserConfiguration = JsonConvert.DeserializeObject<UserConfiguration>(fileContents, jsonSerializerSettings);

            return mUserConfiguration;
        }

        /// <summary>
        /// Reads the same user file as GetUserConfigFromFile but in the legacy shape, and returns
        /// it without touching the cached user configuration.
        /// </summary>
        public async Task<UserConfigurationLegacy> GetLegacyUserConfigFromFile()
        {
            var filePath = await mFileHelper.GetLocalFilePath(cUserConfigFileName);
            if (!mFileHelper.Exists(filePath))
            {
                return new UserConfigurationLegacy();
            }
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffzzz",
            };
            var fileContents = await mFileHelper.ReadAllText(filePath);
            var configuration = JsonConvert.DeserializeObject<UserConfigurationLegacy>(fileContents, jsonSerializerSettings);
            return configuration;
        }

        public async void DeleteUserConfig()
        {
        }
    }
}
