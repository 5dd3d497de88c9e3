using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Extensions
{
    /// <summary>
    /// Lets response text be read whatever charset the server names: the code-page encodings
    /// (e.g. windows-1252) are made available, and a charset that names no known encoding
    /// (e.g. "utf8" or a quoted name) is read as UTF-8 instead of failing the read.
    /// </summary>
    public class EncodingExtensionHandler : DelegatingHandler
    {
        static EncodingExtensionHandler()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Ends in its own HttpClientHandler, so it can be given to an HttpClient alone; a handler
        /// chain may set another InnerHandler before the first request.
        /// </summary>
        public EncodingExtensionHandler()
            : base(new HttpClientHandler())
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);

            var contentType = response.Content?.Headers.ContentType;
            if (!string.IsNullOrWhiteSpace(contentType?.CharSet))
            {
                var charSet = contentType.CharSet.Trim('"', '\'', ' ');
                try
                {
                    Encoding.GetEncoding(charSet);
                    contentType.CharSet = charSet;
                }
                catch (ArgumentException)
                {
                    contentType.CharSet = Encoding.UTF8.WebName;
                }
            }
            return response;
        }
    }
}
