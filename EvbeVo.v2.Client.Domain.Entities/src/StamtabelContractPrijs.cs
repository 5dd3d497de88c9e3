/*
 * Stores a contract price key with optional category, kind, article and duration, raising
 * OnPropertyChanged only when a value changes. Unlike the other keys, ContractPrijsId is not
 * nullable, so each row always carries one.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelContractPrijs : PdaEntity
    {
        #region Fields

        private Guid contractPrijsId;
        private Guid? categorieId;
        private Guid? soortId;
        private int? tijdsduur;
        private Guid? artikelId;

        #endregion

        #region Properties

        public Guid ContractPrijsId
        {
            get => contractPrijsId;
            set
            {
                if (contractPrijsId != value)
                {
                    contractPrijsId = value;
                    OnPropertyChanged(nameof(ContractPrijsId));
                }
            }
        }

        public Guid? CategorieId
        {
            get => categorieId;
            set
            {
                if (!Equals(categorieId, value))
                {
                    categorieId = value;
                    OnPropertyChanged(nameof(CategorieId));
                }
            }
        }

        public Guid? SoortId
        {
            get => soortId;
            set
            {
                if (!Equals(soortId, value))
                {
                    soortId = value;
                    OnPropertyChanged(nameof(SoortId));
                }
            }
        }

        public int? Tijdsduur
        {
            get => tijdsduur;
            set
            {
                // Equals on two int? values boxes them; null against 0 differs, so clearing a
                // duration of 0 to null raises the event.
                if (!Equals(tijdsduur, value))
                {
                    tijdsduur = value;
                    OnPropertyChanged(nameof(Tijdsduur));
                }
            }
        }

        public Guid? ArtikelId
        {
            get => artikelId;
            set
            {
                // Null replaced by null is equal and raises no event.
                if (!Equals(artikelId, value))
                {
                    artikelId = value;
                    OnPropertyChanged(nameof(ArtikelId));
                }
            }
        }

        #endregion
    }
}
