/*
 * Holds one activity record whose WorkshiftId and BookingTypeId match the key types of WorkShift
 * and WorkshiftBookingType. Its service order, mechanic and project ids are optional. Setters
 * share one pattern: an equal value returns early, and any other value is stored and announced by
 * name through the inherited RaisePropertyChanged. BookingType is the one property kept out of
 * both JSON serialization and the database mapping.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
public class WorkShiftActivity : PdaEntity
{
private System.Guid _WorkShiftActivityId;
private System.Guid _WorkshiftId;
private int _BookingTypeId;
private DateTime _StartTime;
private DateTime? _StopTime;
private Guid? _ServiceOrderId;
private Guid? _MainMechanicId;
private string _Remarks;
private decimal? _CorrectionTime;
private bool? _RecordClosed;
private DateTime? _LastModifiedOn;
private string _LastModifiedBy;
private string _BookingType;
private Guid? _ProjectId;

public System.Guid WorkShiftActivityId
{
get
{
return _WorkShiftActivityId;
}
set
{
if ((WorkShiftActivityId == value))
{
return;
}

_WorkShiftActivityId = value;
RaisePropertyChanged("WorkShiftActivityId");
}
}

public System.Guid WorkshiftId
{
get
{
return _WorkshiftId;
}
set
{
if ((WorkshiftId == value))
{
return;
}

_WorkshiftId = value;
RaisePropertyChanged("WorkshiftId");
}
}

public int BookingTypeId
{
get
{
return _BookingTypeId;
}
set
{
if ((BookingTypeId == value))
{
return;
}

_BookingTypeId = value;
RaisePropertyChanged("BookingTypeId");
}
}

public DateTime StartTime
{
get
{
return _StartTime;
}
set
{
// DateTime.Equals ignores Kind, so a start time that differs from the stored one only in Kind is
// treated as unchanged.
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
if ((_StopTime.Equals(value) == true))
{
return;
}

_StopTime = value;
RaisePropertyChanged("StopTime");
}
}

public Guid? ServiceOrderId
{
get
{
return _ServiceOrderId;
}
set
{
// Nullable Equals treats two nulls as equal, so clearing a service order that is already absent
// raises nothing.
if ((_ServiceOrderId.Equals(value) == true))
{
return;
}

_ServiceOrderId = value;
RaisePropertyChanged("ServiceOrderId");
}
}

public Guid? MainMechanicId
{
get
{
return _MainMechanicId;
}
set
{
if ((_MainMechanicId.Equals(value) == true))
{
return;
}

_MainMechanicId = value;
RaisePropertyChanged("MainMechanicId");
}
}

public string Remarks
{
get
{
return _Remarks;
}
set
{
// object.Equals compares string contents, so assigning equal Remarks text is silent.
if (object.Equals(_Remarks, value))
{
return;
}

_Remarks = value;
RaisePropertyChanged("Remarks");
}
}

public decimal? CorrectionTime
{
get
{
return _CorrectionTime;
}
set
{
if ((_CorrectionTime.Equals(value) == true))
{
return;
}

_CorrectionTime = value;
RaisePropertyChanged("CorrectionTime");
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

public DateTime? LastModifiedOn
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

/// <summary>
/// Ignored by Newtonsoft.Json and not mapped by Entity Framework, so this text lives only in memory
/// and is null after loading or deserializing unless code sets it. Changing it still raises a
/// notification.
/// </summary>
[Newtonsoft.Json.JsonIgnore]
[System.ComponentModel.DataAnnotations.Schema.NotMapped]
public string BookingType
{
get
{
return _BookingType;
}
set
{
if (object.Equals(_BookingType, value))
{
return;
}

_BookingType = value;
RaisePropertyChanged("BookingType");
}
}

public Guid? ProjectId
{
get
{
return _ProjectId;
}
set
{
if ((_ProjectId.Equals(value) == true))
{
return;
}

_ProjectId = value;
RaisePropertyChanged("ProjectId");
}
}
}
}
