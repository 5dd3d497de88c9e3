/*
 * Holds three Guid ids, ClEhDebId, EhDebiteurId and EhId, with an optional EhFrequentie and a
 * three-state EhHerhalend flag. Every property keeps a backing field, and its setter returns on an
 * equal value. Otherwise the setter stores the value and calls RaiseReportablePropertyChanged from
 * the PdaEntity base with the matching ChangedProperties key. No setter reads or checks another
 * property.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class KeuringsCheckListExtraHandelingenDebiteur : PdaEntity
    {
        #region ClEhDebId

        /// <summary>
        /// The three ids are non-nullable Guids, so each always holds a value and can't be cleared;
        /// == compares whole values.
        /// </summary>
        private Guid mClEhDebId;

        public Guid ClEhDebId
        {
            get
            {
                return mClEhDebId;
            }
            set
            {
                if (mClEhDebId == value)
                {
                    return;
                }
                mClEhDebId = value;
                RaiseReportablePropertyChanged(ChangedProperties.ClEhDebId);
            }
        }

        #endregion

        #region EhDebiteurId

        private Guid mEhDebiteurId;

        public Guid EhDebiteurId
        {
            get
            {
                return mEhDebiteurId;
            }
            set
            {
                if (mEhDebiteurId == value)
                {
                    return;
                }
                mEhDebiteurId = value;
                RaiseReportablePropertyChanged(ChangedProperties.EhDebiteurId);
            }
        }

        #endregion

        #region EhId

        private Guid mEhId;

        public Guid EhId
        {
            get
            {
                return mEhId;
            }
            set
            {
                if (mEhId == value)
                {
                    return;
                }
                mEhId = value;
                RaiseReportablePropertyChanged(ChangedProperties.EhId);
            }
        }

        #endregion

        #region EhFrequentie

        /// <summary>
        /// Null and 0 differ under Nullable.Equals, so setting 0 over an unset frequency is
        /// reported; there is no range check, and negative values are stored as given.
        /// </summary>
        private int? mEhFrequentie;

        public int? EhFrequentie
        {
            get
            {
                return mEhFrequentie;
            }
            set
            {
                if (Nullable.Equals(mEhFrequentie, value))
                {
                    return;
                }
                mEhFrequentie = value;
                RaiseReportablePropertyChanged(ChangedProperties.EhFrequentie);
            }
        }

        #endregion

        #region EhHerhalend

        /// <summary>
        /// Null, false and true are distinct, so moving from unset to false raises a change.
        /// </summary>
        private bool? mEhHerhalend;

        public bool? EhHerhalend
        {
            get
            {
                return mEhHerhalend;
            }
            set
            {
                if (Nullable.Equals(mEhHerhalend, value))
                {
                    return;
                }
                mEhHerhalend = value;
                RaiseReportablePropertyChanged(ChangedProperties.EhHerhalend);
            }
        }

        #endregion
    }
}
