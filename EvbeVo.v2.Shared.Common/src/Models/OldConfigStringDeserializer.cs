/*
 * Turns a legacy configuration string into a PdaConfig. The outer JSON object holds MergeConfig
 * and ConnectorConfig as string values that are themselves JSON. MergeConfig nests a further JSON
 * string under Value, so each level is parsed separately. Work starts from a new PdaConfig, whose
 * defaults remain for any part the input lacks. Malformed JSON at any level makes JObject.Parse
 * throw, and nothing here catches it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvbeVo.v2.Shared.Common.Models
{
    [Obsolete]
    public static class OldConfigStringDeserializer
    {
        /// <summary>
        /// Property names looked up in the legacy JSON at their different nesting levels.
        /// </summary>
        const string MergeConfigJsonName = "MergeConfig";
        const string ConnectorConfigJsonName = "ConnectorConfig";
        const string MergConfigValueJsonName = "Value";
        const string BarcodeRegexJsonName = "BarcodeRegex";
        const string BlockadesJsonName = "Blockades";
        const string ServiceOrderNaarPdfJsonName = "ServiceOrderNaarPdf";
        const string LooplijstNaarPdfJsonName = "LooplijstNaarPdf";
        const string PrintLabelServicebonJsonName = "PrintLabelServicebon";
        const string AfspraakStatusJsonName = "AfspraakStatus";

        public static PdaConfig Deserialize(string pdaConfigString)
        {
            PdaConfig toReturn = new PdaConfig();
            var jsonObject = JObject.Parse(pdaConfigString);

            if (jsonObject.TryGetValue(MergeConfigJsonName, out var mergeConfigToken))
            {
                string mergeConfigString = mergeConfigToken.Value<string>();
                // A JSON null value gives a null string, which skips the whole merge part.
                if (mergeConfigString != null)
                {
                    // Found a valid "MergeConfig". Now try to get values in there.
                    if (JObject.Parse(mergeConfigString).TryGetValue(MergConfigValueJsonName,
                        out var value))
                    {
                        // The inner Value must be a string holding JSON object text; it is parsed
                        // as a third level.
                        JObject mergeConfigObject = JObject.Parse(value.Value<string>());
                        string barcodeRegex = mergeConfigObject.Value<string>(BarcodeRegexJsonName);
                        if (barcodeRegex != null)
                        {
                            // KeyValuePair is a struct, but its Value is a MergeConfig reference,
                            // so this writes into the object held by toReturn. Without a
                            // BarcodeRegex key, the regex stays null.
                            toReturn.MergeConfig.Value.BarcodeRegex = barcodeRegex;
                        }

                        var afspraakStatusToken = mergeConfigObject.Property(BlockadesJsonName);
                        // Blockades is replaced whenever the inner Value exists, even if the JSON
                        // has no Blockades key.
                        toReturn.MergeConfig.Value.Blockades = new ModificationLocks();

                        // A missing Blockades or AfspraakStatus key takes the else branch. A JSON
                        // null under AfspraakStatus still counts as present, because that token is
                        // not a C# null.
                        if (mergeConfigObject[BlockadesJsonName]?[AfspraakStatusJsonName] != null)
                        {
                            // Each key must parse as a Guid for this conversion to succeed.
                            var appointmentStateBlockades = mergeConfigObject[BlockadesJsonName]
                                    ?[AfspraakStatusJsonName]
                                .ToObject<Dictionary<Guid, bool>>();
                            if (appointmentStateBlockades != null)
                            {
                                toReturn.MergeConfig.Value.Blockades.AppointmentStateLocks = appointmentStateBlockades;
                            }
                            
                            // Characteristic locks stay null when the key is missing.
                            toReturn.MergeConfig.Value.Blockades.StamtabelKeuringsObjectkenmerkLocks = mergeConfigObject[BlockadesJsonName]?["stamtabelkeuringsobjectkenmerk"]?.ToObject<Dictionary<string, bool>>();
                        }
                        else
                        {
                            // With no appointment locks in the config, an empty dictionary is
                            // stored rather than null.
                            toReturn.MergeConfig.Value.Blockades.AppointmentStateLocks = new Dictionary<Guid, bool>();
                            // The lookup is case-sensitive, so the key must appear in exactly this
                            // all-lowercase form.
                            toReturn.MergeConfig.Value.Blockades.StamtabelKeuringsObjectkenmerkLocks = mergeConfigObject[BlockadesJsonName]?["stamtabelkeuringsobjectkenmerk"]?.ToObject<Dictionary<string, bool>>();
                        }
                    }

                }
            }

            if (jsonObject.TryGetValue(ConnectorConfigJsonName, out var connectorConfigToken))
            {
                // Like MergeConfig, ConnectorConfig arrives as a JSON string, not as a nested
                // object.
                string connectorConfigString = connectorConfigToken.Value<string>();
                if (connectorConfigString != null)
                {
                    JObject connectorConfigJObj = JObject.Parse(connectorConfigString);

                    // Each command is stored as a pair with Item1 as schedule id and Item2 as XML
                    // template. A command the config lacks stays null.
                    toReturn.ConnectorConfig.ServiceOrderToPdf = connectorConfigJObj.Property(ServiceOrderNaarPdfJsonName) == null ? null : new ConnectorCommand
                    {
                        ScheduleId = connectorConfigJObj.Property(ServiceOrderNaarPdfJsonName).Value
                            .Value<short?>("Item1"),
                        ConnectorXml = connectorConfigJObj.Property(ServiceOrderNaarPdfJsonName).Value
                            .Value<string>("Item2"),
                    };

                    toReturn.ConnectorConfig.LoopLijstToPdf = connectorConfigJObj.Property(LooplijstNaarPdfJsonName) == null ? null : new ConnectorCommand
                    {
                        ScheduleId = connectorConfigJObj.Property(LooplijstNaarPdfJsonName).Value
                            .Value<short?>("Item1"),
                        ConnectorXml = connectorConfigJObj.Property(LooplijstNaarPdfJsonName).Value
                            .Value<string>("Item2"),
                    };

                    toReturn.ConnectorConfig.PrintLabelServicebon = connectorConfigJObj.Property(PrintLabelServicebonJsonName) == null ? null : new ConnectorCommand
                    {
                        ScheduleId = connectorConfigJObj.Property(PrintLabelServicebonJsonName).Value
                            .Value<short?>("Item1"),
                        ConnectorXml = connectorConfigJObj.Property(PrintLabelServicebonJsonName).Value
                            .Value<string>("Item2"),
                    };

                    // This command's key is written inline rather than taken from a constant.
                    // Otherwise it is read like the three commands above.
                    toReturn.ConnectorConfig.CreateServiceOrder = connectorConfigJObj.Property("ServiceOrderAanmaken") == null ? null : new ConnectorCommand
                    {
                        ScheduleId = connectorConfigJObj.Property("ServiceOrderAanmaken").Value
                            .Value<short?>("Item1"),
                        ConnectorXml = connectorConfigJObj.Property("ServiceOrderAanmaken").Value
                            .Value<string>("Item2"),
                    };
                }
            }

            // SyncableDocumentTypes is never filled here and stays null.
            return toReturn;
        }
    }
}
