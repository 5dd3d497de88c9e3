/*
 * Resolves a named connector command from PDA settings. A boolean setting picks the source. When
 * it is true, the schedule id and the connector XML are read as two separate settings whose names
 * are built from the command name. Otherwise one older settings value is deserialized, and a fixed
 * set of command names is mapped to its connector entries.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.BusinessLogic.Services
{
    public class PdaConfigService : IPdaConfigService
    {
        private const string cUseNewPdaConfigurationSettingName = "configUseNewPdaConfiguration";
        private const string cOldPdaConfigurationSettingName = "PDAConfig";
        private const string cConnectorConfigPrefix = "connectorConfig";
        private const string cScheduleIdPostFix = "CommandId";
        private const string cConnectorXmlPostFix = "Command";
        
        private readonly IPdaSettingsService mPdaSettingsService;

        public PdaConfigService(IPdaSettingsService pdaSettingsService)
        {
            mPdaSettingsService = pdaSettingsService;
        }

        public async Task<ConnectorCommand> GetConnectorCommand(string commandName)
        {
            var useNewPdaConfigurationSetting = await mPdaSettingsService.GetSetting(cUseNewPdaConfigurationSettingName);
            var useNewPdaConfigurationSettingValue = useNewPdaConfigurationSetting?.Value;
            // A missing setting or value counts as false; any other text must be true or false in
            // any case, or bool.Parse throws.
            if (useNewPdaConfigurationSettingValue == null) 
                useNewPdaConfigurationSettingValue = false.ToString();
            if (bool.Parse(useNewPdaConfigurationSettingValue))
            {
                // For example, "LoopLijstToPdf" gives "connectorConfigLoopLijstToPdfCommandId" and
                // "connectorConfigLoopLijstToPdfCommand".
                var scheduleIdSettingName = cConnectorConfigPrefix+commandName+cScheduleIdPostFix;
                var connectorXmlSettingName = cConnectorConfigPrefix+commandName+cConnectorXmlPostFix;

                // Both settings are fetched in one query; First throws if either is missing, and
                // short.Parse throws if the id is not a 16-bit integer.
                var pdaInstellingen = await mPdaSettingsService.GetAllAsync(pdaSetting => pdaSetting.Setting==scheduleIdSettingName || pdaSetting.Setting==connectorXmlSettingName);
                return new ConnectorCommand
                {
                    ScheduleId = short.Parse(pdaInstellingen.First(setting => setting.Setting.Equals(scheduleIdSettingName)).Value),
                    ConnectorXml = pdaInstellingen.First(setting => setting.Setting.Equals(connectorXmlSettingName)).Value
                };
            }
            else
            {
                var pdaConfigSetting = await mPdaSettingsService.GetSetting(cOldPdaConfigurationSettingName);
                var pdaConfig = OldConfigStringDeserializer.Deserialize(pdaConfigSetting.Value);
                // Only these four names are known on the old path; any other name falls through to
                // null.
                switch (commandName)
                {
                    case "ServiceOrderAanmaken":
                        return pdaConfig.ConnectorConfig.CreateServiceOrder;
                    case "LoopLijstToPdf":
                        return pdaConfig.ConnectorConfig.LoopLijstToPdf;
                    case "PrintLabelServicebon":
                        return pdaConfig.ConnectorConfig.PrintLabelServicebon;
                    case "ServiceOrderToPdf":
                        return pdaConfig.ConnectorConfig.ServiceOrderToPdf;
                }
            }
            return null;
        }
    }
}
