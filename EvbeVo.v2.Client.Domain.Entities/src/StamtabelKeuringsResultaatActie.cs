/*
 * Holds a StamtabelKeuringsResultaatActie record whose setters notify only on real changes.
 * ThirdLanguageDescription falls back to Omschrijving while its own field is null, empty or
 * whitespace.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelKeuringsResultaatActie : CustomIdPdaEntity
    {
        private Guid mId;
        private string mOmschrijving;
        private string mThirdLanguageDescription;

        public Guid Id
        {
            get => mId;
            set
            {
                if (mId == value)
                    return;

                mId = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public string Omschrijving
        {
            get => mOmschrijving;
            set
            {
                if (mOmschrijving == value)
                    return;

                mOmschrijving = value;
                // Raised because the derived ThirdLanguageDescription may now return the new
                // Omschrijving.
                OnPropertyChanged(nameof(ThirdLanguageDescription));
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        
        public string ThirdLanguageDescription
        {
            get =>  string.IsNullOrWhiteSpace(mThirdLanguageDescription) ? Omschrijving : mThirdLanguageDescription;
            set
            {
                // Compared against the getter's fallback, so assigning the current Omschrijving
                // while the field is blank stores nothing and keeps the fallback live.
                if (ThirdLanguageDescription == value)
                    return;

                // Blank input is stored as given, so the getter keeps falling back to Omschrijving;
                // later Omschrijving edits then show through this property.
                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            }
        }
    }
}
