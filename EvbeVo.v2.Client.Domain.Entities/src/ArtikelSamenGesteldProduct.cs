/*
 * Holds one record made of its own Guid Id on top of CustomIdPdaEntity, a required Guid, an
 * optional second Guid and an optional decimal amount, each raising a notification only when its
 * value changes.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class ArtikelSamenGesteldProduct : CustomIdPdaEntity
    {
        private Guid _Id;
        private Guid _ArtikelId;
        private Guid? _ParentArtikelId;
        private decimal? _Aantal;

        public Guid Id
        {
            get => _Id;
            set
            {
                if (_Id == value)
                {
                    return;
                }

                _Id = value;
                NotifyPropertyChanged();
            }
        }

        public Guid ArtikelId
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

        public Guid? ParentArtikelId
        {
            get => _ParentArtikelId;
            set
            {
                // Null is a valid stored state here, and nothing stops this value from equalling
                // ArtikelId.
                if (_ParentArtikelId == value)
                {
                    return;
                }

                _ParentArtikelId = value;
                NotifyPropertyChanged();
            }
        }

        public decimal? Aantal
        {
            get => _Aantal;
            set
            {
                // Decimal equality compares numeric value, so setting 1.00m over 1.0m returns
                // early and the stored scale stays 1.0m. Setting 0m over null counts as a change.
                if (_Aantal == value)
                {
                    return;
                }

                _Aantal = value;
                NotifyPropertyChanged();
            }
        }
    }
}
