/*
 * Holds one flat row of data as a PdaEntity: nullable Guid keys, two nullable DateTime values, two
 * flags, nullable integers and display strings. Each property wraps a private backing field and
 * uses the same setter: compare the incoming value with the field, return early when they are
 * equal, otherwise store it and call the inherited NotifyPropertyChanged. Assigning an unchanged
 * value therefore raises nothing, so listeners only see real changes. No property validates,
 * converts or derives its value, and setting one property never touches another.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class AfsprakenLijst : PdaEntity
    {
        /// <summary>
        /// The Guid? fields start as null, so a new instance has no keys at all; none is generated
        /// here, and each must be set explicitly.
        /// </summary>
        private Guid? _AfspraakId;
        private Guid? _RelatieId;
        private Guid? _ActiviteitId;
        private Guid? _MedewerkerId;
        private Guid? _VoertuigId;
        private Guid? _StatusId;
        private Guid? _ServiceOrderId;
        /// <summary>
        /// DatumVan and DatumTot are stored independently. Nothing here checks that DatumVan comes
        /// before DatumTot or that both are set, and GeheleDag does not adjust either value.
        /// </summary>
        private DateTime? _DatumVan;
        private DateTime? _DatumTot;
        /// <summary>
        /// Non-nullable, so this flag defaults to false, unlike Bonafgemeld, which can stay null.
        /// </summary>
        private bool _GeheleDag;
        private string _Opmerking;
        private Guid? _AfdelingId;
        /// <summary>
        /// The string fields start as null rather than empty, so readers must handle null until a
        /// value is assigned.
        /// </summary>
        private string _Relatie;
        private string _Adres;
        private string _Postcode;
        private string _Plaats;
        private string _Telefoon;
        private string _Activiteit;
        /// <summary>
        /// These nullable ints keep null and 0 as distinct stored values.
        /// </summary>
        private int? _ActiviteitKleur;
        private string _Status;
        private int? _Statuskleur;
        private string _OrderNr;
        private string _OpdrachtNr;
        private string _Wie;
        private string _WieVolledigeNaam;
        private string _Auto;
        private string _Afdeling;
        private Guid? _HerhalingsDatumId;
        private bool? _Bonafgemeld;
        private int? _Aantal;

        public Guid? AfspraakId
        {
            get => _AfspraakId;
            set
            {
                // The lifted == on Guid? treats two nulls as equal and null versus any Guid as
                // unequal. Clearing an already-null key therefore raises no notification, while
                // setting the first value does.
                if (_AfspraakId == value)
                {
                    return;
                }

                _AfspraakId = value;
                // Notification follows the field write, so a handler that reads AfspraakId sees
                // the new value.
                NotifyPropertyChanged();
            }
        }

        public Guid? RelatieId
        {
            get => _RelatieId;
            set
            {
                if (_RelatieId == value)
                {
                    return;
                }

                _RelatieId = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? ActiviteitId
        {
            get => _ActiviteitId;
            set
            {
                if (_ActiviteitId == value)
                {
                    return;
                }

                _ActiviteitId = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? MedewerkerId
        {
            get => _MedewerkerId;
            set
            {
                if (_MedewerkerId == value)
                {
                    return;
                }

                _MedewerkerId = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? VoertuigId
        {
            get => _VoertuigId;
            set
            {
                if (_VoertuigId == value)
                {
                    return;
                }

                _VoertuigId = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? StatusId
        {
            get => _StatusId;
            set
            {
                if (_StatusId == value)
                {
                    return;
                }

                _StatusId = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? ServiceOrderId
        {
            get => _ServiceOrderId;
            set
            {
                if (_ServiceOrderId == value)
                {
                    return;
                }

                _ServiceOrderId = value;
                NotifyPropertyChanged();
            }
        }

        public DateTime? DatumVan
        {
            get => _DatumVan;
            set
            {
                // DateTime equality compares ticks only and ignores Kind. A value with the same
                // ticks but a different Kind returns early here, so the old Kind is kept and no
                // change is raised.
                if (_DatumVan == value)
                {
                    return;
                }

                _DatumVan = value;
                NotifyPropertyChanged();
            }
        }

        public DateTime? DatumTot
        {
            get => _DatumTot;
            set
            {
                // Uses the same ticks-only comparison as DatumVan, so a change of Kind alone is
                // dropped.
                if (_DatumTot == value)
                {
                    return;
                }

                _DatumTot = value;
                NotifyPropertyChanged();
            }
        }

        public bool GeheleDag
        {
            get => _GeheleDag;
            set
            {
                // This is a plain bool comparison: going from false to true notifies, and setting
                // false again does not.
                if (_GeheleDag == value)
                {
                    return;
                }

                _GeheleDag = value;
                NotifyPropertyChanged();
            }
        }

        public string Opmerking
        {
            get => _Opmerking;
            set
            {
                // String == compares contents ordinally, so assigning an equal but separate string
                // instance is not a change. "abc" over "ABC" is a change, and so is "" over null.
                if (_Opmerking == value)
                {
                    return;
                }

                _Opmerking = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? AfdelingId
        {
            get => _AfdelingId;
            set
            {
                if (_AfdelingId == value)
                {
                    return;
                }

                _AfdelingId = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// This text is kept beside RelatieId with no link between them in this class; setting
        /// RelatieId leaves Relatie as it was.
        /// </summary>
        public string Relatie
        {
            get => _Relatie;
            set
            {
                if (_Relatie == value)
                {
                    return;
                }

                _Relatie = value;
                NotifyPropertyChanged();
            }
        }

        public string Adres
        {
            get => _Adres;
            set
            {
                if (_Adres == value)
                {
                    return;
                }

                _Adres = value;
                NotifyPropertyChanged();
            }
        }

        public string Postcode
        {
            get => _Postcode;
            set
            {
                if (_Postcode == value)
                {
                    return;
                }

                _Postcode = value;
                NotifyPropertyChanged();
            }
        }

        public string Plaats
        {
            get => _Plaats;
            set
            {
                if (_Plaats == value)
                {
                    return;
                }

                _Plaats = value;
                NotifyPropertyChanged();
            }
        }

        public string Telefoon
        {
            get => _Telefoon;
            set
            {
                if (_Telefoon == value)
                {
                    return;
                }

                _Telefoon = value;
                NotifyPropertyChanged();
            }
        }

        public string Activiteit
        {
            get => _Activiteit;
            set
            {
                if (_Activiteit == value)
                {
                    return;
                }

                _Activiteit = value;
                NotifyPropertyChanged();
            }
        }

        public int? ActiviteitKleur
        {
            get => _ActiviteitKleur;
            set
            {
                // Setting 0 over null notifies, because lifted int? equality treats null and 0 as
                // different. Setting null over null does not notify.
                if (_ActiviteitKleur == value)
                {
                    return;
                }

                _ActiviteitKleur = value;
                NotifyPropertyChanged();
            }
        }

        public string Status
        {
            get => _Status;
            set
            {
                if (_Status == value)
                {
                    return;
                }

                _Status = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Statuskleur, StatusId and Status are three separate fields; changing one does not update
        /// the others.
        /// </summary>
        public int? Statuskleur
        {
            get => _Statuskleur;
            set
            {
                if (_Statuskleur == value)
                {
                    return;
                }

                _Statuskleur = value;
                NotifyPropertyChanged();
            }
        }

        public string OrderNr
        {
            get => _OrderNr;
            set
            {
                if (_OrderNr == value)
                {
                    return;
                }

                _OrderNr = value;
                NotifyPropertyChanged();
            }
        }

        public string OpdrachtNr
        {
            get => _OpdrachtNr;
            set
            {
                if (_OpdrachtNr == value)
                {
                    return;
                }

                _OpdrachtNr = value;
                NotifyPropertyChanged();
            }
        }

        public string Wie
        {
            get => _Wie;
            set
            {
                if (_Wie == value)
                {
                    return;
                }

                _Wie = value;
                NotifyPropertyChanged();
            }
        }

        public string WieVolledigeNaam
        {
            get => _WieVolledigeNaam;
            set
            {
                if (_WieVolledigeNaam == value)
                {
                    return;
                }

                _WieVolledigeNaam = value;
                NotifyPropertyChanged();
            }
        }

        public string Auto
        {
            get => _Auto;
            set
            {
                if (_Auto == value)
                {
                    return;
                }

                _Auto = value;
                NotifyPropertyChanged();
            }
        }

        public string Afdeling
        {
            get => _Afdeling;
            set
            {
                if (_Afdeling == value)
                {
                    return;
                }

                _Afdeling = value;
                NotifyPropertyChanged();
            }
        }

        public Guid? HerhalingsDatumId
        {
            get => _HerhalingsDatumId;
            set
            {
                if (_HerhalingsDatumId == value)
                {
                    return;
                }

                _HerhalingsDatumId = value;
                NotifyPropertyChanged();
            }
        }

        public bool? Bonafgemeld
        {
            get => _Bonafgemeld;
            set
            {
                // A bool? has three states. Going from null to false notifies, false to null also
                // notifies, and null to null does not.
                if (_Bonafgemeld == value)
                {
                    return;
                }

                _Bonafgemeld = value;
                NotifyPropertyChanged();
            }
        }

        public int? Aantal
        {
            get => _Aantal;
            set
            {
                if (_Aantal == value)
                {
                    return;
                }

                // Uses the same lifted comparison as the other nullable ints, so null to 0 counts
                // as a change.
                _Aantal = value;
                NotifyPropertyChanged();
            }
        }
    }
}
