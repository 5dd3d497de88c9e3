/*
 * Holds one contract record as a set of properties, each with a private backing field, that report
 * a change through the inherited OnPropertyChanged only when the new value differs from the stored
 * one. Every setter runs in the same order: compare, return early on equality, store, then notify
 * with the property name, so listeners read the new value when notified. How equality is judged
 * depends on the type: == for plain Guid and bool, ordinal comparison for text, and static
 * object.Equals for nullable values, where two nulls count as equal.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class Contract : PdaEntity
    {
        private Guid _contractId;
        public Guid ContractId
        {
            get => _contractId;
            set
            {
                // Guid equality is by value, so reassigning the same id raises no notification,
                // and neither does assigning the default Guid to a new instance.
                if (_contractId == value) return;

                _contractId = value;
                OnPropertyChanged(nameof(ContractId));
            }
        }

        private Guid _relatieId;
        public Guid RelatieId
        {
            get => _relatieId;
            set
            {
                if (_relatieId == value) return;

                _relatieId = value;
                OnPropertyChanged(nameof(RelatieId));
            }
        }

        private Guid _categorieId;
        public Guid CategorieId
        {
            get => _categorieId;
            set
            {
                if (_categorieId == value) return;

                _categorieId = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }

        private Guid? _soortId;
        public Guid? SoortId
        {
            get => _soortId;
            set
            {
                // Static object.Equals boxes both sides: null against null is equal and skips
                // notification, while null against any Guid, in either direction, counts as a
                // change.
                if (Equals(_soortId, value)) return;

                _soortId = value;
                OnPropertyChanged(nameof(SoortId));
            }
        }

        private string _contractnummer;
        public string Contractnummer
        {
            get => _contractnummer;
            set
            {
                // Ordinal comparison is case-sensitive and treats null and an empty string as
                // different, so "A1" to "a1" notifies and null to "" notifies too.
                if (string.Equals(_contractnummer, value, StringComparison.Ordinal)) return;

                _contractnummer = value;
                OnPropertyChanged(nameof(Contractnummer));
            }
        }

        private DateTime? _beginDatum;
        public DateTime? BeginDatum
        {
            get => _beginDatum;
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so a value with the same
                // ticks but another Kind is treated as unchanged and the old Kind stays stored.
                if (Equals(_beginDatum, value)) return;

                _beginDatum = value;
                OnPropertyChanged(nameof(BeginDatum));
            }
        }

        private DateTime? _eindDatum;
        public DateTime? EindDatum
        {
            get => _eindDatum;
            set
            {
                if (Equals(_eindDatum, value)) return;

                _eindDatum = value;
                OnPropertyChanged(nameof(EindDatum));
            }
        }

        private short? _frequentie;
        public short? Frequentie
        {
            get => _frequentie;
            set
            {
                // Both sides box to short, so equal numbers compare equal, and null to 0 counts as
                // a change.
                if (Equals(_frequentie, value)) return;

                _frequentie = value;
                OnPropertyChanged(nameof(Frequentie));
            }
        }

        private bool _actief;
        public bool Actief
        {
            get => _actief;
            set
            {
                // A new Contract starts with Actief false, so a first assignment of false raises
                // no notification.
                if (_actief == value) return;

                _actief = value;
                OnPropertyChanged(nameof(Actief));
            }
        }

        private string _voorwaarden;
        public string Voorwaarden
        {
            get => _voorwaarden;
            set
            {
                if (string.Equals(_voorwaarden, value, StringComparison.Ordinal)) return;

                _voorwaarden = value;
                OnPropertyChanged(nameof(Voorwaarden));
            }
        }

        private DateTime? _datum;
        public DateTime? Datum
        {
            get => _datum;
            set
            {
                if (Equals(_datum, value)) return;

                _datum = value;
                OnPropertyChanged(nameof(Datum));
            }
        }

        private DateTime? _planmaand;
        public DateTime? Planmaand
        {
            get => _planmaand;
            set
            {
                if (Equals(_planmaand, value)) return;

                _planmaand = value;
                OnPropertyChanged(nameof(Planmaand));
            }
        }

        private string _soortBetaling;
        public string SoortBetaling
        {
            get => _soortBetaling;
            set
            {
                if (string.Equals(_soortBetaling, value, StringComparison.Ordinal)) return;

                _soortBetaling = value;
                OnPropertyChanged(nameof(SoortBetaling));
            }
        }

        private bool? _getekend;
        public bool? Getekend
        {
            get => _getekend;
            set
            {
                if (Equals(_getekend, value)) return;

                _getekend = value;
                OnPropertyChanged(nameof(Getekend));
            }
        }

        private bool? _berekenTijdsEenheid;
        public bool? BerekenTijdsEenheid
        {
            get => _berekenTijdsEenheid;
            set
            {
                if (Equals(_berekenTijdsEenheid, value)) return;

                _berekenTijdsEenheid = value;
                OnPropertyChanged(nameof(BerekenTijdsEenheid));
            }
        }

        private decimal? _kortingsPercentage;
        public decimal? KortingsPercentage
        {
            get => _kortingsPercentage;
            set
            {
                // Decimal equality ignores trailing zeros: setting 5.00 when 5.0 is stored
                // compares equal, so the stored value keeps its old scale and no notification is
                // raised.
                if (Equals(_kortingsPercentage, value)) return;

                _kortingsPercentage = value;
                OnPropertyChanged(nameof(KortingsPercentage));
            }
        }
    }
}
