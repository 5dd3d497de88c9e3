/*
 * Links a KeuringsObjectParameterId and an ArtikelId with a decimal Aantal, on top of
 * CustomIdPdaEntity, and carries its own Guid Id. Every setter returns early on an equal value;
 * otherwise it stores the value and reports the name to the inherited OnPropertyChanged.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StandaardVervangenOnderdeel : CustomIdPdaEntity
    {
        public System.Guid Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        private System.Guid _id;

        public System.Guid KeuringsObjectParameterId
        {
            get => _keuringsObjectParameterId;
            set
            {
                if (_keuringsObjectParameterId == value)
                {
                    return;
                }

                _keuringsObjectParameterId = value;
                OnPropertyChanged(nameof(KeuringsObjectParameterId));
            }
        }
        private System.Guid _keuringsObjectParameterId;

        public System.Guid ArtikelId
        {
            get => _artikelId;
            set
            {
                if (_artikelId == value)
                {
                    return;
                }

                _artikelId = value;
                OnPropertyChanged(nameof(ArtikelId));
            }
        }
        private System.Guid _artikelId;

        public decimal Aantal
        {
            get => _aantal;
            set
            {
                // Decimal equality ignores scale: with 1.0 stored, assigning 1.00 compares equal,
                // so the field keeps 1.0 and no notification fires. No sign or range check is
                // made, so zero and negative amounts are stored as given.
                if (_aantal == value)
                {
                    return;
                }

                _aantal = value;
                OnPropertyChanged(nameof(Aantal));
            }
        }
        private decimal _aantal;
    }
}
