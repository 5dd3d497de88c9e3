/*
 * Holds a non-nullable AntwoordGroepId and an Omschrijving text, each kept in a backing field
 * whose setter returns on an equal value and otherwise stores it and calls
 * RaiseReportablePropertyChanged from the PdaEntity base.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class KeuringsCheckListAntwoordGroep : PdaEntity
    {
        #region AntwoordGroepId

        private Guid mAntwoordGroepId;

        public Guid AntwoordGroepId
        {
            get
            {
                return mAntwoordGroepId;
            }
            set
            {
                // Compares the whole Guid, so assigning the id already held raises nothing.
                if (mAntwoordGroepId == value)
                {
                    return;
                }
                mAntwoordGroepId = value;
                RaiseReportablePropertyChanged(ChangedProperties.AntwoordGroepId);
            }
        }

        #endregion

        #region Omschrijving

        private string mOmschrijving;

        public string Omschrijving
        {
            get
            {
                return mOmschrijving;
            }
            set
            {
                // Ordinal comparison: a change in letter case alone is stored and reported.
                if (string.Equals(mOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }
                mOmschrijving = value;
                RaiseReportablePropertyChanged(ChangedProperties.Omschrijving);
            }
        }

        #endregion
    }
}
