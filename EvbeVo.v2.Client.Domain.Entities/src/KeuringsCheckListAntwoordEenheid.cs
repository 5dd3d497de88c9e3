/*
 * Holds an EenheidId and an Omschrijving text, each kept in a backing field whose setter returns
 * on an equal value and otherwise stores it and calls RaiseReportablePropertyChanged from the
 * PdaEntity base.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class KeuringsCheckListAntwoordEenheid : PdaEntity
    {
        #region EenheidId

        private Guid mEenheidId;

        public Guid EenheidId
        {
            get
            {
                return mEenheidId;
            }
            set
            {
                if (mEenheidId == value)
                {
                    return;
                }
                mEenheidId = value;
                RaiseReportablePropertyChanged(ChangedProperties.EenheidId);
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
                // Ordinal and case-sensitive, so a case-only edit is stored and reported; no other
                // property here derives from this text, so only one change is raised.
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
