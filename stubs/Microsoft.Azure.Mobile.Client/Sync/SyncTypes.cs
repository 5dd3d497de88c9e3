// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the types of the
// offline sync push (handler, queued operations, results, errors) and pull options.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    [Flags]
    public enum StoreTrackingOptions
    {
        None = 0,
        NotifyLocalOperations = 1,
        NotifyServerPullOperations = 2,
        NotifyServerPushOperations = 4,
        NotifyServerOperations = NotifyServerPullOperations | NotifyServerPushOperations,
        NotifyLocalAndServerOperations = NotifyLocalOperations | NotifyServerOperations
    }

    public enum MobileServiceTableOperationKind
    {
        Insert = 0,
        Update = 1,
        Delete = 2
    }

    public enum MobileServiceTableOperationState
    {
        Pending = 0,
        Attempted = 1,
        Failed = 2
    }

    public enum MobileServicePushStatus
    {
        Complete = 0,
        InternalError = 1,
        CancelledByToken = 2,
        CancelledByNetworkError = 3,
        CancelledByAuthenticationError = 4,
        CancelledByOperation = 5
    }

    public class PullOptions
    {
        /// <summary>
        /// Rows asked of the server per request.
        /// </summary>
        public int MaxPageSize { get; set; } = 50;
    }

    /// <summary>
    /// One queued local change as handed to the sync handler at push time.
    /// </summary>
    public interface IMobileServiceTableOperation
    {
        MobileServiceTableOperationKind Kind { get; }

        MobileServiceTableOperationState State { get; }

        string ItemId { get; }

        /// <summary>
        /// The item as it stands in the local table (for a delete: as it was deleted).
        /// </summary>
        JObject Item { get; set; }

        /// <summary>
        /// The server table the change belongs to.
        /// </summary>
        IMobileServiceTable Table { get; }

        /// <summary>
        /// Sends the change to the server (insert, update or delete) and gives back the server's
        /// copy of the item (null for a delete).
        /// </summary>
        Task<JObject> ExecuteAsync();
    }

    internal class MobileServiceTableOperation : IMobileServiceTableOperation
    {
        public MobileServiceTableOperation(MobileServiceTableOperationKind kind, MobileServiceTableOperationState state, string itemId, JObject item, IMobileServiceTable table)
        {
            Kind = kind;
            State = state;
            ItemId = itemId;
            Item = item;
            Table = table;
        }

        public MobileServiceTableOperationKind Kind { get; }

        public MobileServiceTableOperationState State { get; internal set; }

        public string ItemId { get; }

        public JObject Item { get; set; }

        public IMobileServiceTable Table { get; }

        public async Task<JObject> ExecuteAsync()
        {
            switch (Kind)
            {
                case MobileServiceTableOperationKind.Insert:
                    return await Table.InsertAsync(Item) as JObject;
                case MobileServiceTableOperationKind.Update:
                    return await Table.UpdateAsync(Item) as JObject;
                default:
                    await Table.DeleteAsync(Item);
                    return null;
            }
        }
    }

    public interface IMobileServiceSyncHandler
    {
        Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation);

        Task OnPushCompleteAsync(MobileServicePushCompletionResult result);
    }

    /// <summary>
    /// An operation the push could not complete, with what the server answered.
    /// </summary>
    public class MobileServiceTableOperationError
    {
        public MobileServiceTableOperationError(MobileServiceTableOperationKind operationKind, string tableName, JObject item, HttpStatusCode? status, string rawResult, Exception error)
        {
            OperationKind = operationKind;
            TableName = tableName;
            Item = item;
            Status = status;
            RawResult = rawResult;
            Error = error;
        }

        public MobileServiceTableOperationKind OperationKind { get; }

        public string TableName { get; }

        public JObject Item { get; }

        public HttpStatusCode? Status { get; }

        public string RawResult { get; }

        public Exception Error { get; }

        public override string ToString() => $"{OperationKind} on {TableName} {Item?.Value<string>(MobileServiceSystemColumns.Id)}: {(int?)Status} {RawResult ?? Error?.Message}";
    }

    public static class MobileServiceInvalidOperationExceptionExtensions
    {
        /// <summary>
        /// The server's answer to a failed table request as a push error.
        /// </summary>
        public static MobileServiceTableOperationError AsTableOperationError(this MobileServiceInvalidOperationException exception)
        {
            var request = exception.Request?.RequestUri?.AbsolutePath.Split('/');
            var tableName = request != null && request.Length > 2 ? Uri.UnescapeDataString(request[2]) : null;
            var raw = exception.Response?.Content?.ReadAsStringAsync().Result;
            var kind = exception.Request?.Method.Method == "POST" ? MobileServiceTableOperationKind.Insert
                : exception.Request?.Method.Method == "DELETE" ? MobileServiceTableOperationKind.Delete
                : MobileServiceTableOperationKind.Update;
            var item = exception is MobileServicePreconditionFailedException precondition ? precondition.Value
                : (exception as MobileServiceConflictException)?.Value;
            return new MobileServiceTableOperationError(kind, tableName, item, exception.Response?.StatusCode, raw, exception);
        }
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushCompletionResult(MobileServicePushStatus status, IEnumerable<MobileServiceTableOperationError> errors)
        {
            Status = status;
            Errors = errors.ToList();
        }

        public MobileServicePushStatus Status { get; }

        public IReadOnlyList<MobileServiceTableOperationError> Errors { get; }
    }

    public class MobileServicePushFailedException : InvalidOperationException
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base($"Push operation has failed ({pushResult.Status}): {string.Join("; ", pushResult.Errors)}", innerException)
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }
}
