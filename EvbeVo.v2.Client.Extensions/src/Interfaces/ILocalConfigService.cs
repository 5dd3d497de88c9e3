using System.Threading.Tasks;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    /// <summary>
    /// The device's configuration files: the app configuration and the user's configuration.
    /// </summary>
    public interface ILocalConfigService
    {
        ConfigfileV2 GetConfig();

        Task<ConfigfileV2> GetConfigFromFile();

        UserConfiguration GetUserConfig();

        Task<UserConfiguration> GetUserConfigFromFile();

        Task<UserConfigurationLegacy> GetLegacyUserConfigFromFile();
    }
}
