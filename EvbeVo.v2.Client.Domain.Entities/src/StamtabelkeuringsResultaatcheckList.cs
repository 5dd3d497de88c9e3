/*
 * Holds a StamtabelkeuringsResultaatcheckList record with four change-notifying properties. Each
 * setter returns on an equal value; otherwise it stores the value and calls OnPropertyChanged with
 * its own name.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelkeuringsResultaatcheckList : PdaEntity
    {
        private Guid mChecklistId;
        private string mOmschrijving;
        private string mSelectiewaarden;
        private string mSorteervolgorde;

        public Guid ChecklistId
        {
            get => mChecklistId;
            set
            {
                if (mChecklistId == value)
                    return;

                mChecklistId = value;
                OnPropertyChanged(nameof(ChecklistId));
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
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        /// <summary>
        /// Selectiewaarden and Sorteervolgorde are kept as raw strings that nothing here parses or
        /// validates, so any format is accepted.
        /// </summary>
        public string Selectiewaarden
        {
            get => mSelectiewaarden;
            set
            {
                if (mSelectiewaarden == value)
                    return;

                mSelectiewaarden = value;
                OnPropertyChanged(nameof(Selectiewaarden));
            }
        }
        public string Sorteervolgorde
        {
            get => mSorteervolgorde;
            set
            {
                // String == is an ordinal, case-sensitive comparison, so a change in letter case
                // alone still notifies.
                if (mSorteervolgorde == value)
                    return;

                mSorteervolgorde = value;
                OnPropertyChanged(nameof(Sorteervolgorde));
            }
        }
    }
}
