/*
 * Enumerates reachability: not reachable, or reachable via carrier data, Wi-Fi or an unknown
 * network.
 */
namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public enum NetworkStatus
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2,
        ReachableViaUnknownNetwork = 3,
    }
}
