/*
 * Holds one line record as a PdaEntity: three Guid keys, a decimal amount and a bool flag, each
 * behind a setter that notifies only when the value actually changes. None of the fields is
 * nullable, so a new instance starts with Guid.Empty keys, an amount of 0 and a false flag.
 */
using EvbeVo.v2.Shared.Common.Models;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class BomItemList : PdaEntity
    {
        private System.Guid _BomItemListId;
        private System.Guid _BomProfileId;
        private System.Guid _ArtikelId;
        private decimal _Aantal;
        private bool _ShowInBasket;

        public System.Guid BomItemListId
        {
            get => _BomItemListId;
            set
            {
                if (_BomItemListId == value)
                {
                    return;
                }

                _BomItemListId = value;
                NotifyPropertyChanged();
            }
        }

        public System.Guid BomProfileId
        {
            get => _BomProfileId;
            set
            {
                if (_BomProfileId == value)
                {
                    return;
                }

                _BomProfileId = value;
                NotifyPropertyChanged();
            }
        }
        public System.Guid ArtikelId
        {
            get => _ArtikelId;
            set
            {
                if (_ArtikelId == value)
                {
                    return;
                }

                _ArtikelId = value;
                NotifyPropertyChanged();
            }
        }
        public decimal Aantal
        {
            get => _Aantal;
            set
            {
                // Decimal compares by value, so assigning 2.000m after 2m is ignored and the first
                // scale is kept. Zero and negative amounts are accepted without any check.
                if (_Aantal == value)
                {
                    return;
                }

                _Aantal = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowInBasket
        {
            get => _ShowInBasket;
            set
            {
                if (_ShowInBasket == value)
                {
                    return;
                }

                _ShowInBasket = value;
                NotifyPropertyChanged();
            }
        }
    }
}
