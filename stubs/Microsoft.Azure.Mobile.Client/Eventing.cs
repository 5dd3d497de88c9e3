// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the kind of a local
// store operation, by which the sync service counts the rows a sync changed.
namespace Microsoft.WindowsAzure.MobileServices.Eventing
{
    public enum LocalStoreOperationKind
    {
        Upsert,
        Delete
    }
}
