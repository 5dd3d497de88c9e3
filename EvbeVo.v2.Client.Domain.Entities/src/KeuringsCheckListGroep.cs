using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Represents a checklist group
    /// </summary>
    public partial class KeuringsCheckListGroep : EvbeVo.v2.Shared.Common.Models.PdaEntity
    {
        /// <summary>
        /// Backing fields; every setter skips both assignment and notification when the new value
        /// equals the stored one.
        /// </summary>
        private Guid mGroepId;
        private string mOmschrijving;
        private string mCode;
        private string mLangeOmschrijving;
        private string mRijksTypeKeurNummer;
        private bool? mBepaalStatusAhvChecklist;
        private string mOmschrijvingEngels;
        private bool? mNietActief;
        private short? mTypeGroepId;
        private string mThirdLanguageDescription;

        /// <summary>
        /// Gets or sets the groep id as GUID
        /// </summary>
        /// <value>The GUID identifier.</value>
        public Guid GroepId
        {
            get
            {
                return this.mGroepId;
            }

            set
            {
                if (this.mGroepId == value)
                {
                    return;
                }

                this.mGroepId = value;
                OnPropertyChanged(b.GroepId);
            }
        }

        /// <summary>
        /// Gets or sets the omschrijving.
        /// </summary>
        /// <value>The omschrijving.</value>
        public string Omschrijving
        {
            get
            {
                return this.mOmschrijving;
            }

            set
            {
                // Ordinal comparison: "Remmen" and "remmen" differ, so a change of case alone
                // still notifies.
                if (string.Equals(this.mOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mOmschrijving = value;
                // ThirdLanguageDescription falls back to Omschrijving while no third-language text
                // is stored, so its listeners must hear about this change too. Both events are
                // raised only after the field is written, so handlers read the new value.
                OnPropertyChanged(b.ThirdLanguageDescription);
                OnPropertyChanged(b.Omschrijving);
            }
        }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public string Code
        {
            get
            {
                return this.mCode;
            }

            set
            {
                if (string.Equals(this.mCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mCode = value;
                OnPropertyChanged(b.Code);
            }
        }

        /// <summary>
        /// Gets or sets the lange omschrijving.
        /// </summary>
        /// <value>The lange omschrijving.</value>
        public string LangeOmschrijving
        {
            get
            {
                return this.mLangeOmschrijving;
            }

            set
            {
                if (string.Equals(this.mLangeOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mLangeOmschrijving = value;
                OnPropertyChanged(b.LangeOmschrijving);
            }
        }

        /// <summary>
        /// Gets or sets the rijks type keur nummer.
        /// </summary>
        /// <value>The rijks type keur nummer.</value>
        public string RijksTypeKeurNummer
        {
            get
            {
                return this.mRijksTypeKeurNummer;
            }

            set
            {
                if (string.Equals(this.mRijksTypeKeurNummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mRijksTypeKeurNummer = value;
                OnPropertyChanged(b.RijksTypeKeurNummer);
            }
        }

        /// <summary>
        /// Gets or sets the bepaal status ahv checklist.
        /// </summary>
        /// <value>The bepaal status ahv checklist.</value>
        public bool? BepaalStatusAhvChecklist
        {
            get
            {
                return this.mBepaalStatusAhvChecklist;
            }

            set
            {
                // Nullable.Equals lets null, true and false count as three distinct states;
                // switching between null and false notifies.
                if (Nullable.Equals(this.mBepaalStatusAhvChecklist, value))
                {
                    return;
                }

                this.mBepaalStatusAhvChecklist = value;
                OnPropertyChanged(b.BepaalStatusAhvChecklist);
            }
        }

        /// <summary>
        /// Gets or sets the omschrijving engels.
        /// </summary>
        /// <value>The omschrijving engels.</value>
        public string OmschrijvingEngels
        {
            get
            {
                return this.mOmschrijvingEngels;
            }

            set
            {
                if (string.Equals(this.mOmschrijvingEngels, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.mOmschrijvingEngels = value;
                OnPropertyChanged(b.OmschrijvingEngels);
            }
        }

        /// <summary>
        /// Gets or sets the niet actief.
        /// </summary>
        /// <value>The niet actief.</value>
        public bool? NietActief
        {
            get
            {
                return this.mNietActief;
            }

            set
            {
                if (Nullable.Equals(this.mNietActief, value))
                {
                    return;
                }

                this.mNietActief = value;
                OnPropertyChanged(b.NietActief);
            }
        }

        /// <summary>
        /// Gets or sets the type groep id.
        /// </summary>
        /// <value>The type groep id.</value>
        public short? TypeGroepId
        {
            get
            {
                return this.mTypeGroepId;
            }

            set
            {
                if (Nullable.Equals(this.mTypeGroepId, value))
                {
                    return;
                }

                this.mTypeGroepId = value;
                OnPropertyChanged(b.TypeGroepId);
            }
        }

        /// <summary>
        /// Gets or sets the third language description.
        /// </summary>
        /// <value>The third language description, or the omschrijving when none is set.</value>
        public string ThirdLanguageDescription
        {
            // Returns the stored text, or Omschrijving when the stored text is null, empty or
            // whitespace only.
            get
            {
                if(string.IsNullOrWhiteSpace(this.mThirdLanguageDescription))
                {
                    return this.Omschrijving;
                }

                return this.mThirdLanguageDescription;
            }

            set
            {
                // Compares against the effective value from the getter, not the raw field. With
                // nothing stored and Omschrijving "Remmen", setting "Remmen" returns here and
                // stores nothing.
                if(string.Equals(this.ThirdLanguageDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                // A blank value is stored as given, so the getter falls back to Omschrijving and
                // follows later changes to it. Example: Omschrijving "Remmen", set "" and later
                // Omschrijving "Banden"; this getter then returns "Banden".
                this.mThirdLanguageDescription = value;

                OnPropertyChanged(b.ThirdLanguageDescription);
            }
        }
    }
}
