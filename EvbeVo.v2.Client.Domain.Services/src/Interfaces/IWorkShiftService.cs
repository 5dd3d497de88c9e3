/*
 * Declares the asynchronous contract for WorkShift records and their WorkShiftActivity entries. It
 * covers finding the current shift for a serviceman, finding and stopping activities, creating,
 * saving and updating activities, and listing activities for a project.
 */
using System;
using EvbeVo.v2.Client.Domain.Entities;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IWorkShiftService : IGenericDataService<WorkShift>
    {
        Task<WorkShift> GetCurrentWorkshift(Guid currentServicemanId);

        Task<WorkShiftActivity> GetActiveWorkShiftActivity(Guid id);

        Task StopLastActivity(Guid currentServicemanId);

        Task<WorkShiftActivity> GetByLastActivityWithoutStoptime(Guid workShiftId);

        Task<List<WorkShiftActivity>> ListByWorkShift(Guid workShiftId);

        Task<bool> TijdRegistratieStart(Guid serviceOrderId, Guid engineerId, WorkShift currentWorkShift, WorkShiftActivity currentWorkshiftActivity);

        /// <summary>
        /// serviceOrderId may be null. bookingType and workshiftActivity are optional and default
        /// to null.
        /// </summary>
        Task<WorkShiftActivity> WorkshiftActivityAanmaken(Guid currentWorkShiftId, Guid? serviceOrderId,
            Guid engineerId, WorkshiftBookingType bookingType = null, WorkShiftActivity workshiftActivity = null);

        Task<bool> CalculatieTravelTime(WorkShiftActivity workShiftActivity);
        Task<List<WorkShiftActivity>> GetProjectWorkShiftActivities(Guid projectId, Guid monteurId);
        /// <summary>
        /// CreateWorkShiftActivity works from a projectId and monteurId, while
        /// SaveWorkShiftActivity targets an existing activity by id. Both take start and stop
        /// DateTime values.
        /// </summary>
        Task<WorkShiftActivity> CreateWorkShiftActivity(Guid projectId, Guid monteurId, DateTime startTijd, DateTime stopTijd);
        Task<WorkShiftActivity> SaveWorkShiftActivity(Guid workShiftActivityId, DateTime startTijd, DateTime stopTijd);
        Task UpdateWorkshiftActivity(WorkShiftActivity activity);
    }
}
