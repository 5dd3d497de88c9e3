/*
 * Holds a StamtabelKeuringsResultaatWerkzaamheden record with change-notifying properties that
 * skip equal assignments. Unlike StamtabelKeuringsResultaatActie, ThirdLanguageDescription here is
 * a plain stored value with no fallback to Omschrijving. Accordingly, the Omschrijving setter
 * notifies only its own name.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelKeuringsResultaatWerkzaamheden : PdaEntity
    {
        private Guid mWerkzaamhedenId;
        private string mVerkortecode;
        private string mOmschrijving;
        private Guid? mCategorieId;
        private Guid? mSoortId;
        private string mThirdLanguageDescription;
        public Guid WerkzaamhedenId
        {
            get => mWerkzaamhedenId;
            set
            {
                if (mWerkzaamhedenId == value)
                    return;

                mWerkzaamhedenId = value;
                OnPropertyChanged(nameof(WerkzaamhedenId));
            }
        }
        public string Verkortecode
        {
            get => mVerkortecode;
            set
            {
                if (mVerkortecode == value)
                    return;

                mVerkortecode = value;
                OnPropertyChanged(nameof(Verkortecode));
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
                // Only Omschrijving is notified, since no other property in this class reads
                // mOmschrijving.
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        
        /// <summary>
        /// CategorieId and SoortId are nullable Guids, and null compares equal to null, so clearing
        /// twice notifies only once.
        /// </summary>
        public Guid? CategorieId
        {
            get => mCategorieId;
            set
            {
                if (mCategorieId == value)
                    return;

                mCategorieId = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }

        public Guid? SoortId
        {
            get => mSoortId;
            set
            {
                if (mSoortId == value)
                    return;

                mSoortId = value;
                OnPropertyChanged(nameof(SoortId));
            }
        }
        public string ThirdLanguageDescription
        {
            // Returns the stored field as is, so null or whitespace reaches callers unchanged
            // instead of falling back to Omschrijving.
            get => mThirdLanguageDescription;
            set
            {
                if (mThirdLanguageDescription == value)
                    return;

                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            }
        }
    }
}
