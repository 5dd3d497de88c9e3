/*
 * Tracks a worker's shifts and the timed activities booked inside them, on top of a generic data
 * service for shifts. Lookups for today's open shift and its open activities each open a
 * short-lived PdaContext inside the mobile client's collision lock. Creates and updates go through
 * the injected activity service instead. Starting work on a service order closes whatever activity
 * is running, saves it and opens a new one. After each such stop or create, CalculatieTravelTime
 * may insert an extra activity that fills the gap before an activity's start, sized by a value
 * read through the settings service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.EntityFrameworkCore;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class WorkShiftService : GenericDataService<WorkShift>, IWorkShiftService
    {
        private readonly IGenericDataService<WorkShiftActivity> mWorkShiftActivityService;
        private readonly IGenericDataService<PdaInstellingenGebr_device> mPdaSettingsService;
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        /// <summary>
        /// All four dependencies are required. The mobile client goes to the base class and is also
        /// kept here, because every direct query in this class runs under its CollisionLock.
        /// </summary>
        public WorkShiftService(IPdaMobileServiceClient mobileServiceClient, IGenericDataService<WorkShiftActivity> workShiftActivityService, IActivityTracker activityTracker, IGenericDataService<PdaInstellingenGebr_device> pdaSettingsService) : base(mobileServiceClient, activityTracker)
        {
            mWorkShiftActivityService = workShiftActivityService ?? throw new ArgumentNullException(nameof(workShiftActivityService));
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));
            mMobileServiceClient = mobileServiceClient ?? throw new ArgumentNullException(nameof(mobileServiceClient));
        }

        /// <summary>
        /// Returns the open activity (no StopTime) of the given shift that started latest, or null
        /// when none is open. The context is disposed inside the locked delegate, so it never
        /// outlives the lock.
        /// </summary>
        public async Task<WorkShiftActivity> GetActiveWorkShiftActivity(Guid id)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    return await (from w in context.WorkShiftActivity where w.WorkshiftId == id && w.StopTime == null select w).OrderBy( w => w.StartTime).LastOrDefaultAsync();
                }
            });
        }

        /// <summary>
        ///     Get current workshiftpass on activeuser id
        /// </summary>
        /// <param name="currentServicemanId"></param>
        /// <returns></returns>
        public async Task<WorkShift> GetCurrentWorkshift(Guid currentServicemanId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    // This is local midnight today. The filter is strict, so a shift that started
                    // exactly at midnight or on an earlier day is not found, and an open shift
                    // left over from yesterday yields null.
                    var startOfDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    return await (from w in context.WorkShift
                                  where
                                      w.UserId.CompareTo(currentServicemanId) == 0 && w.StartTime > startOfDay &&
                                      w.StopTime == null
                                  orderby w.StartTime
                                  select w).LastOrDefaultAsync();
                }
            });
        }

        /// <summary>
        /// Gives the same result as GetActiveWorkShiftActivity: the latest-started activity of the
        /// shift without a StopTime, or null. WorkshiftActivityAanmaken uses it when the caller
        /// passes no activity.
        /// </summary>
        public async Task<WorkShiftActivity> GetByLastActivityWithoutStoptime(Guid workShiftId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    return await (from x in context.WorkShiftActivity
                                  where x.WorkshiftId == workShiftId && x.StopTime == null
                                  orderby x.StartTime
                                  select x).LastOrDefaultAsync();
                }
            });
        }

        /// <summary>
        /// Returns every activity of the shift, open and closed, earliest start first. An unknown
        /// id gives an empty list.
        /// </summary>
        public async Task<List<WorkShiftActivity>> ListByWorkShift(Guid workShiftId)
        {
            return await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
            {
                using (var context = new PdaContext(false))
                {
                    return await (from x in context.WorkShiftActivity
                                  where x.WorkshiftId == workShiftId
                                  orderby x.StartTime
                                  select x).ToListAsync();
                }
            });
        }

        /// <summary>
        /// Returns false only when there is no shift or it is already stopped. Otherwise it returns
        /// true, whether or not anything was written.
        /// </summary>
        public async Task<bool> TijdRegistratieStart(Guid serviceOrderId, Guid engineerId, WorkShift currentWorkShift, WorkShiftActivity currentWorkshiftActivity)
        {
            if (currentWorkShift == null || currentWorkShift.StopTime.HasValue)
            {
                return false;
            }
            // With no running activity, a new one is simply opened for the order.
            if (currentWorkshiftActivity == null)
            {
                await WorkshiftActivityAanmaken(currentWorkShift.WorkShiftId, serviceOrderId, engineerId, null, null);
                return true;
            }

            // An activity with no order, or with a different order, is closed at the current time
            // and saved. Travel time is then checked against its start before the new activity is
            // created. If the running activity already belongs to this order, nothing is written.
            if (!currentWorkshiftActivity.ServiceOrderId.HasValue || !currentWorkshiftActivity.ServiceOrderId.Value.Equals(serviceOrderId))
            {
                currentWorkshiftActivity.StopTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
                await mWorkShiftActivityService.UpdateAsync(currentWorkshiftActivity);
                await CalculatieTravelTime(currentWorkshiftActivity);
                await WorkshiftActivityAanmaken(currentWorkShift.WorkShiftId, serviceOrderId, engineerId, null, currentWorkshiftActivity);
            }

            return true;
        }

        /// <summary>
        /// Closes the running activity if it is not for the given order, then creates and saves a
        /// new activity that starts now. With an order id the booking type is set to 10. Without
        /// one, a booking type must be supplied or null is returned.
        /// </summary>
        public async Task<WorkShiftActivity> WorkshiftActivityAanmaken(Guid currentWorkShiftId, Guid? serviceOrderId, Guid engineerId, WorkshiftBookingType bookingType = null, WorkShiftActivity workshiftActivity = null)
        {
            // An activity passed in by the caller takes precedence over the database lookup.
            var currentWorkShiftActivity = workshiftActivity ?? await GetByLastActivityWithoutStoptime(currentWorkShiftId);

            if (currentWorkShiftActivity != null)
            {
                // When serviceOrderId is null, any running activity counts as different and is
                // closed.
                if (!currentWorkShiftActivity.ServiceOrderId.HasValue || !currentWorkShiftActivity.ServiceOrderId.Value.Equals(serviceOrderId))
                {
                    currentWorkShiftActivity.StopTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
                    await mWorkShiftActivityService.UpdateAsync(currentWorkShiftActivity);
                    await CalculatieTravelTime(currentWorkShiftActivity);
                }
            }

            var workShiftActivity = new WorkShiftActivity { WorkShiftActivityId = Guid.NewGuid(), WorkshiftId = currentWorkShiftId, StartTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime(), MainMechanicId = engineerId };
            // Id mirrors WorkShiftActivityId as a string, as it does for every activity this class
            // creates.
            workShiftActivity.Id = workShiftActivity.WorkShiftActivityId.ToString();

            if (serviceOrderId.HasValue)
            {
                workShiftActivity.ServiceOrderId = serviceOrderId;
                workShiftActivity.BookingTypeId = 10;
            }
            else
            {
                // This check comes after the running activity was already closed. A null return
                // therefore still leaves that activity stopped and saved.
                if (bookingType == null)
                {
                    return null;
                }
                workShiftActivity.BookingTypeId = bookingType.BookingTypeId;
            }

            // The activity is saved before CalculatieTravelTime runs, so it appears in the
            // activity list that method loads.
            await mWorkShiftActivityService.CreateAsync(workShiftActivity);
            await CalculatieTravelTime(workShiftActivity);

            return workShiftActivity;
        }

        /// <summary>
        /// May add one filler activity that ends where the given activity starts, and returns true
        /// only when it does. The threshold is setting key 21 read as minutes and converted to
        /// seconds; for example "15" gives 900. A missing or unparsable setting gives 0, so any
        /// non-negative gap qualifies. Any exception, such as a shift that cannot be found, is
        /// logged and gives false.
        /// </summary>
        public async Task<bool> CalculatieTravelTime(WorkShiftActivity workShiftActivity)
        {
            try
            {
                var workShift = await GetAsync(x => x.WorkShiftId == workShiftActivity.WorkshiftId);
                // The list is ordered by StartTime, so index 0 is the shift's earliest activity.
                var listWorkShiftActities = await mWorkShiftActivityService.GetAllOrderByAsync(x => x.StartTime, x => x.WorkshiftId == workShiftActivity.WorkshiftId);

                if (!listWorkShiftActities.Any())
                {
                    return false;
                }

                // The filler ends at the given activity's start. Its start and booking type are
                // set by whichever rule below matches.
                var currentWorkShiftActivity = new WorkShiftActivity() { WorkShiftActivityId = Guid.NewGuid(), WorkshiftId = workShift.WorkShiftId, MainMechanicId = workShift.UserId, StopTime = workShiftActivity.StartTime };
                currentWorkShiftActivity.Id = currentWorkShiftActivity.WorkShiftActivityId.ToString();

                var traveTimeInSetting = await mPdaSettingsService.GetAsync(x => x.Settingkey == 21);
                var traveTimeIn = decimal.TryParse(traveTimeInSetting?.Value, out decimal min) ? min * 60 : decimal.Zero;

                //Mobiele aanmelding (startTime Workshift) + ondergrens (Mobiele aanmelding minuten)  heen > huidige Starttijd  
                if (listWorkShiftActities[0].WorkShiftActivityId == workShiftActivity.WorkShiftActivityId && listWorkShiftActities[0].BookingTypeId != 30 && (Decimal)(workShiftActivity.StartTime.Subtract(workShift.StartTime).TotalSeconds) >= traveTimeIn)
                {
                    // This rule applies when the given activity is the first of the shift, is not
                    // itself type 30, and starts at least the threshold after the shift start. The
                    // filler then spans from the shift start. For example, a shift starting at
                    // 08:00 with the first activity at 08:20 gives 1200 s, which is at least 900.
                    currentWorkShiftActivity.BookingTypeId = 30;
                    currentWorkShiftActivity.StartTime = workShift.StartTime;
                    await mWorkShiftActivityService.CreateAsync(currentWorkShiftActivity);
                    return true;
                }

                // Finds the latest-starting closed activity that began before the given one. The
                // given activity itself is excluded because its start is not earlier than its own.
                var lastWorkShiftActity = listWorkShiftActities.FindLast(x => x.StopTime.HasValue && x.StartTime < workShiftActivity.StartTime);

                //Eindtijd van een vorige activiteit +ondergrens (Mobiele aanmelding minuten)  heen > huidige Starttijd
                if (lastWorkShiftActity != null && lastWorkShiftActity.BookingTypeId != 20 && lastWorkShiftActity.BookingTypeId != 30)
                {

                    // The gap is measured from the previous activity's stop. For example, a stop
                    // at 10:00 and a new start at 10:20 with a 900 s threshold gives 1200 s, so a
                    // type 20 filler from 10:00 to 10:20 is saved. A previous activity of type 20
                    // or 30 never produces a filler.
                    if (lastWorkShiftActity.StopTime.HasValue && (Decimal)(workShiftActivity.StartTime.Subtract(lastWorkShiftActity.StopTime.Value).TotalSeconds) >= traveTimeIn)
                    {
                        currentWorkShiftActivity.BookingTypeId = 20;
                        currentWorkShiftActivity.StartTime = lastWorkShiftActity.StopTime.Value;
                        await mWorkShiftActivityService.CreateAsync(currentWorkShiftActivity);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // The logger is resolved from the Caliburn.Micro IoC container only when an error
                // occurs.
                IoC.Get<BusinessLogic.Interfaces.IAPKLogger>().Error(e);
            }
            return false;

        }

        public async Task StopLastActivity(Guid currentServicemanId)
        {
            var currentWorkShiftPass = await GetCurrentWorkshift(currentServicemanId);
            // Without an open shift today or a running activity there is nothing to stop.
            if (currentWorkShiftPass == null) return;
            // Looks up the latest open activity of today's open shift.
            var currentWorkShiftActivity = await GetActiveWorkShiftActivity(currentWorkShiftPass.WorkShiftId);
            if (currentWorkShiftActivity == null) return;
            // Only StopTime is set here. Unlike the other stop paths, no travel-time calculation
            // follows.
            currentWorkShiftActivity.StopTime = Functions.GetCurrentDateTimeIsh().ToUnspecifiedDateTime();
            await mWorkShiftActivityService.UpdateAsync(currentWorkShiftActivity);
        }

        public async Task<List<WorkShiftActivity>> GetProjectWorkShiftActivities(Guid projectId, Guid monteurId)
        {
            // Filtering happens in the activity service and sorting by start time in memory.
            // Activities from any shift, or from none, are included.
            return (from w in await mWorkShiftActivityService.GetAllAsync(w => w.ProjectId == projectId && w.MainMechanicId == monteurId) orderby w.StartTime select w).ToList();
        }

        /// <summary>
        /// Maak een project activiteit aan zonder dat deze aan een profile gekoppeld is
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="monteurId">Monteur id</param>
        /// <param name="startTijd">De aanvang tijd van de activiteit</param>
        /// <param name="stopTijd">De eind tijd van de activiteit</param>
        /// <returns></returns>
        public async Task<WorkShiftActivity> CreateWorkShiftActivity(Guid projectId, Guid monteurId, DateTime startTijd, DateTime stopTijd)
        {
            // An empty WorkshiftId keeps the activity outside any shift. The booking type is fixed
            // to 11, the times come from the caller, and no travel-time filler is computed.
            var workShiftActivity = new WorkShiftActivity() { ProjectId = projectId, WorkShiftActivityId = Guid.NewGuid(), WorkshiftId = Guid.Empty, BookingTypeId = 11, StartTime = startTijd, StopTime = stopTijd, MainMechanicId = monteurId };
            workShiftActivity.Id = workShiftActivity.WorkShiftActivityId.ToString();

            await mWorkShiftActivityService.CreateAsync(workShiftActivity);

            return workShiftActivity;
        }

        /// <summary>
        /// Opslaan workshiftactivity
        /// </summary>
        /// <param name="workShiftActivityId"></param>
        /// <param name="startTijd"></param>
        /// <param name="stopTijd"></param>
        public async Task<WorkShiftActivity> SaveWorkShiftActivity(Guid workShiftActivityId, DateTime startTijd, DateTime stopTijd)
        {
            // Only the start and stop times are overwritten. An unknown id returns null and saves
            // nothing.
            var workShiftActivity = await mWorkShiftActivityService.GetAsync(w => w.WorkShiftActivityId == workShiftActivityId);
            if (workShiftActivity != null)
            {
                workShiftActivity.StartTime = startTijd;
                workShiftActivity.StopTime = stopTijd;

                await mWorkShiftActivityService.UpdateAsync(workShiftActivity);
                return workShiftActivity;
            }
            return null;
        }

        /// <summary>
        /// Update bestaande activiteit
        /// </summary>
        /// <param name="activity"></param>
        public Task UpdateWorkshiftActivity(WorkShiftActivity activity)
        {
            // Passes the activity straight to the activity service, with no collision lock and no
            // null check here.
            return mWorkShiftActivityService.UpdateAsync(activity);
        }
    }
}
