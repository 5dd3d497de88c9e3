/*
 * Declares a remote contract that updates a GPS log for a serviceman and device id and returns a
 * bool.
 */
using System;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Remote.Interfaces
{
    public interface IRemoteGpsLogService
    {
        Task<bool> UpdateGpsLog(Guid currentServicemanId, string DeviceID);
    }
}
