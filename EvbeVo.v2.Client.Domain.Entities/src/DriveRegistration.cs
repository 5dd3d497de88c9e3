/*
 * Holds one drive record as a change-tracked entity: ids for the drive, mechanic and activity, an
 * optional VoertuigId, the plate, odometer readings, addresses, remarks, an integer DriveType,
 * DriveDate and last-modified stamps. Every property keeps a private backing field, and every
 * setter follows one pattern. It compares the incoming value with the stored one and returns early
 * when they are equal. Otherwise it stores the value and calls RaiseReportablePropertyChanged from
 * the PdaEntity base with the matching ChangedProperties key. Assigning an equal value therefore
 * raises nothing, and no setter reads or checks any other property.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class DriveRegistration : PdaEntity
    {
        #region DriveId

        private Guid mDriveId;

        public Guid DriveId
        {
            get
            {
                return mDriveId;
            }
            set
            {
                // Guid equality compares the whole value, so assigning the id already held returns
                // before the field or the change report is touched.
                if (mDriveId == value)
                {
                    return;
                }
                mDriveId = value;
                RaiseReportablePropertyChanged(ChangedProperties.DriveId);
            }
        }

        #endregion

        #region MechanicId

        private Guid mMechanicId;

        public Guid MechanicId
        {
            get
            {
                return mMechanicId;
            }
            set
            {
                if (mMechanicId == value)
                {
                    return;
                }
                mMechanicId = value;
                RaiseReportablePropertyChanged(ChangedProperties.MechanicId);
            }
        }

        #endregion

        #region ActivityId

        private Guid mActivityId;

        public Guid ActivityId
        {
            get
            {
                return mActivityId;
            }
            set
            {
                if (mActivityId == value)
                {
                    return;
                }
                mActivityId = value;
                RaiseReportablePropertyChanged(ChangedProperties.ActivityId);
            }
        }

        #endregion

        #region LicensePlate

        private string mLicensePlate;

        public string LicensePlate
        {
            get
            {
                return mLicensePlate;
            }
            set
            {
                // Ordinal comparison checks char codes one by one, ignoring culture but not case:
                // changing "ab-12" to "AB-12" is stored and reported, while assigning null over
                // null returns early.
                if (string.Equals(mLicensePlate, value, StringComparison.Ordinal))
                {
                    return;
                }
                mLicensePlate = value;
                RaiseReportablePropertyChanged(ChangedProperties.LicensePlate);
            }
        }

        #endregion

        #region StartOdometer

        private decimal? mStartOdometer;

        public decimal? StartOdometer
        {
            get
            {
                return mStartOdometer;
            }
            set
            {
                // Nullable.Equals treats two nulls as equal and null as unequal to any number, so
                // going from no reading to 0 is reported. Two readings compare by decimal value,
                // so 1200.0 after 1200 returns early and the stored value keeps its old scale.
                if (Nullable.Equals(mStartOdometer, value))
                {
                    return;
                }
                mStartOdometer = value;
                RaiseReportablePropertyChanged(ChangedProperties.StartOdometer);
            }
        }

        #endregion

        #region StopOdometer

        /// <summary>
        /// Set independently of mStartOdometer; neither setter reads the other, so either may be
        /// null while the other holds a reading.
        /// </summary>
        private decimal? mStopOdometer;

        public decimal? StopOdometer
        {
            get
            {
                return mStopOdometer;
            }
            set
            {
                if (Nullable.Equals(mStopOdometer, value))
                {
                    return;
                }
                mStopOdometer = value;
                RaiseReportablePropertyChanged(ChangedProperties.StopOdometer);
            }
        }

        #endregion

        #region StartAddress

        private string mStartAddress;

        public string StartAddress
        {
            get
            {
                return mStartAddress;
            }
            set
            {
                if (string.Equals(mStartAddress, value, StringComparison.Ordinal))
                {
                    return;
                }
                mStartAddress = value;
                RaiseReportablePropertyChanged(ChangedProperties.StartAddress);
            }
        }

        #endregion

        #region StopAddress

        private string mStopAddress;

        public string StopAddress
        {
            get
            {
                return mStopAddress;
            }
            set
            {
                if (string.Equals(mStopAddress, value, StringComparison.Ordinal))
                {
                    return;
                }
                mStopAddress = value;
                RaiseReportablePropertyChanged(ChangedProperties.StopAddress);
            }
        }

        #endregion

        #region Remarks

        private string mRemarks;

        public string Remarks
        {
            get
            {
                return mRemarks;
            }
            set
            {
                if (string.Equals(mRemarks, value, StringComparison.Ordinal))
                {
                    return;
                }
                mRemarks = value;
                RaiseReportablePropertyChanged(ChangedProperties.Remarks);
            }
        }

        #endregion

        #region DriveType

        /// <summary>
        /// Plain integer with no range check in the setter; any int is stored and compared by
        /// value.
        /// </summary>
        private int mDriveType;

        public int DriveType
        {
            get
            {
                return mDriveType;
            }
            set
            {
                if (mDriveType == value)
                {
                    return;
                }
                mDriveType = value;
                RaiseReportablePropertyChanged(ChangedProperties.DriveType);
            }
        }

        #endregion

        #region LastModifiedOn

        /// <summary>
        /// Assigning null clears the stamp and is reported when a time was set. No setter in this
        /// class fills these stamps, so they change only when a caller assigns them;
        /// mLastModifiedBy below uses the same ordinal, case-sensitive test as the other strings.
        /// </summary>
        private DateTime? mLastModifiedOn;

        public DateTime? LastModifiedOn
        {
            get
            {
                return mLastModifiedOn;
            }
            set
            {
                if (Nullable.Equals(mLastModifiedOn, value))
                {
                    return;
                }
                mLastModifiedOn = value;
                RaiseReportablePropertyChanged(ChangedProperties.LastModifiedOn);
            }
        }

        #endregion

        #region LastModifiedBy

        private string mLastModifiedBy;

        public string LastModifiedBy
        {
            get
            {
                return mLastModifiedBy;
            }
            set
            {
                if (string.Equals(mLastModifiedBy, value, StringComparison.Ordinal))
                {
                    return;
                }
                mLastModifiedBy = value;
                RaiseReportablePropertyChanged(ChangedProperties.LastModifiedBy);
            }
        }

        #endregion

        #region VoertuigId

        /// <summary>
        /// The only nullable id here: Nullable.Equals lets it be cleared to null and reported,
        /// unlike the Guid ids above, which can never be null.
        /// </summary>
        private Guid? mVoertuigId;

        public Guid? VoertuigId
        {
            get
            {
                return mVoertuigId;
            }
            set
            {
                if (Nullable.Equals(mVoertuigId, value))
                {
                    return;
                }
                mVoertuigId = value;
                RaiseReportablePropertyChanged(ChangedProperties.VoertuigId);
            }
        }

        #endregion

        #region DriveDate

        private DateTime mDriveDate;

        public DateTime DriveDate
        {
            get
            {
                return mDriveDate;
            }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind, so a local and a UTC value
                // with the same ticks count as equal: the stored Kind stays as it was and nothing
                // is raised.
                if (DateTime.Equals(mDriveDate, value))
                {
                    return;
                }
                mDriveDate = value;
                RaiseReportablePropertyChanged(ChangedProperties.DriveDate);
            }
        }

        #endregion
    }
}
