using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Question in a check list.
    /// The KeuringsCheckListVraag contains questions for checklists of a specific checklist category.
    /// </summary>
    public partial class KeuringsCheckListVraag : EvbeVo.v2.Shared.Common.Models.PdaEntity
    {
        /// <summary>
        /// Backing fields. The nullable fields use lifted ==, so null equals null and null differs
        /// from any value; each setter skips notification on equality.
        /// </summary>
        private Guid mVraagId;
        private Guid? mGroepId;
        private Guid? mAntwoordGroepId;
        private Guid? mStandaardAntwoordId;
        private Guid? mEenheidId;
        private int? mVolgorde;
        private string mOmschrijving;
        private string mConditie;
        private string mProtocolCode;
        private decimal? mConditieWaarde;
        private bool? mOptioneel;
        private bool? mIsGroeperingsTitel;
        private bool? mAntwoordIsInformatief;
        private string mOpmerking;
        private decimal? mFoutMargeBovengrens;
        private decimal? mFoutMargeOndergrens;
        private bool? mFoutMargeIsPercentage;
        private bool? mGeenStandaardAntwoordInvullen;
        private bool? mIsOpenAntwoord;
        private decimal? mIngesteldeWaarde;
        private string mOmschrijvingEngels;
        private decimal? mLeegGewicht;
        private short? mRegelId;
        private short? mVraagGroepId;
        private bool? mShowOnReport;
        private bool? mShowOnlyFormula;
        private string mFormuleOndergrens;
        private string mFormuleBovengrens;
        private bool? mKeuringsObjectProfiel;
        private string mFormuleIngesteldeWaarde;
        private bool? mAntwIsDate;
        private bool? mAntwIsDecimal;
        private bool? mHistorie;
        private bool? mIsEindDatum;
        private Guid? mParentId;
        private Guid? mParentAnswerId;
        private bool mIsTextAnswer;
        private string mThirdLanguageDescription;

        /// <summary>Gets or sets the vraag identifier.</summary>
        /// <value>The vraag identifier.</value>
        public Guid VraagId
        {
            get
            {
                return this.mVraagId;
            }
            set
            {
                if (this.mVraagId == value)
                {
                    return;
                }

                this.mVraagId = value;
                OnPropertyChanged(b.VraagId);
            }
        }

        /// <summary>Gets or sets the groep identifier.</summary>
        /// <value>The groep identifier.</value>
        public Guid? GroepId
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

        /// <summary>Gets or sets the antwoord groep identifier.</summary>
        /// <value>The antwoord groep identifier.</value>
        public Guid? AntwoordGroepId
        {
            get
            {
                return this.mAntwoordGroepId;
            }
            set
            {
                if (this.mAntwoordGroepId == value)
                {
                    return;
                }

                this.mAntwoordGroepId = value;
                OnPropertyChanged(b.AntwoordGroepId);
            }
        }

        /// <summary>Gets or sets the standaard antwoord identifier.</summary>
        /// <value>The standaard antwoord identifier.</value>
        public Guid? StandaardAntwoordId
        {
            get
            {
                return this.mStandaardAntwoordId;
            }
            set
            {
                if (this.mStandaardAntwoordId == value)
                {
                    return;
                }

                this.mStandaardAntwoordId = value;
                OnPropertyChanged(b.StandaardAntwoordId);
            }
        }

        /// <summary>Gets or sets the eenheid identifier.</summary>
        /// <value>The eenheid identifier.</value>
        public Guid? EenheidId
        {
            get
            {
                return this.mEenheidId;
            }
            set
            {
                if (this.mEenheidId == value)
                {
                    return;
                }

                this.mEenheidId = value;
                OnPropertyChanged(b.EenheidId);
            }
        }

        /// <summary>Gets or sets the volgorde.</summary>
        /// <value>The volgorde.</value>
        public int? Volgorde
        {
            get
            {
                return this.mVolgorde;
            }
            set
            {
                // Lifted == on int?: 3 to 3 is a no-op, while null to 0 is a change and notifies.
                if (this.mVolgorde == value)
                {
                    return;
                }

                this.mVolgorde = value;
                OnPropertyChanged(b.Volgorde);
            }
        }

        /// <summary>Gets or sets the omschrijving.</summary>
        /// <value>The omschrijving.</value>
        public string Omschrijving
        {
            get
            {
                return this.mOmschrijving;
            }
            set
            {
                // String == is an ordinal, case-sensitive comparison, the same rule as the
                // explicit Ordinal comparisons in KeuringsCheckListGroep.
                if (this.mOmschrijving == value)
                {
                    return;
                }

                this.mOmschrijving = value;
                // Raised because ThirdLanguageDescription reads Omschrijving as its fallback while
                // no third-language text is stored; the field is set first so handlers see the new
                // text.
                OnPropertyChanged(b.ThirdLanguageDescription);
                OnPropertyChanged(b.Omschrijving);
            }
        }

        /// <summary>Gets or sets the conditie.</summary>
        /// <value>The conditie.</value>
        public string Conditie
        {
            get
            {
                return this.mConditie;
            }
            set
            {
                if (this.mConditie == value)
                {
                    return;
                }

                this.mConditie = value;
                OnPropertyChanged(b.Conditie);
            }
        }

        /// <summary>Gets or sets the protocol code.</summary>
        /// <value>The protocol code.</value>
        public string ProtocolCode
        {
            get
            {
                return this.mProtocolCode;
            }
            set
            {
                if (this.mProtocolCode == value)
                {
                    return;
                }

                this.mProtocolCode = value;
                OnPropertyChanged(b.ProtocolCode);
            }
        }

        /// <summary>Gets or sets the conditie waarde.</summary>
        /// <value>The conditie waarde.</value>
        public decimal? ConditieWaarde
        {
            get
            {
                return this.mConditieWaarde;
            }
            set
            {
                // Decimal equality ignores scale: 1.0m == 1.00m is true, so a value differing only
                // in trailing zeros is neither stored nor announced, and the old scale remains.
                if (this.mConditieWaarde == value)
                {
                    return;
                }

                this.mConditieWaarde = value;
                OnPropertyChanged(b.ConditieWaarde);
            }
        }

        /// <summary>Gets or sets the optioneel.</summary>
        /// <value>The optioneel.</value>
        public bool? Optioneel
        {
            get
            {
                return this.mOptioneel;
            }
            set
            {
                if (this.mOptioneel == value)
                {
                    return;
                }

                this.mOptioneel = value;
                OnPropertyChanged(b.Optioneel);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is groeperings titel.</summary>
        /// <value>
        /// <c>true</c> if this instance is groeperings titel; otherwise, <c>false</c>.</value>
        public bool? IsGroeperingsTitel
        {
            get
            {
                return this.mIsGroeperingsTitel;
            }
            set
            {
                if (this.mIsGroeperingsTitel == value)
                {
                    return;
                }

                this.mIsGroeperingsTitel = value;
                OnPropertyChanged(b.IsGroeperingsTitel);
            }
        }

        /// <summary>Gets or sets a value indicating whether [antwoord is informatief].</summary>
        /// <value>
        /// <c>true</c> if [antwoord is informatief]; otherwise, <c>false</c>.</value>
        public bool? AntwoordIsInformatief
        {
            get
            {
                return this.mAntwoordIsInformatief;
            }
            set
            {
                if (this.mAntwoordIsInformatief == value)
                {
                    return;
                }

                this.mAntwoordIsInformatief = value;
                OnPropertyChanged(b.AntwoordIsInformatief);
            }
        }

        /// <summary>Gets or sets the opmerking.</summary>
        /// <value>The opmerking.</value>
        public string Opmerking
        {
            get
            {
                return this.mOpmerking;
            }
            set
            {
                if (this.mOpmerking == value)
                {
                    return;
                }

                this.mOpmerking = value;
                OnPropertyChanged(b.Opmerking);
            }
        }

        /// <summary>Gets or sets the fout marge bovengrens.</summary>
        /// <value>The fout marge bovengrens.</value>
        public decimal? FoutMargeBovengrens
        {
            get
            {
                return this.mFoutMargeBovengrens;
            }
            set
            {
                // The margin bounds follow the same rule as ConditieWaarde: a value equal apart
                // from scale, such as 5m against 5.00m, keeps the stored representation.
                if (this.mFoutMargeBovengrens == value)
                {
                    return;
                }

                this.mFoutMargeBovengrens = value;
                OnPropertyChanged(b.FoutMargeBovengrens);
            }
        }

        /// <summary>Gets or sets the fout marge ondergrens.</summary>
        /// <value>The fout marge ondergrens.</value>
        public decimal? FoutMargeOndergrens
        {
            get
            {
                return this.mFoutMargeOndergrens;
            }
            set
            {
                if (this.mFoutMargeOndergrens == value)
                {
                    return;
                }

                this.mFoutMargeOndergrens = value;
                OnPropertyChanged(b.FoutMargeOndergrens);
            }
        }

        /// <summary>Gets or sets the fout marge is percentage.</summary>
        /// <value>The fout marge is percentage.</value>
        public bool? FoutMargeIsPercentage
        {
            // Nullable flag kept beside the two margin bounds; null is a separate state from false
            // and a change between them notifies.
            get
            {
                return this.mFoutMargeIsPercentage;
            }
            set
            {
                if (this.mFoutMargeIsPercentage == value)
                {
                    return;
                }

                this.mFoutMargeIsPercentage = value;
                OnPropertyChanged(b.FoutMargeIsPercentage);
            }
        }

        /// <summary>Gets or sets the geen standaard antwoord invullen.</summary>
        /// <value>The geen standaard antwoord invullen.</value>
        public bool? GeenStandaardAntwoordInvullen
        {
            get
            {
                return this.mGeenStandaardAntwoordInvullen;
            }
            set
            {
                if (this.mGeenStandaardAntwoordInvullen == value)
                {
                    return;
                }

                this.mGeenStandaardAntwoordInvullen = value;
                OnPropertyChanged(b.GeenStandaardAntwoordInvullen);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is open antwoord.</summary>
        /// <value>
        /// <c>true</c> if this instance is open antwoord; otherwise, <c>false</c>.</value>
        public bool? IsOpenAntwoord
        {
            get
            {
                return this.mIsOpenAntwoord;
            }
            set
            {
                if (this.mIsOpenAntwoord == value)
                {
                    return;
                }

                this.mIsOpenAntwoord = value;
                OnPropertyChanged(b.IsOpenAntwoord);
            }
        }

        /// <summary>Gets or sets the ingestelde waarde.</summary>
        /// <value>The ingestelde waarde.</value>
        public decimal? IngesteldeWaarde
        {
            get
            {
                return this.mIngesteldeWaarde;
            }
            set
            {
                // Decimal comparison ignores scale, so 10m replacing 10.000m raises no
                // notification.
                if (this.mIngesteldeWaarde == value)
                {
                    return;
                }

                this.mIngesteldeWaarde = value;
                OnPropertyChanged(b.IngesteldeWaarde);
            }
        }

        /// <summary>Gets or sets the omschrijving engels.</summary>
        /// <value>The omschrijving engels.</value>
        public string OmschrijvingEngels
        {
            get
            {
                return this.mOmschrijvingEngels;
            }
            set
            {
                if (this.mOmschrijvingEngels == value)
                {
                    return;
                }

                this.mOmschrijvingEngels = value;
                OnPropertyChanged(b.OmschrijvingEngels);
            }
        }

        /// <summary>Gets or sets the leeg gewicht.</summary>
        /// <value>The leeg gewicht.</value>
        public decimal? LeegGewicht
        {
            get
            {
                return this.mLeegGewicht;
            }
            set
            {
                if (this.mLeegGewicht == value)
                {
                    return;
                }

                this.mLeegGewicht = value;
                OnPropertyChanged(b.LeegGewicht);
            }
        }

        /// <summary>Gets or sets the regel identifier.</summary>
        /// <value>The regel identifier.</value>
        public short? RegelId
        {
            get
            {
                return this.mRegelId;
            }
            set
            {
                if (this.mRegelId == value)
                {
                    return;
                }

                this.mRegelId = value;
                OnPropertyChanged(b.RegelId);
            }
        }

        /// <summary>Gets or sets the vraag groep identifier.</summary>
        /// <value>The vraag groep identifier.</value>
        public short? VraagGroepId
        {
            get
            {
                return this.mVraagGroepId;
            }
            set
            {
                if (this.mVraagGroepId == value)
                {
                    return;
                }

                this.mVraagGroepId = value;
                OnPropertyChanged(b.VraagGroepId);
            }
        }

        /// <summary>Gets or sets the show on report.</summary>
        /// <value>The show on report.</value>
        public bool? ShowOnReport
        {
            get
            {
                return this.mShowOnReport;
            }
            set
            {
                if (this.mShowOnReport == value)
                {
                    return;
                }

                this.mShowOnReport = value;
                OnPropertyChanged(b.ShowOnReport);
            }
        }

        /// <summary>Gets or sets the show only formula.</summary>
        /// <value>The show only formula.</value>
        public bool? ShowOnlyFormula
        {
            get
            {
                return this.mShowOnlyFormula;
            }
            set
            {
                if (this.mShowOnlyFormula == value)
                {
                    return;
                }

                this.mShowOnlyFormula = value;
                OnPropertyChanged(b.ShowOnlyFormula);
            }
        }

        /// <summary>Gets or sets the formule ondergrens.</summary>
        /// <value>The formule ondergrens.</value>
        public string FormuleOndergrens
        {
            get
            {
                return this.mFormuleOndergrens;
            }
            set
            {
                // Formula text is compared ordinally as a plain string; whitespace or case
                // differences count as a change and notify.
                if (this.mFormuleOndergrens == value)
                {
                    return;
                }

                this.mFormuleOndergrens = value;
                OnPropertyChanged(b.FormuleOndergrens);
            }
        }

        /// <summary>Gets or sets the formule bovengrens.</summary>
        /// <value>The formule bovengrens.</value>
        public string FormuleBovengrens
        {
            get
            {
                return this.mFormuleBovengrens;
            }
            set
            {
                if (this.mFormuleBovengrens == value)
                {
                    return;
                }

                this.mFormuleBovengrens = value;
                OnPropertyChanged(b.FormuleBovengrens);
            }
        }

        /// <summary>Gets or sets the keurings object profiel.</summary>
        /// <value>The keurings object profiel.</value>
        public bool? KeuringsObjectProfiel
        {
            get
            {
                return this.mKeuringsObjectProfiel;
            }
            set
            {
                if (this.mKeuringsObjectProfiel == value)
                {
                    return;
                }

                this.mKeuringsObjectProfiel = value;
                OnPropertyChanged(b.KeuringsObjectProfiel);
            }
        }

        /// <summary>Gets or sets the formule ingestelde waarde.</summary>
        /// <value>The formule ingestelde waarde.</value>
        public string FormuleIngesteldeWaarde
        {
            get
            {
                return this.mFormuleIngesteldeWaarde;
            }
            set
            {
                if (this.mFormuleIngesteldeWaarde == value)
                {
                    return;
                }

                this.mFormuleIngesteldeWaarde = value;
                OnPropertyChanged(b.FormuleIngesteldeWaarde);
            }
        }

        /// <summary>Gets or sets the date antwoord.</summary>
        /// <value>The date antwoord.</value>
        public bool? AntwIsDate
        {
            get
            {
                return this.mAntwIsDate;
            }
            set
            {
                if (this.mAntwIsDate == value)
                {
                    return;
                }

                this.mAntwIsDate = value;
                OnPropertyChanged(b.AntwIsDate);
            }
        }

        /// <summary>Gets or sets the is decimal antwoord.</summary>
        /// <value>The is decimal antwoord.</value>
        public bool? AntwIsDecimal
        {
            get
            {
                return this.mAntwIsDecimal;
            }
            set
            {
                if (this.mAntwIsDecimal == value)
                {
                    return;
                }

                this.mAntwIsDecimal = value;
                OnPropertyChanged(b.AntwIsDecimal);
            }
        }

        /// <summary>Gets or sets the is historie antwoord.</summary>
        /// <value>The is historie antwoord.</value>
        public bool? Historie
        {
            get
            {
                return this.mHistorie;
            }
            set
            {
                if (this.mHistorie == value)
                {
                    return;
                }

                this.mHistorie = value;
                OnPropertyChanged(b.Historie);
            }
        }

        /// <summary>Gets or sets the is eind date.</summary>
        /// <value>The is eind date.</value>
        public bool? IsEindDatum
        {
            get
            {
                return this.mIsEindDatum;
            }
            set
            {
                if (this.mIsEindDatum == value)
                {
                    return;
                }

                this.mIsEindDatum = value;
                OnPropertyChanged(b.IsEindDatum);
            }
        }

        /// <summary>Gets or sets the parent identifier.</summary>
        /// <value>The parent identifier.</value>
        public Guid? ParentId
        {
            get
            {
                return this.mParentId;
            }
            set
            {
                // Lifted == on Guid?: clearing an already null parent id is a no-op, while setting
                // Guid.Empty over null is a change.
                if (this.mParentId == value)
                {
                    return;
                }

                this.mParentId = value;
                OnPropertyChanged(b.ParentId);
            }
        }

        /// <summary>Gets or sets the parent answer identifier.</summary>
        /// <value>The parent answer identifier.</value>
        public Guid? ParentAnswerId
        {
            get
            {
                return this.mParentAnswerId;
            }
            set
            {
                if (this.mParentAnswerId == value)
                {
                    return;
                }

                this.mParentAnswerId = value;
                OnPropertyChanged(b.ParentAnswerId);
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is text answer.</summary>
        /// <value>
        /// <c>true</c> if this instance is text answer; otherwise, <c>false</c>.</value>
        public bool IsTextAnswer
        {
            // Unlike the other flags this one is a non-nullable bool, so it starts as false and
            // has no unset state.
            get
            {
                return this.mIsTextAnswer;
            }
            set
            {
                if (this.mIsTextAnswer == value)
                {
                    return;
                }

                this.mIsTextAnswer = value;
                OnPropertyChanged(b.IsTextAnswer);
            }
        }

        /// <summary>
        /// Get or set the third language description.
        /// </summary>
        public string ThirdLanguageDescription
        {
            get
            {
                // Returns Omschrijving when the stored text is null, empty or whitespace only.
                if (string.IsNullOrWhiteSpace(this.mThirdLanguageDescription))
                {
                    return this.Omschrijving;
                }

                return this.mThirdLanguageDescription;
            }

            set
            {
                // Compares against the effective value from the getter, so assigning the current
                // fallback text when nothing is stored changes nothing and raises nothing.
                if(this.ThirdLanguageDescription == value)
                {
                    return;
                }

                // A blank value is stored as given, so the getter falls back to Omschrijving and
                // follows later changes to it. Example: Omschrijving "Lampen", set " " and later
                // Omschrijving "Spiegels"; this getter then returns "Spiegels".
                this.mThirdLanguageDescription = value;

                // Raised only once the stored text has changed.
                OnPropertyChanged(b.ThirdLanguageDescription);
            }
        }
    }
}
