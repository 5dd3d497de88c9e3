/*
 * Holds one managed-document record as change-notifying properties, plus Id, Version, CreatedAt,
 * UpdatedAt and Deleted, which have no backing fields of their own. Id is derived from DocumentId
 * and the other four return fixed values, so their setters store nothing and only raise a
 * notification when the given value differs from what the getter returns. Every other property
 * keeps a private field and follows one pattern: compare with the stored value, return on
 * equality, store, then call the inherited OnPropertyChanged with its name. Changing DocumentId
 * also reports Id, because Id is computed from it.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class DocumentBeheer : PdaEntity
    {
        /// <summary>
        /// Id returns DocumentId in the default Guid format, lowercase with hyphens. The setter
        /// compares ordinally against that string and notifies when it differs, but the value
        /// passed in is not kept, so Id only changes through DocumentId.
        /// </summary>
        public string Id { get => DocumentId.ToString(); set { if (!string.Equals(Id, value, StringComparison.Ordinal)) OnPropertyChanged(nameof(Id)); } }
        /// <summary>
        /// Version always reads null, and object.Equals(null, value) is false for any array, so
        /// assigning any non-null array raises a notification while null raises none.
        /// </summary>
        public byte[] Version { get => null; set { if (!Equals(Version, value)) OnPropertyChanged(nameof(Version)); } }
        /// <summary>
        /// CreatedAt always reads null, so only a non-null assignment notifies; UpdatedAt below
        /// works the same way.
        /// </summary>
        public DateTimeOffset? CreatedAt { get => null; set { if (!Equals(CreatedAt, value)) OnPropertyChanged(nameof(CreatedAt)); } }
        public DateTimeOffset? UpdatedAt { get => null; set { if (!Equals(UpdatedAt, value)) OnPropertyChanged(nameof(UpdatedAt)); } }
        /// <summary>
        /// Deleted always reads false, so assigning false stays silent, while true or null both
        /// count as different and notify.
        /// </summary>
        public bool? Deleted { get => false; set { if (!Equals(Deleted, value)) OnPropertyChanged(nameof(Deleted)); } }

        private Guid _documentId;
        /// <summary>
        /// DocumentId is the non-nullable value from which Id is derived; a new instance holds the
        /// default Guid, and Id reads that Guid's string until DocumentId is assigned.
        /// </summary>
        public Guid DocumentId
        {
            get => _documentId;
            set
            {
                // Returning here also suppresses the Id notification, so Id listeners hear nothing
                // when the same Guid is set again.
                if (_documentId == value) return;

                _documentId = value;
                // Id is raised before DocumentId, and both after the field is stored, so a handler
                // for either name reads the new Guid through Id's getter.
                OnPropertyChanged(nameof(Id));
                OnPropertyChanged(nameof(DocumentId));
            }
        }

        private Guid? _relatieId;
        public Guid? RelatieId
        {
            get => _relatieId;
            set
            {
                // Null against null compares equal and skips notification, while null against a
                // Guid, in either direction, is a change.
                if (Equals(_relatieId, value)) return;

                _relatieId = value;
                OnPropertyChanged(nameof(RelatieId));
            }
        }

        private Guid? _objectId;
        public Guid? ObjectId
        {
            get => _objectId;
            set
            {
                if (Equals(_objectId, value)) return;

                _objectId = value;
                OnPropertyChanged(nameof(ObjectId));
            }
        }

        private string _categorie;
        public string Categorie
        {
            get => _categorie;
            set
            {
                // Ordinal comparison counts a difference only in letter case, or between null and
                // empty text, as a change.
                if (string.Equals(_categorie, value, StringComparison.Ordinal)) return;

                _categorie = value;
                OnPropertyChanged(nameof(Categorie));
            }
        }

        private string _naam;
        public string Naam
        {
            get => _naam;
            set
            {
                if (string.Equals(_naam, value, StringComparison.Ordinal)) return;

                _naam = value;
                OnPropertyChanged(nameof(Naam));
            }
        }

        private string _omschrijving;
        public string Omschrijving
        {
            get => _omschrijving;
            set
            {
                if (string.Equals(_omschrijving, value, StringComparison.Ordinal)) return;

                _omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }

        private DateTime? _datumAangemaakt;
        public DateTime? DatumAangemaakt
        {
            get => _datumAangemaakt;
            set
            {
                // Only ticks are compared, not Kind, so a value with equal ticks but another Kind
                // is ignored and the old Kind stays stored.
                if (Equals(_datumAangemaakt, value)) return;

                _datumAangemaakt = value;
                OnPropertyChanged(nameof(DatumAangemaakt));
            }
        }

        private string _format;
        public string Format
        {
            get => _format;
            set
            {
                if (string.Equals(_format, value, StringComparison.Ordinal)) return;

                _format = value;
                OnPropertyChanged(nameof(Format));
            }
        }

        private string _bestandslokatie;
        public string Bestandslokatie
        {
            get => _bestandslokatie;
            set
            {
                if (string.Equals(_bestandslokatie, value, StringComparison.Ordinal)) return;

                _bestandslokatie = value;
                OnPropertyChanged(nameof(Bestandslokatie));
            }
        }

        private string _bestandsnaam;
        public string Bestandsnaam
        {
            get => _bestandsnaam;
            set
            {
                if (string.Equals(_bestandsnaam, value, StringComparison.Ordinal)) return;

                _bestandsnaam = value;
                OnPropertyChanged(nameof(Bestandsnaam));
            }
        }

        private string _documentNummer;
        public string DocumentNummer
        {
            get => _documentNummer;
            set
            {
                if (string.Equals(_documentNummer, value, StringComparison.Ordinal)) return;

                _documentNummer = value;
                OnPropertyChanged(nameof(DocumentNummer));
            }
        }

        private int? _versienummer;
        public int? Versienummer
        {
            get => _versienummer;
            set
            {
                // Boxed int values compare by number, so assigning the current Versienummer again,
                // or null over null, does nothing.
                if (Equals(_versienummer, value)) return;

                _versienummer = value;
                OnPropertyChanged(nameof(Versienummer));
            }
        }

        private string _wieToegevoegd;
        public string WieToegevoegd
        {
            get => _wieToegevoegd;
            set
            {
                if (string.Equals(_wieToegevoegd, value, StringComparison.Ordinal)) return;

                _wieToegevoegd = value;
                OnPropertyChanged(nameof(WieToegevoegd));
            }
        }

        private string _kenmerk;
        public string Kenmerk
        {
            get => _kenmerk;
            set
            {
                // Kenmerk text and KenmerkId further down are separate fields, and each notifies
                // only under its own name.
                if (string.Equals(_kenmerk, value, StringComparison.Ordinal)) return;

                _kenmerk = value;
                OnPropertyChanged(nameof(Kenmerk));
            }
        }

        private string _onderwerp;
        public string Onderwerp
        {
            get => _onderwerp;
            set
            {
                if (string.Equals(_onderwerp, value, StringComparison.Ordinal)) return;

                _onderwerp = value;
                OnPropertyChanged(nameof(Onderwerp));
            }
        }

        private Guid? _categorieId;
        /// <summary>
        /// CategorieId is independent of the Categorie text above, so setting one neither changes
        /// nor notifies the other.
        /// </summary>
        public Guid? CategorieId
        {
            get => _categorieId;
            set
            {
                if (Equals(_categorieId, value)) return;

                _categorieId = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }

        private Guid? _subcategorieId;
        public Guid? SubcategorieId
        {
            get => _subcategorieId;
            set
            {
                if (Equals(_subcategorieId, value)) return;

                _subcategorieId = value;
                OnPropertyChanged(nameof(SubcategorieId));
            }
        }

        private int? _beveiligingsniveau;
        public int? Beveiligingsniveau
        {
            get => _beveiligingsniveau;
            set
            {
                // Any int value or null is stored as given; only equality with the current value
                // is checked before notifying.
                if (Equals(_beveiligingsniveau, value)) return;

                _beveiligingsniveau = value;
                OnPropertyChanged(nameof(Beveiligingsniveau));
            }
        }

        private Guid? _bovenliggendeDocument;
        public Guid? BovenliggendeDocument
        {
            get => _bovenliggendeDocument;
            set
            {
                if (Equals(_bovenliggendeDocument, value)) return;

                _bovenliggendeDocument = value;
                OnPropertyChanged(nameof(BovenliggendeDocument));
            }
        }

        private Guid? _documentGuid;
        /// <summary>
        /// DocumentGuid is a nullable Guid stored apart from DocumentId, so changing it raises
        /// neither Id nor DocumentId.
        /// </summary>
        public Guid? DocumentGuid
        {
            get => _documentGuid;
            set
            {
                if (Equals(_documentGuid, value)) return;

                _documentGuid = value;
                OnPropertyChanged(nameof(DocumentGuid));
            }
        }

        private string _emailadres;
        public string Emailadres
        {
            get => _emailadres;
            set
            {
                // Emailadres and AfzenderEmailAdres use case-sensitive ordinal comparison, so a
                // change only in letter case is stored and reported.
                if (string.Equals(_emailadres, value, StringComparison.Ordinal)) return;

                _emailadres = value;
                OnPropertyChanged(nameof(Emailadres));
            }
        }

        private string _afzenderEmailAdres;
        public string AfzenderEmailAdres
        {
            get => _afzenderEmailAdres;
            set
            {
                if (string.Equals(_afzenderEmailAdres, value, StringComparison.Ordinal)) return;

                _afzenderEmailAdres = value;
                OnPropertyChanged(nameof(AfzenderEmailAdres));
            }
        }

        private Guid? _soortDocument;
        public Guid? SoortDocument
        {
            get => _soortDocument;
            set
            {
                if (Equals(_soortDocument, value)) return;

                _soortDocument = value;
                OnPropertyChanged(nameof(SoortDocument));
            }
        }

        private DateTime? _docLaatstGewijzigd;
        public DateTime? DocLaatstGewijzigd
        {
            get => _docLaatstGewijzigd;
            set
            {
                // DocLaatstGewijzigd is held exactly as assigned and is not touched when other
                // properties change; as with the other DateTime members, only ticks are compared.
                if (Equals(_docLaatstGewijzigd, value)) return;

                _docLaatstGewijzigd = value;
                OnPropertyChanged(nameof(DocLaatstGewijzigd));
            }
        }

        private Guid? _sleutelVeldId;
        public Guid? SleutelVeldId
        {
            get => _sleutelVeldId;
            set
            {
                if (Equals(_sleutelVeldId, value)) return;

                _sleutelVeldId = value;
                OnPropertyChanged(nameof(SleutelVeldId));
            }
        }

        private bool? _nogVerwerken;
        public bool? NogVerwerken
        {
            get => _nogVerwerken;
            set
            {
                // null, false and true are three distinct states here: switching between any two
                // of them notifies, and repeating the current one does not.
                if (Equals(_nogVerwerken, value)) return;

                _nogVerwerken = value;
                OnPropertyChanged(nameof(NogVerwerken));
            }
        }

        private Guid? _projectId;
        public Guid? ProjectId
        {
            get => _projectId;
            set
            {
                if (Equals(_projectId, value)) return;

                _projectId = value;
                OnPropertyChanged(nameof(ProjectId));
            }
        }

        private Guid? _cursusId;
        public Guid? CursusId
        {
            get => _cursusId;
            set
            {
                if (Equals(_cursusId, value)) return;

                _cursusId = value;
                OnPropertyChanged(nameof(CursusId));
            }
        }

        private Guid? _kenmerkId;
        public Guid? KenmerkId
        {
            get => _kenmerkId;
            set
            {
                if (Equals(_kenmerkId, value)) return;

                _kenmerkId = value;
                OnPropertyChanged(nameof(KenmerkId));
            }
        }

        private Guid? _checklistGroepId;
        public Guid? ChecklistGroepId
        {
            get => _checklistGroepId;
            set
            {
                if (Equals(_checklistGroepId, value)) return;

                _checklistGroepId = value;
                OnPropertyChanged(nameof(ChecklistGroepId));
            }
        }

        private Guid? _keuringsResultaatId;
        public Guid? KeuringsResultaatId
        {
            get => _keuringsResultaatId;
            set
            {
                if (Equals(_keuringsResultaatId, value)) return;

                _keuringsResultaatId = value;
                OnPropertyChanged(nameof(KeuringsResultaatId));
            }
        }

        private short? _showOnline;
        public short? ShowOnline
        {
            get => _showOnline;
            set
            {
                // Both sides box to short, so 1 replacing 1 is silent and 0 replacing null
                // notifies.
                if (Equals(_showOnline, value)) return;

                _showOnline = value;
                OnPropertyChanged(nameof(ShowOnline));
            }
        }
    }
}
