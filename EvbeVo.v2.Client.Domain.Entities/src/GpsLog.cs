/*
 * Holds one location sample: a device string, a user id, a timestamp and latitude and longitude as
 * decimals. Id, DeviceId, UserId, LogDate, Lat and Lon each keep a backing field. Each of their
 * setters returns early on an equal value and otherwise stores it and calls
 * RaiseReportablePropertyChanged from the PdaEntity base with the matching ChangedProperties key.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities;
/// <summary>
/// GPS Logging
/// </summary>
public partial class GpsLog : PdaEntity
{
    #region Id

    private Guid mId;

    public Guid Id
    {
        get
        {
            return mId;
        }
        set
        {
            if (mId == value)
            {
                return;
            }
            mId = value;
            RaiseReportablePropertyChanged(ChangedProperties.Id);
        }
    }

    #endregion

    #region DeviceId

    private string mDeviceId;

    public string DeviceId
    {
        get
        {
            return mDeviceId;
        }
        set
        {
            // Ordinal and case-sensitive, so a device string that differs from the stored one only
            // in letter case is stored and reported.
            if (string.Equals(mDeviceId, value, StringComparison.Ordinal))
            {
                return;
            }
            mDeviceId = value;
            RaiseReportablePropertyChanged(ChangedProperties.DeviceId);
        }
    }

    #endregion

    #region UserId

    private Guid mUserId;

    public Guid UserId
    {
        get
        {
            return mUserId;
        }
        set
        {
            if (mUserId == value)
            {
                return;
            }
            mUserId = value;
            RaiseReportablePropertyChanged(ChangedProperties.UserId);
        }
    }

    #endregion

    #region LogDate

    private DateTime mLogDate;

    public DateTime LogDate
    {
        get
        {
            return mLogDate;
        }
        set
        {
            // Tick comparison ignores Kind, so restamping the same instant with a different Kind
            // raises nothing and keeps the old Kind.
            if (DateTime.Equals(mLogDate, value))
            {
                return;
            }
            mLogDate = value;
            RaiseReportablePropertyChanged(ChangedProperties.LogDate);
        }
    }

    #endregion

    #region Lat

    private decimal mLat;

    public decimal Lat
    {
        get
        {
            return mLat;
        }
        set
        {
            // decimal.Equals compares numeric value, not scale. With 52.10 stored, assigning 52.1
            // returns early and the field keeps its two decimal places, while 52.1001 is stored
            // and reported.
            if (decimal.Equals(mLat, value))
            {
                return;
            }
            mLat = value;
            RaiseReportablePropertyChanged(ChangedProperties.Lat);
        }
    }

    #endregion

    #region Lon

    private decimal mLon;

    public decimal Lon
    {
        get
        {
            return mLon;
        }
        set
        {
            // Uses the same value test as Lat. Updating both coordinates takes two setter calls
            // and raises two separate reports, and between the calls the object holds a mixed
            // pair.
            if (decimal.Equals(mLon, value))
            {
                return;
            }
            mLon = value;
            RaiseReportablePropertyChanged(ChangedProperties.Lon);
        }
    }

    #endregion

    #region Version

    public byte[] Version
    {
        get
        {
            return null;
        }
        set
        {
            if (object.Equals(Version, value))
            {
                return;
            }
            RaiseReportablePropertyChanged(ChangedProperties.Version);
        }
    }

    #endregion

    #region CreatedAt

    public DateTimeOffset? CreatedAt
    {
        get
        {
            return null;
        }
        set
        {
            if (Nullable.Equals(CreatedAt, value))
            {
                return;
            }
            RaiseReportablePropertyChanged(ChangedProperties.CreatedAt);
        }
    }

    #endregion

    #region UpdatedAt

    public DateTimeOffset? UpdatedAt
    {
        get
        {
            return null;
        }
        set
        {
            if (Nullable.Equals(UpdatedAt, value))
            {
                return;
            }
            RaiseReportablePropertyChanged(ChangedProperties.UpdatedAt);
        }
    }

    #endregion

    #region Deleted

    public bool? Deleted
    {
        get
        {
            return false;
        }
        set
        {
            if (Nullable.Equals(Deleted, value))
            {
                return;
            }
            RaiseReportablePropertyChanged(ChangedProperties.Deleted);
        }
    }

    #endregion
}
