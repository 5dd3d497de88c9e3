/*
 * Holds one KeuringsCheckListExtraHandelingen record: texts, scheduling values, answer and article
 * references, and a collection of KeuringsResultaatCheckList rows that is left out of JSON. It
 * derives from CustomIdPdaEntity, and every setter calls RaiseReportablePropertyChanged through
 * this with a ChangedProperties key after an equality guard. Depending on the type, the guard is
 * Guid ==, an ordinal string comparison, Nullable.Equals or object.Equals.
 * ThirdLanguageDescription falls back to Omschrijving when its own field is blank, so
 * Omschrijving's setter reports both. No setter validates a range or ties one property to another.
 */
using System;
using System.Collections.Generic;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public partial class KeuringsCheckListExtraHandelingen : CustomIdPdaEntity
    {
        #region Id

        /// <summary>
        /// Declared here with its own backing field and the ChangedProperties.Id key; Guid == means
        /// reassigning the same id raises nothing.
        /// </summary>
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
                this.RaiseReportablePropertyChanged(ChangedProperties.Id);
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
                // Raised alongside Omschrijving because ThirdLanguageDescription reads through to
                // this text while its own field is blank.
                this.RaiseReportablePropertyChanged(ChangedProperties.ThirdLanguageDescription);
                this.RaiseReportablePropertyChanged(ChangedProperties.Omschrijving);
            }
        }

        #endregion

        #region ChecklistVraag

        private string mChecklistVraag;

        public string ChecklistVraag
        {
            get
            {
                return mChecklistVraag;
            }
            set
            {
                if (string.Equals(mChecklistVraag, value, StringComparison.Ordinal))
                {
                    return;
                }
                mChecklistVraag = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.ChecklistVraag);
            }
        }

        #endregion

        #region Frequentie

        /// <summary>
        /// Null and 0 differ under Nullable.Equals, so setting 0 over an unset value is reported;
        /// no range is enforced, so negative values are stored as given.
        /// </summary>
        private int? mFrequentie;

        public int? Frequentie
        {
            get
            {
                return mFrequentie;
            }
            set
            {
                if (Nullable.Equals(mFrequentie, value))
                {
                    return;
                }
                mFrequentie = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.Frequentie);
            }
        }

        #endregion

        #region StartJaar

        /// <summary>
        /// The whole DateTime is stored and compared by ticks, ignoring Kind, so a change in the
        /// time of day alone is reported.
        /// </summary>
        private DateTime? mStartJaar;

        public DateTime? StartJaar
        {
            get
            {
                return mStartJaar;
            }
            set
            {
                if (Nullable.Equals(mStartJaar, value))
                {
                    return;
                }
                mStartJaar = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.StartJaar);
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
                this.RaiseReportablePropertyChanged(ChangedProperties.AntwoordGroepId);
            }
        }

        #endregion

        #region StandaardAntwoordId

        private Guid? mStandaardAntwoordId;

        public Guid? StandaardAntwoordId
        {
            get
            {
                return mStandaardAntwoordId;
            }
            set
            {
                if (Nullable.Equals(mStandaardAntwoordId, value))
                {
                    return;
                }
                mStandaardAntwoordId = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.StandaardAntwoordId);
            }
        }

        #endregion

        #region Repeterend

        /// <summary>
        /// Null, false and true are all distinct under Nullable.Equals, so moving from unset to
        /// false is reported.
        /// </summary>
        private bool? mRepeterend;

        public bool? Repeterend
        {
            get
            {
                return mRepeterend;
            }
            set
            {
                if (Nullable.Equals(mRepeterend, value))
                {
                    return;
                }
                mRepeterend = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.Repeterend);
            }
        }

        #endregion

        #region Tijdsduur

        private int? mTijdsduur;

        public int? Tijdsduur
        {
            get
            {
                return mTijdsduur;
            }
            set
            {
                if (Nullable.Equals(mTijdsduur, value))
                {
                    return;
                }
                mTijdsduur = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.Tijdsduur);
            }
        }

        #endregion

        #region ArtikelId

        /// <summary>
        /// ArtikelId and the strings LegendaNummer and Artikelnummer are set separately; no setter
        /// keeps them consistent with one another.
        /// </summary>
        private Guid? mArtikelId;

        public Guid? ArtikelId
        {
            get
            {
                return mArtikelId;
            }
            set
            {
                if (Nullable.Equals(mArtikelId, value))
                {
                    return;
                }
                mArtikelId = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.ArtikelId);
            }
        }

        #endregion

        #region LegendaNummer

        private string mLegendaNummer;

        public string LegendaNummer
        {
            get
            {
                return mLegendaNummer;
            }
            set
            {
                if (string.Equals(mLegendaNummer, value, StringComparison.Ordinal))
                {
                    return;
                }
                mLegendaNummer = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.LegendaNummer);
            }
        }

        #endregion

        #region Artikelnummer

        private string mArtikelnummer;

        public string Artikelnummer
        {
            get
            {
                return mArtikelnummer;
            }
            set
            {
                if (string.Equals(mArtikelnummer, value, StringComparison.Ordinal))
                {
                    return;
                }
                mArtikelnummer = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.Artikelnummer);
            }
        }

        #endregion

        #region RijksTypeKeurNummer

        private string mRijksTypeKeurNummer;

        public string RijksTypeKeurNummer
        {
            get
            {
                return mRijksTypeKeurNummer;
            }
            set
            {
                if (string.Equals(mRijksTypeKeurNummer, value, StringComparison.Ordinal))
                {
                    return;
                }
                mRijksTypeKeurNummer = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.RijksTypeKeurNummer);
            }
        }

        #endregion

        #region CheckListGroepId

        private Guid? mCheckListGroepId;

        public Guid? CheckListGroepId
        {
            get
            {
                return mCheckListGroepId;
            }
            set
            {
                if (Nullable.Equals(mCheckListGroepId, value))
                {
                    return;
                }
                mCheckListGroepId = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.CheckListGroepId);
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
                this.RaiseReportablePropertyChanged(ChangedProperties.OmschrijvingEngels);
            }
        }

        #endregion

        #region ToonSMTinBeg

        /// <summary>
        /// Three states like Repeterend: null is kept apart from false and reported when either
        /// replaces the other.
        /// </summary>
        private bool? mToonSMTinBeg;

        public bool? ToonSMTinBeg
        {
            get
            {
                return mToonSMTinBeg;
            }
            set
            {
                if (Nullable.Equals(mToonSMTinBeg, value))
                {
                    return;
                }
                mToonSMTinBeg = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.ToonSMTinBeg);
            }
        }

        #endregion

        #region ThirdLanguageDescription

        private string mThirdLanguageDescription;

        public string ThirdLanguageDescription
        {
            get
            {
                // Null, empty and whitespace-only values fall through to Omschrijving, which may
                // be null itself.
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    return Omschrijving;
                }
                return mThirdLanguageDescription;
            }
            set
            {
                // The guard reads the getter, so it compares the effective value. With the field
                // blank and Omschrijving "Olie", assigning "Olie" returns early and the field
                // stays blank, still tracking Omschrijving.
                if (string.Equals(ThirdLanguageDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Stores the blank value as given; the field stays blank, so the getter keeps
                // falling back to Omschrijving and follows later changes to it.
                mThirdLanguageDescription = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.ThirdLanguageDescription);
            }
        }

        #endregion

        #region InspectionResultCheckLists

        /// <summary>
        /// The collection instance is held by reference. Adding or removing items on it bypasses
        /// the setter, so only assigning a different collection raises InspectionResultCheckLists.
        /// </summary>
        private ICollection<KeuringsResultaatCheckList> mInspectionResultCheckLists;

        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip this property when serializing and when
        /// deserializing, so the related rows never travel in this entity's JSON; virtual lets a
        /// subclass override the accessors.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<KeuringsResultaatCheckList> InspectionResultCheckLists
        {
            get
            {
                return mInspectionResultCheckLists;
            }
            set
            {
                // object.Equals returns true for the same instance or for two nulls and otherwise
                // defers to the collection's Equals. For List<T> that is reference equality, so a
                // new list holding the same items still counts as a change.
                if (object.Equals(mInspectionResultCheckLists, value))
                {
                    return;
                }
                mInspectionResultCheckLists = value;
                this.RaiseReportablePropertyChanged(ChangedProperties.InspectionResultCheckLists);
            }
        }

        #endregion
    }
}
