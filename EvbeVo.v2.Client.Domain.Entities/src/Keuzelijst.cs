/*
 * Represents one pick-list entry, identified by KeuzeLijstId and grouped by GroepId and LijstId,
 * with descriptions, a sort key, a quick code, flags and an optional colour code. Every property
 * goes through SetProperty from PdaEntity except ThirdLanguageDescription. That property falls
 * back to Omschrijving when its own text is blank and raises its change notification itself.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

#nullable enable

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class Keuzelijst : PdaEntity
    {
        private long mKeuzeLijstId;
        private short? mGroepId;
        private short? mLijstId;
        private string mOmschrijving;
        private string mOmschrijvingEngels;
        private string mSortering;
        private string mSnelcode;
        private bool? mNietActief;
        private bool mNoEdit;
        private bool mNoPDA;
        private int? mColorCode;

        private string mThirdLanguageDescription;

        public long KeuzeLijstId { get => mKeuzeLijstId; set => SetProperty(ref mKeuzeLijstId, value, nameof(KeuzeLijstId)); }
        public short? GroepId { get => mGroepId; set => SetProperty(ref mGroepId, value, nameof(GroepId)); }
        public short? LijstId { get => mLijstId; set => SetProperty(ref mLijstId, value, nameof(LijstId)); }
        /// <summary>
        /// Also names ThirdLanguageDescription, because while that field is blank its getter
        /// returns this value.
        /// </summary>
        public string Omschrijving { get => mOmschrijving; set => SetProperty(ref mOmschrijving, value, nameof(ThirdLanguageDescription), nameof(Omschrijving)); }
        public string OmschrijvingEngels { get => mOmschrijvingEngels; set => SetProperty(ref mOmschrijvingEngels, value, nameof(OmschrijvingEngels)); }
        public string Sortering { get => mSortering; set => SetProperty(ref mSortering, value, nameof(Sortering)); }
        public string Snelcode { get => mSnelcode; set => SetProperty(ref mSnelcode, value, nameof(Snelcode)); }
        public bool? NietActief { get => mNietActief; set => SetProperty(ref mNietActief, value, nameof(NietActief)); }
        public bool NoEdit { get => mNoEdit; set => SetProperty(ref mNoEdit, value, nameof(NoEdit)); }
        public bool NoPDA { get => mNoPDA; set => SetProperty(ref mNoPDA, value, nameof(NoPDA)); }
        public int? ColorCode { get => mColorCode; set => SetProperty(ref mColorCode, value, nameof(ColorCode)); }

        public string ThirdLanguageDescription
        {
            get
            {
                // Just want the 'SAFE' version when you ask for it
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    return this.Omschrijving;
                }
                else
                {
                    return mThirdLanguageDescription;
                }
            }

            set
            {
                // Compares against the effective value, fallback included, using ordinal
                // case-sensitive matching. Take Omschrijving "Rood" with a blank field: assigning
                // "Rood" returns here and stores nothing, so the entry keeps following
                // Omschrijving, while assigning "Red" is stored and announced.
                if (string.Equals(ThirdLanguageDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                // A blank input is stored as given, so the getter keeps falling back to
                // Omschrijving and the value tracks later changes to Omschrijving.
                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            }
        }
    }
}
