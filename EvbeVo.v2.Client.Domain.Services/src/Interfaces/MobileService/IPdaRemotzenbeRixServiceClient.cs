namespace EvbeVo.v2.Client.Interfaces.MobileService
{
    using EvbeVo.v2.Shared.Common.Models;

    /// <summary>
    /// Client whose tables are the server's own, with no offline queue.
    /// </summary>
    public interface IPdaRemotzenbeRixServiceClient
    {
        IPdaMobileServiceTable<T> GetTable<T>() where T : IPdaEntity;
    }
}
