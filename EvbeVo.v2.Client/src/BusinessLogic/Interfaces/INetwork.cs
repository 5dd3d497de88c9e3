/*
 * Declares two async reachability checks, one for a host and one for a URL, each bounded by a
 * caller-supplied timeout.
 */
using System;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface INetwork
    {
        Task<bool> IsReachable(string host, TimeSpan timeout);
        Task<bool> UrlExists(string url, TimeSpan timeout);
    }
}
