// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the client that
// talks to the back office over plain JSON/HTTP (see PROTOCOL.md) and owns the offline sync context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// Declares only part of the library's client interface: members such as LogoutAsync, which the
    /// real interface has, are absent here.
    /// </summary>
    public interface IMobileServiceClient
    {
        Uri MobileAppUri { get; }

        MobileServiceUser CurrentUser { get; set; }

        MobileServiceJsonSerializerSettings SerializerSettings { get; set; }

        IMobileServiceSyncContext SyncContext { get; }

        IMobileServiceTable GetTable(string tableName);

        IMobileServiceTable<T> GetTable<T>();

        IMobileServiceSyncTable GetSyncTable(string tableName);

        IMobileServiceSyncTable<T> GetSyncTable<T>();

        Task<MobileServiceUser> LoginAsync(string provider, JObject token);

        Task<JToken> InvokeApiAsync(string apiName, JToken body, CancellationToken cancellationToken = default);

        Task<T> InvokeApiAsync<T>(string apiName, CancellationToken cancellationToken = default);

        Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters, CancellationToken cancellationToken = default);

        Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method, IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters, CancellationToken cancellationToken = default);
    }

    public class MobileServiceClient : IMobileServiceClient, IDisposable
    {
        private const string cAuthHeader = "X-ZUMO-AUTH";
        private readonly HttpClient mHttpClient;

        /// <summary>
        /// The handlers run in the order given, each handing on to the next; the last one hands on
        /// to the network.
        /// </summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            MobileAppUri = new Uri(mobileAppUri.EndsWith("/") ? mobileAppUri : mobileAppUri + "/");
            HttpMessageHandler inner = new HttpClientHandler();
            foreach (var handler in (handlers ?? new HttpMessageHandler[0]).Reverse())
            {
                if (handler is DelegatingHandler delegating)
                {
                    delegating.InnerHandler = inner;
                }

                inner = handler;
            }

            mHttpClient = new HttpClient(inner);
            SerializerSettings = new MobileServiceJsonSerializerSettings();
            SyncContext = new MobileServiceSyncContext(this);
        }

        public Uri MobileAppUri { get; }

        public MobileServiceUser CurrentUser { get; set; }

        public MobileServiceJsonSerializerSettings SerializerSettings { get; set; }

        public IMobileServiceSyncContext SyncContext { get; }

        internal JsonSerializer Serializer => JsonSerializer.Create(SerializerSettings);

        public IMobileServiceTable GetTable(string tableName) => new MobileServiceTable(tableName, this);

        public IMobileServiceTable<T> GetTable<T>() => new MobileServiceTable<T>(MobileServiceSQLiteStoreExtensions.GetTableName(typeof(T)), this);

        public IMobileServiceSyncTable GetSyncTable(string tableName) => new MobileServiceSyncTable(tableName, this);

        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MobileServiceSyncTable<T>(MobileServiceSQLiteStoreExtensions.GetTableName(typeof(T)), this);

        /// <summary>
        /// Signs in with the provider's credentials; the user and token become CurrentUser.
        /// </summary>
        public async Task<MobileServiceUser> LoginAsync(string provider, JObject token)
        {
            var response = await SendJsonAsync(HttpMethod.Post, ".auth/login/" + provider, token, CancellationToken.None);
            CurrentUser = new MobileServiceUser(response["user"]?.Value<string>("userId"))
            {
                MobileServiceAuthenticationToken = response.Value<string>("authenticationToken"),
            };
            return CurrentUser;
        }

        /// <summary>
        /// POSTs the body to the custom API and gives back its JSON answer.
        /// </summary>
        public Task<JToken> InvokeApiAsync(string apiName, JToken body, CancellationToken cancellationToken = default)
        {
            return SendJsonAsync(HttpMethod.Post, ApiPath(apiName, null), body, cancellationToken);
        }

        public async Task<T> InvokeApiAsync<T>(string apiName, CancellationToken cancellationToken = default)
        {
            return ToObject<T>(await SendJsonAsync(HttpMethod.Post, ApiPath(apiName, null), null, cancellationToken));
        }

        public async Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters, CancellationToken cancellationToken = default)
        {
            return ToObject<T>(await SendJsonAsync(method, ApiPath(apiName, parameters), null, cancellationToken));
        }

        /// <summary>
        /// Sends the content as it is and gives back the server's answer whatever its status.
        /// </summary>
        public Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method, IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters, CancellationToken cancellationToken = default)
        {
            return SendAsync(method, ApiPath(apiName, parameters), content, requestHeaders, false, cancellationToken);
        }

        private T ToObject<T>(JToken token) => token == null ? default : token.ToObject<T>(Serializer);

        /// <summary>
        /// A name starting with "/" is a path from the app's root; any other is under "api/".
        /// </summary>
        private static string ApiPath(string apiName, IDictionary<string, string> parameters)
        {
            var path = apiName.StartsWith("/") ? apiName.TrimStart('/') : "api/" + apiName;
            return AddQuery(path, parameters);
        }

        internal static string AddQuery(string path, IDictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return path;
            }

            var query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            return path + (path.Contains("?") ? "&" : "?") + query;
        }

        internal async Task<JToken> SendJsonAsync(HttpMethod method, string path, JToken body, CancellationToken cancellationToken)
        {
            var content = body == null ? null : new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            using (var response = await SendAsync(method, path, content, null, true, cancellationToken))
            {
                var text = await response.Content.ReadAsStringAsync();
                return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
            }
        }

        /// <summary>
        /// Every request carries the signed-in user's token in X-ZUMO-AUTH. With ensureSuccess an
        /// error status becomes a MobileServiceInvalidOperationException (412 and 409 their own
        /// kinds, with the server's copy of the item).
        /// </summary>
        internal async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content, IDictionary<string, string> headers, bool ensureSuccess, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, new Uri(MobileAppUri, path)) { Content = content };
            // Only the auth header is added here; the library's client also sends a
            // ZUMO-API-VERSION header with each request, which this stub leaves out.
            if (CurrentUser?.MobileServiceAuthenticationToken != null)
            {
                request.Headers.Add(cAuthHeader, CurrentUser.MobileServiceAuthenticationToken);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            var response = await mHttpClient.SendAsync(request, cancellationToken);
            if (!ensureSuccess || response.IsSuccessStatusCode)
            {
                return response;
            }

            await response.Content.LoadIntoBufferAsync();
            var text = await response.Content.ReadAsStringAsync();
            var error = new MobileServiceInvalidOperationException(ErrorMessage(response, text), request, response);
            switch (response.StatusCode)
            {
                case HttpStatusCode.PreconditionFailed:
                    throw new MobileServicePreconditionFailedException(error, ParseObject(text));
                case HttpStatusCode.Conflict:
                    throw new MobileServiceConflictException(error, ParseObject(text));
                default:
                    throw error;
            }
        }

        private static string ErrorMessage(HttpResponseMessage response, string text)
        {
            var message = ParseObject(text)?.Value<string>("error");
            if (string.IsNullOrWhiteSpace(message))
            {
                message = string.IsNullOrWhiteSpace(text) ? null : text;
            }

            return message ?? $"The request could not be completed.  ({response.ReasonPhrase})";
        }

        private static JObject ParseObject(string text)
        {
            try
            {
                return JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            mHttpClient.Dispose();
        }
    }
}
