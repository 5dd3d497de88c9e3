/*
 * Sends device-session and file requests to the mobile app backend. CanSync, StartSync and EndSync
 * post JSON objects to the "DeviceState" custom API, with an actionType and the app version
 * appended to the device name. UploadLargeFiles posts Base64 file content to /api/files, using the
 * name and path as query values. The Send…Command methods look up a named connector command
 * through IPdaConfigService, then pass it to SendToConnector, which queues it at
 * /api/APKconnectorQueue. Each HTTP request carries the caller's token in the X-ZUMO-AUTH header.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Shared.Common;
using Caliburn.Micro;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Collections.Specialized;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public static class RemoteService
    {
        /// <summary>
        /// The reply body is ignored. The result is true when the call completes and false when it
        /// throws for any reason.
        /// </summary>
        public async static Task<bool> CanSync(string hardwareId, string username, string deviceName, string userId, MobileServiceClient sv)
        {
            try
            {
                deviceName = deviceName + " " + VersionTracking.CurrentVersion;
                var requestObjectPostData = new JObject()
                {
                    { "actionType", "canlogin" },
                    { "devToken", "<DEV_TOKEN>" },
                    { "hardwareId", hardwareId },
                    { "gebruiker", username },
                    { "deviceName", deviceName },
                    { "userId", userId }
                };
                await sv.InvokeApiAsync("DeviceState", requestObjectPostData);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the response as a Guid. Unlike CanSync, exceptions are not caught and reach the
        /// caller.
        /// </summary>
        public async static Task<Guid> StartSync(string ingelogdeGebruikersNaam, string hardwareId, string deviceName, string userId, MobileServiceClient sv)
        {
            deviceName = deviceName + " " + VersionTracking.CurrentVersion;
            var requestObjectPostData = new JObject()
            {
                { "actionType", "beginsync" },
                { "devToken", "<DEV_TOKEN>" },
                { "hardwareId", hardwareId },
                { "gebruiker", ingelogdeGebruikersNaam },
                { "userId", userId },
                { "deviceName", deviceName }
            };
            return (await sv.InvokeApiAsync("DeviceState", requestObjectPostData)).ToObject<Guid>();
        }

        /// <summary>
        /// A null client makes this a silent no-op.
        /// </summary>
        public static async Task EndSync(string ingelogdeGebruikersNaam, Guid userActivityId, string opmerking, string userId, string hardwareId, string deviceName, MobileServiceClient sv)
        {
            if (sv == null)
            {
                return;
            }
            deviceName = deviceName + " " + VersionTracking.CurrentVersion;
            var requestObjectPostData = new JObject()
                {
                    { "actionType", "endsync" },
                    { "devToken", "<DEV_TOKEN>" },
                    { "hardwareId", hardwareId },
                    { "gebruiker", ingelogdeGebruikersNaam },
                    { "userId", userId },
                    { "deviceName", deviceName },
                    { "opmerking", opmerking },
                    { "userActivityId", userActivityId }
                };
            await sv.InvokeApiAsync("DeviceState", requestObjectPostData);
        }

        public async static Task<bool> UploadLargeFiles(string authToken, string file, string filePath, byte[] fileContent)
        {
            return await UploadLargeFiles(authToken, file, filePath, String.Empty, fileContent);
        }
        /// <summary>
        /// Returns false on a non-success status or on any exception. Exceptions are logged, never
        /// rethrown.
        /// </summary>
        public async static Task<bool> UploadLargeFiles(string authToken, string fileName, string filePath, string tempFolder, byte[] fileContent)
        {
            var returnValue = true;
            try
            {
                // The Base64 text is then serialised as JSON, so the request body is a quoted JSON
                // string, not raw bytes.
                var fileContentString = Convert.ToBase64String(fileContent);
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("X-ZUMO-AUTH", authToken);
                var uriBuilder = new UriBuilder(IoC.Get<ISyncService>().Client.MobileAppUri);
                // The second argument starts with a slash, so Path.Combine returns it alone, and
                // any path on the app URI is replaced by /api/files.
                uriBuilder.Path = System.IO.Path.Combine(uriBuilder.Path, "/api/files");

                if (string.IsNullOrWhiteSpace(tempFolder))
                {
                    // The prefix is joined with no separator. For example, "/A/b.pdf" becomes
                    // "Documentbeheer/A/b.pdf", but "A/b.pdf" becomes "DocumentbeheerA/b.pdf".
                    filePath = "Documentbeheer" + filePath;
                }
                else
                {
                    // For example, tempFolder "tmp" and filePath "A/b.pdf" give "tmp/A/b.pdf". If
                    // filePath is rooted, Combine returns it unchanged.
                    filePath = System.IO.Path.Combine(tempFolder, filePath);
                }
                NameValueCollection queryValueCollection = new NameValueCollection();
                queryValueCollection.Add("FileName", fileName);
                queryValueCollection.Add("FilePath", filePath);
                uriBuilder.Query = queryValueCollection.ToQueryString();

                var response = await httpClient.PostAsync(uriBuilder.Uri, new StringContent(JsonConvert.SerializeObject(fileContentString), Encoding.UTF8, "application/json"));
                if (!response.IsSuccessStatusCode)
                {
                    returnValue = false;
                }
            }
            catch (Exception ex)
            {
                // By this point filePath may already carry the prefix or temp folder added above.
                IoC.Get<IAPKLogger>().WriteDebug($"File: {fileName} | FilePath {filePath} | tempFolder: {tempFolder}");
                IoC.Get<IAPKLogger>().Error(ex);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Note the argument order passed on: serviceOrderId first, then taskGuid, then mailTo,
        /// which differs from this method's parameter order. Exceptions from GetConnectorCommand
        /// are not caught here.
        /// </summary>
        public async static Task<bool> SendLoopLijstToPdfCommand(string authToken, IPdaConfigService pdaConfigService, Guid taskGuid, Guid serviceOrderId, string mailTo)
        {
            if (pdaConfigService == null)
            {
                return false;
            }
            var connectorCommand = await pdaConfigService.GetConnectorCommand("LoopLijstToPdf");
            return await SendToConnector(authToken, connectorCommand, serviceOrderId.ToString(), taskGuid.ToString(), mailTo);
        }

        public async static Task<bool> SendServiceOrderToPdfCommand(string authToken, IPdaConfigService pdaConfigService, Guid taskGuid, Guid serviceOrderId, string mailTo)
        {
            if (pdaConfigService == null)
            {
                return false;
            }
            var connectorCommand = await pdaConfigService.GetConnectorCommand("ServiceOrderToPdf");
            return await SendToConnector(authToken, connectorCommand, serviceOrderId.ToString(), taskGuid.ToString(), mailTo);
        }

        /// <summary>
        /// Forwards relationId, typeBon and mechanicId, in that order, as command parameters.
        /// </summary>
        public async static Task<bool> SendCreateServiceOrderCommand(string authToken, IPdaConfigService pdaConfigService, Guid relationId, Guid typeBon, Guid mechanicId)
        {
            if (pdaConfigService == null)
            {
                return false;
            }
            var connectorCommand = await pdaConfigService.GetConnectorCommand("ServiceOrderAanmaken");
            return await SendToConnector(authToken, connectorCommand, relationId.ToString(), typeBon.ToString(), mechanicId.ToString());
        }

        /// <summary>
        /// The amount is sent as its decimal string, for example 3 becomes "3".
        /// </summary>
        public async static Task<bool> SendPrintLabelServicebonCommand(string authToken, IPdaConfigService pdaConfigService, Guid serviceOrderId, int amount)
        {
            if (pdaConfigService == null)
            {
                return false;
            }
            var connectorCommand = await pdaConfigService.GetConnectorCommand("PrintLabelServicebon");
            return await SendToConnector(authToken, connectorCommand, serviceOrderId.ToString(), amount.ToString());
        }
        /// <summary>
        /// The payload is built before the try block, so errors while serialising it or while
        /// calling GetCommand propagate. Only failures of the POST itself are turned into false.
        /// CommittedAt uses the device's local time.
        /// </summary>
        private async static Task<bool> SendToConnector(string AuthToken, EvbeVo.v2.Shared.Common.Models.ConnectorCommand connectorCommand, params string[] commandParameters)
        {
            var command = JsonConvert.SerializeObject(new
            {
                Session = 99,
                ScheduleId = connectorCommand.ScheduleId,
                CommittedAt = DateTime.Now,
                Command = connectorCommand.GetCommand(commandParameters)
            });
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("X-ZUMO-AUTH", AuthToken);
            var uriBuilder = new UriBuilder(IoC.Get<ISyncService>().Client.MobileAppUri);
            uriBuilder.Path = System.IO.Path.Combine(uriBuilder.Path, "/api/APKconnectorQueue");
            try
            {
                var response = await httpClient.PostAsync(uriBuilder.Uri, new StringContent(command, Encoding.UTF8, "application/json"));
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Emits one key=value pair for each value, so a key with two values appears twice. Keys
        /// and values are percent-escaped, for example FileName "a b.pdf" becomes
        /// "FileName=a%20b.pdf". An empty collection yields just "?".
        /// </summary>
        static string ToQueryString(this NameValueCollection nvc)
        {
            var array = (from key in nvc.AllKeys
                         from value in nvc.GetValues(key)
                         select string.Format(
                             "{0}={1}",
                             Uri.EscapeDataString(key),
                             Uri.EscapeDataString(value)))
        .ToArray();
            return "?" + string.Join("&", array);
        }
    }
}
