/*
 * Sync type values built from bits, some combining others' bits.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    public enum SyncType
    {
        None = 0,
        ServerOnly = 1 << 0,
        ClientOnly = 1 << 1,
        ServerPriority = ServerOnly | 1 << 1,
        ClientPriority = 1 << 2,
        /// <summary>
        /// Ask is 64 | 32 | 3, which is 99.
        /// </summary>
        Ask = 1 << 6 | 1 << 5 | ServerPriority
    }
}
