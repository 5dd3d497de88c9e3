/*
 * Copies a WorkShiftActivity into a display model that adds formatted dates and times, a total
 * duration and split sort keys. CanEdit compares the record's UpdatedAt with a sync time given by
 * the caller. A missing StopTime shows as empty date and time strings and a total of "N/A".
 */
using EvbeVo.v2.Client.Domain.Entities;


namespace EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;

#nullable enable
using System;

public class WorkshiftActivityListModel : WorkShiftActivity
{
    public WorkshiftActivityListModel() { }

    /// <summary>
    /// Only the listed fields are copied; any other base member keeps its default.
    /// </summary>
    public WorkshiftActivityListModel(WorkShiftActivity workShiftActivity)
    {
        Id = workShiftActivity.Id;
        WorkShiftActivityId = workShiftActivity.WorkShiftActivityId;
        WorkshiftId = workShiftActivity.WorkshiftId;
        BookingTypeId = workShiftActivity.BookingTypeId;
        StartTime = workShiftActivity.StartTime;
        StopTime = workShiftActivity.StopTime;
        ServiceOrderId = workShiftActivity.ServiceOrderId;
        MainMechanicId = workShiftActivity.MainMechanicId;
        Remarks = workShiftActivity.Remarks;
        CorrectionTime = workShiftActivity.CorrectionTime;
        RecordClosed = workShiftActivity.RecordClosed;
        LastModifiedOn = workShiftActivity.LastModifiedOn;
        UpdatedAt = workShiftActivity.UpdatedAt;
        CreatedAt = workShiftActivity.CreatedAt;
        LastModifiedBy = workShiftActivity.LastModifiedBy;
        BookingType = workShiftActivity.BookingType;
        ProjectId = workShiftActivity.ProjectId;
    }


    // Sorting purposes

    public DateTime SortDate => StartTime.Date;
    /// <summary>
    /// Splitting StartTime into date and time of day lets lists group by day and then order within
    /// the day.
    /// </summary>
    public TimeSpan SortTime => StartTime.TimeOfDay;

    public string StartTimeDate => StartTime.ToString("dd-MM-yyyy");
    public string StartTimeTimestamp => StartTime.ToString("HH:mm");
    public string StopTimeDate => StopTime?.ToString("dd-MM-yyyy") ?? "";
    public string StopTimeTimestamp => StopTime?.ToString("HH:mm") ?? "";

    public string TotalTime
    {
        get
        {
            if (StopTime is null)
                return "N/A";


            TimeSpan? timeSpan = StopTime - StartTime;
            // The span goes through its string form and back before formatting as hours and
            // minutes; for example, a start of 08:15 and a stop of 10:45 give "02:30".
            return TimeSpan.Parse(timeSpan.ToString()).ToString(@"hh\:mm");
        }
    }

    /// <summary>
    /// Editing is allowed when no UpdatedAt is recorded or UpdatedAt is later than lastSyncDate;
    /// for example, 10:05 against a sync at 10:00 returns true.
    /// </summary>
    public bool CanEdit(DateTimeOffset lastSyncDate)
    {
        if (UpdatedAt == null)
            return true;

        return UpdatedAt > lastSyncDate;
    }
}
