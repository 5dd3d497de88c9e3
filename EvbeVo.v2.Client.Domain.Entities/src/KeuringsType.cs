using EvbeVo.v2.Shared.Common.Models;
using System;

#nullable enable

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// An inspection type with Dutch, English and third-language descriptions. The third language
    /// falls back to Omschrijving.
    /// </summary>
    public class KeuringsType : CustomIdPdaEntity
    {
        private short mId;
        private string mOmschrijving;
        private string mOmschrijvingEngels;

        private string mThirdLanguageDescription;

        public short Id { get => mId; set => SetProperty(ref mId, value, nameof(Id)); }
        /// <summary>
        /// This also passes ThirdLanguageDescription, because that value can fall back to this
        /// description.
        /// </summary>
        public string Omschrijving { get => mOmschrijving; set => SetProperty(ref mOmschrijving, value, nameof(ThirdLanguageDescription), nameof(Omschrijving)); }
        public string OmschrijvingEngels { get => mOmschrijvingEngels; set => SetProperty(ref mOmschrijvingEngels, value, nameof(OmschrijvingEngels)); }

        public string ThirdLanguageDescription 
        { 
            get 
            {
                // Just want the 'SAFE' version when you ask for it
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    // A blank stored value reads as the main description, so callers never get an
                    // empty label while Omschrijving is set.
                    return this.Omschrijving;
                }
                else
                {
                    return mThirdLanguageDescription;
                }
            } 
            
            set 
            {
                // The comparison is against the effective value, fallback included. Setting the
                // text Omschrijving already shows is therefore a no-op and raises no change event.
                if (string.Equals(ThirdLanguageDescription, value, StringComparison.Ordinal))
                {
                    return;
                }
                // A blank input is stored as given, so the getter keeps falling back to
                // Omschrijving and later edits to Omschrijving show through.
                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            } 
        }
    }
}
