// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the errors a
// request to the server ends in.
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// The server answered with an error status; Response keeps the answer (its content readable).
    /// </summary>
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response) : base(message)
        {
            Request = request;
            Response = response;
        }

        public HttpRequestMessage Request { get; }

        public HttpResponseMessage Response { get; }
    }

    /// <summary>
    /// The item changed on the server since it was read (its version differs); Value is the
    /// server's copy.
    /// </summary>
    public class MobileServicePreconditionFailedException : MobileServiceInvalidOperationException
    {
        public MobileServicePreconditionFailedException(MobileServiceInvalidOperationException source, JObject value)
            : base(source.Message, source.Request, source.Response)
        {
            Value = value;
        }

        public JObject Value { get; }
    }

    /// <summary>
    /// The server holds an item with the same id already; Value is the server's copy.
    /// </summary>
    public class MobileServiceConflictException : MobileServiceInvalidOperationException
    {
        public MobileServiceConflictException(MobileServiceInvalidOperationException source, JObject value)
            : base(source.Message, source.Request, source.Response)
        {
            Value = value;
        }

        public JObject Value { get; }
    }
}
