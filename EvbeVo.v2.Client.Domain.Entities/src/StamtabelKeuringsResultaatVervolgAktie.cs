/*
 * Holds a StamtabelKeuringsResultaatVervolgAktie record. Each setter returns early on an equal
 * value; otherwise it stores the value and calls OnPropertyChanged with its own name.
 * ThirdLanguageDescription derives from Omschrijving while its field is blank, which is why the
 * Omschrijving setter notifies both names.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelKeuringsResultaatVervolgAktie : PdaEntity
    {
        private Guid mVervolgAktieId;
        private string mOmschrijving;
        private string mOmschrijvingEngels;
        private bool? mTonen;
        private string mCode;
        private short? mVolgorde;
        private string mThirdLanguageDescription;

        public Guid VervolgAktieId
        {
            get => mVervolgAktieId;
            set
            {
                if (mVervolgAktieId == value)
                    return;

                mVervolgAktieId = value;
                OnPropertyChanged(nameof(VervolgAktieId));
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
                // With the third-language field empty and Omschrijving changed from "A" to "B",
                // ThirdLanguageDescription also changes from "A" to "B", so its notification is
                // raised here as well.
                OnPropertyChanged(nameof(ThirdLanguageDescription));
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        public string OmschrijvingEngels
        {
            get => mOmschrijvingEngels;
            set
            {
                if (mOmschrijvingEngels == value)
                    return;

                mOmschrijvingEngels = value;
                OnPropertyChanged(nameof(OmschrijvingEngels));
            }
        }
        /// <summary>
        /// Tonen is nullable, so null, true and false are three distinct stored states, and each
        /// switch between them notifies.
        /// </summary>
        public bool? Tonen
        {
            get => mTonen;
            set
            {
                if (mTonen == value)
                    return;

                mTonen = value;
                OnPropertyChanged(nameof(Tonen));
            }
        }
        public string Code
        {
            get => mCode;
            set
            {
                if (mCode == value)
                    return;

                mCode = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        /// <summary>
        /// Volgorde is a nullable short, and the setter accepts null or any value from -32768 to
        /// 32767 without checks.
        /// </summary>
        public short? Volgorde
        {
            get => mVolgorde;
            set
            {
                if (mVolgorde == value)
                    return;

                mVolgorde = value;
                OnPropertyChanged(nameof(Volgorde));
            }
        }
        
        public string ThirdLanguageDescription
        {
            get => string.IsNullOrWhiteSpace(mThirdLanguageDescription) ? Omschrijving : mThirdLanguageDescription;
            set
            {
                // The value is compared with the getter, so sending back the displayed fallback
                // text leaves the field blank.
                if (ThirdLanguageDescription == value)
                    return;
                // Blank input is stored as given, so the getter keeps falling back to the live
                // Omschrijving.
                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            }
        }
    }
}
