/*
 * Holds one answer entry: its id, an optional AntwoordGroepId, a flag AntwoordNietVerplicht that
 * can be true, false or unset, and texts in Omschrijving, OmschrijvingEngels and
 * ThirdLanguageDescription. Setters store a backing field and call RaiseReportablePropertyChanged
 * from the PdaEntity base only when the value differs. ThirdLanguageDescription is derived: its
 * getter returns Omschrijving whenever its own field is null, empty or whitespace. The two
 * therefore share state, and Omschrijving's setter reports both.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class KeuringsCheckListAntwoord : PdaEntity
    {
        #region AntwoordId

        private Guid mAntwoordId;

        public Guid AntwoordId
        {
            get
            {
                return mAntwoordId;
            }
            set
            {
                if (mAntwoordId == value)
                {
                    return;
                }
                mAntwoordId = value;
                RaiseReportablePropertyChanged(ChangedProperties.AntwoordId);
            }
        }

        #endregion

        #region AntwoordGroepId

        private Guid? mAntwoordGroepId;

        public Guid? AntwoordGroepId
        {
            get
            {
                return mAntwoordGroepId;
            }
            set
            {
                if (Nullable.Equals(mAntwoordGroepId, value))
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
                if (string.Equals(mOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }
                mOmschrijving = value;
                // Also reported because ThirdLanguageDescription's getter returns this text while
                // its own field is blank; without it, listeners on ThirdLanguageDescription would
                // miss that change. It is raised even when the field is filled and the derived
                // value did not move.
                RaiseReportablePropertyChanged(ChangedProperties.ThirdLanguageDescription);
                RaiseReportablePropertyChanged(ChangedProperties.Omschrijving);
            }
        }

        #endregion

        #region AntwoordNietVerplicht

        private bool? mAntwoordNietVerplicht;

        public bool? AntwoordNietVerplicht
        {
            get
            {
                return mAntwoordNietVerplicht;
            }
            set
            {
                if (Nullable.Equals(mAntwoordNietVerplicht, value))
                {
                    return;
                }
                mAntwoordNietVerplicht = value;
                RaiseReportablePropertyChanged(ChangedProperties.AntwoordNietVerplicht);
            }
        }

        #endregion

        #region OmschrijvingEngels

        private string mOmschrijvingEngels;

        public string OmschrijvingEngels
        {
            get
            {
                return mOmschrijvingEngels;
            }
            set
            {
                if (string.Equals(mOmschrijvingEngels, value, StringComparison.Ordinal))
                {
                    return;
                }
                mOmschrijvingEngels = value;
                RaiseReportablePropertyChanged(ChangedProperties.OmschrijvingEngels);
            }
        }

        #endregion

        #region ThirdLanguageDescription

        private string mThirdLanguageDescription;

        public string ThirdLanguageDescription
        {
            get
            {
                // Null, empty and whitespace-only values all fall through to Omschrijving, which
                // may itself be null.
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    return Omschrijving;
                }
                return mThirdLanguageDescription;
            }
            set
            {
                // Compares against the effective value, not the field. With the field blank and
                // Omschrijving "Band", assigning "Band" returns early, so the field stays blank
                // and keeps tracking Omschrijving rather than holding a fixed copy.
                if (string.Equals(ThirdLanguageDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                // A blank value is stored as given. Later edits to Omschrijving still show
                // through, because the field stays blank and the getter falls back to it.
                mThirdLanguageDescription = value;
                RaiseReportablePropertyChanged(ChangedProperties.ThirdLanguageDescription);
            }
        }

        #endregion
    }
}
