/*
 * Holds a shift's ids, start and stop times, several nullable decimal durations, a closed flag and
 * last-modified stamps. Each setter compares the new value with the current one and returns when
 * they are equal. Otherwise it stores the value and calls the inherited RaisePropertyChanged with
 * the property name. No property is derived from another, so the totals are stored as given and
 * never computed from the times here.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
public class WorkShift : PdaEntity
{
private System.Guid _WorkShiftId;
private System.Guid _UserId;
private System.DateTime _StartTime;
private DateTime? _StopTime;
private decimal? _TravelTime;
private decimal? _LunchTime;
private decimal? _TotalTimeNetto;
private decimal? _TotalTime;
private bool? _RecordClosed;
private System.DateTime? _LastModifiedOn;
private string _LastModifiedBy;
private decimal? _TotalTimeCorrection;

public System.Guid WorkShiftId
{
get
{
return _WorkShiftId;
}
set
{
// Compares through the getter, which just returns the backing field, so this is the same check as
// comparing the field directly.
if ((WorkShiftId == value))
{
return;
}

_WorkShiftId = value;
RaisePropertyChanged("WorkShiftId");
}
}

public System.Guid UserId
{
get
{
return _UserId;
}
set
{
if ((UserId == value))
{
return;
}

_UserId = value;
RaisePropertyChanged("UserId");
}
}

public System.DateTime StartTime
{
get
{
return _StartTime;
}
set
{
// DateTime.Equals compares ticks only, so a value that differs from the stored one just in Kind
// counts as unchanged and is neither stored nor announced.
if ((DateTime.Equals(value, StartTime)))
{
return;
}

_StartTime = value;
RaisePropertyChanged("StartTime");
}
}

public DateTime? StopTime
{
get
{
return _StopTime;
}
set
{
// Nullable Equals is true for two nulls, so clearing an already empty stop time raises no
// notification.
if ((_StopTime.Equals(value) == true))
{
return;
}

_StopTime = value;
RaisePropertyChanged("StopTime");
}
}

public decimal? TravelTime
{
get
{
return _TravelTime;
}
set
{
if ((_TravelTime.Equals(value) == true))
{
return;
}

_TravelTime = value;
RaisePropertyChanged("TravelTime");
}
}

public decimal? LunchTime
{
get
{
return _LunchTime;
}
set
{
if ((_LunchTime.Equals(value) == true))
{
return;
}

_LunchTime = value;
RaisePropertyChanged("LunchTime");
}
}

public decimal? TotalTimeNetto
{
get
{
return _TotalTimeNetto;
}
set
{
if ((_TotalTimeNetto.Equals(value) == true))
{
return;
}

_TotalTimeNetto = value;
RaisePropertyChanged("TotalTimeNetto");
}
}

public decimal? TotalTime
{
get
{
return _TotalTime;
}
set
{
if ((_TotalTime.Equals(value) == true))
{
return;
}

_TotalTime = value;
RaisePropertyChanged("TotalTime");
}
}

public bool? RecordClosed
{
get
{
return _RecordClosed;
}
set
{
if ((_RecordClosed.Equals(value) == true))
{
return;
}

_RecordClosed = value;
RaisePropertyChanged("RecordClosed");
}
}

public System.DateTime? LastModifiedOn
{
get
{
return _LastModifiedOn;
}
set
{
if ((_LastModifiedOn.Equals(value) == true))
{
return;
}

_LastModifiedOn = value;
RaisePropertyChanged("LastModifiedOn");
}
}

public string LastModifiedBy
{
get
{
return _LastModifiedBy;
}
set
{
if (object.Equals(_LastModifiedBy, value))
{
return;
}

_LastModifiedBy = value;
RaisePropertyChanged("LastModifiedBy");
}
}

public decimal? TotalTimeCorrection
{
get
{
return _TotalTimeCorrection;
}
set
{
if ((_TotalTimeCorrection.Equals(value) == true))
{
return;
}

_TotalTimeCorrection = value;
RaisePropertyChanged("TotalTimeCorrection");
}
}
}
}
