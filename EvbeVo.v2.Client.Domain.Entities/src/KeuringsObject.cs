/*
 * Holds one record of a tested object as a change-notifying entity on top of ValidationEntity: a
 * large set of scalar columns plus related entities and collections. Every property uses the same
 * setter pattern: compare the incoming value with the backing field, return early when they are
 * equal, otherwise store it and call the base RaisePropertyChanged with the property name. Each
 * assignment that really changes a value therefore produces exactly one notification, and repeated
 * assignment of an equal value produces none. Related-entity and collection properties are
 * excluded from Newtonsoft.Json serialization, so serialized output carries only the scalar
 * columns and ids.
 */
using System;
using System.Collections.Generic;

using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

#nullable disable
namespace EvbeVo.v2.Client.Domain.Entities;

/// <summary>
/// Each public property has its own private backing field. Nothing in this class checks values or
/// links one property to another, so each setter stands alone and any rules across fields must be
/// enforced elsewhere.
/// </summary>
public class KeuringsObject : ValidationEntity
{
    /// <summary>
    /// Backing fields for the scalar columns; they are read and written only through the matching
    /// property. Non-nullable ones start at their default, so a new instance has an empty Guid id,
    /// Actief false and every nullable field null.
    /// </summary>
    private Guid _keuringsObjectId;
    private Guid _relatieId;
    private Guid? _lokatieId;
    private string _tagId;
    private string _klantReferentie;
    private string _omschrijving;
    private string _opmerking;
    private short? _keuringsFrequentie;
    private System.DateTime? _aankoopDatum;
    private decimal? _aanschafPrijs;
    private decimal? _huurtariefPerUur;
    private short? _bouwjaar;
    private short? _bouwjaaraccu;
    private string _nummmer;
    private short? _aantal;
    private string _serienummer;
    /// <summary>
    /// Starts as false. Because the setter compares first, assigning false to a fresh instance
    /// raises no notification.
    /// </summary>
    private bool _actief;
    private string _optioneelveld1;
    private string _optioneelveld2;
    private string _optioneelveld3;
    private string _optioneelveld4;
    private string _optioneelveld5;
    private Guid? _kenmerkId;
    private string _kenmerkpad;
    private Guid? _categorieid;
    private Guid? _soortid;
    private Guid? _merkid;
    private Guid? _typeid;
    private Guid? _subcategorie1;
    private Guid? _subcategorie2;
    private string _lokatiepad;
    private string _reparatie;
    private string _onderdelen;
    private Guid? _parentid;
    private System.DateTime? _afschijvingsJaar;
    private int? _loopRouteNr;
    private string _fotoLokatie;
    private Guid? _keuringssoort;
    private int? _reparatieStatusId;
    private string _rijksTypeKeurnummer;
    private string _gekeurdOpLokatie;
    private string _magazijnLokatie;
    private Guid? _huurtariefArtikelNummer;
    private Guid? _leverancierId;
    private string _pictogram;
    private string _typeAccu;
    private string _cilindernummer;
    private Guid? _reparatieServiceOrderId;
    private int? _redenNietActief;
    private int? _aantalOpVoorraad;
    private System.DateTime? _lastModifiedOn;
    private string _lastModifiedBy;
    private short? _pictogramId;
    private short? _typeAccuId;
    private short? _typeLampId;
    private short? _kenmerkId01;
    private short? _kenmerkId02;
    private short? _kenmerkId03;
    private System.DateTime? _vervalDatum;
    private short? _qualityCode;

    /// <summary>
    /// Backing fields for related objects and collections. Only _annotations is given a value by
    /// the constructor. The others stay null until a caller assigns them, so code that enumerates
    /// InspectionResults, CheckListAdditionalActions or Children must handle null.
    /// </summary>
    private ServiceOrderKeuringsObjectCategorie _categorie;
    private Relatie _relatie;
    private ICollection<KeuringsResultaat> _inspectionResults;
    private StamtabelKeuringsObjectKenmerk _objectKind;
    private StamtabelKeuringsObjectKenmerk _objectType;
    private StamtabelKeuringsObjectKenmerk _objectCategory;
    private StamtabelKeuringsObjectKenmerk _objectBrand;
    private ICollection<KeuringsCheckListExtraHandelingenPerSoortCategorie> _checkListAdditionalActions;
    private KeuringsObject _parent;
    private ICollection<KeuringsObject> _children;
    private ReparatieStatus _reparatieStatus;
    private ICollection<Annotations> _annotations;

    /// <summary>
    /// The only initialisation goes through the Annotations setter rather than the field. The field
    /// is still null at this point, so the new set is not equal and one Annotations change
    /// notification is raised while the object is being constructed.
    /// </summary>
    public KeuringsObject()
    {
        Annotations = new HashSet<Annotations>();
    }

    public Guid KeuringsObjectId
    {
        get => _keuringsObjectId;
        set
        {
            // Guid equality compares all 16 bytes. Assigning Guid.Empty to a new instance matches
            // the default and is a no-op, with no notification.
            if (_keuringsObjectId == value)
                return;

            _keuringsObjectId = value;
            RaisePropertyChanged(nameof(KeuringsObjectId));
        }
    }

    public Guid RelatieId
    {
        get => _relatieId;
        set
        {
            if (_relatieId == value)
                return;

            _relatieId = value;
            RaisePropertyChanged(nameof(RelatieId));
        }
    }

    public Guid? LokatieId
    {
        get => _lokatieId;
        set
        {
            // Lifted comparison on Guid?: null equals null, and null never equals any Guid,
            // including Guid.Empty. Going from null to Guid.Empty therefore counts as a change and
            // notifies.
            if (_lokatieId == value)
                return;

            _lokatieId = value;
            RaisePropertyChanged(nameof(LokatieId));
        }
    }

    public string TagId
    {
        get => _tagId;
        set
        {
            // Ordinal comparison is case-sensitive and culture-independent. Changing "abc" to
            // "ABC" notifies. Null and "" are also treated as different, so replacing null with an
            // empty string raises a notification even though both display as blank.
            if (string.Equals(_tagId, value, StringComparison.Ordinal))
                return;

            _tagId = value;
            RaisePropertyChanged(nameof(TagId));
        }
    }

    public string KlantReferentie
    {
        get => _klantReferentie;
        set
        {
            if (string.Equals(_klantReferentie, value, StringComparison.Ordinal))
                return;

            _klantReferentie = value;
            RaisePropertyChanged(nameof(KlantReferentie));
        }
    }

    public string Omschrijving
    {
        get => _omschrijving;
        set
        {
            if (string.Equals(_omschrijving, value, StringComparison.Ordinal))
                return;

            _omschrijving = value;
            RaisePropertyChanged(nameof(Omschrijving));
        }
    }

    public string Opmerking
    {
        get => _opmerking;
        set
        {
            if (string.Equals(_opmerking, value, StringComparison.Ordinal))
                return;

            _opmerking = value;
            RaisePropertyChanged(nameof(Opmerking));
        }
    }

    /// <summary>
    /// short? equality is lifted: 3 to 3 is a no-op, and 3 to null or null to 3 notifies. There is
    /// no range check, so 0 or negative values are stored as given.
    /// </summary>
    public short? KeuringsFrequentie
    {
        get => _keuringsFrequentie;
        set
        {
            if (_keuringsFrequentie == value)
                return;

            _keuringsFrequentie = value;
            RaisePropertyChanged(nameof(KeuringsFrequentie));
        }
    }

    public System.DateTime? AankoopDatum
    {
        get => _aankoopDatum;
        set
        {
            // DateTime equality compares ticks only and ignores Kind. A value with the same ticks
            // but a different Kind (Utc versus Local) is therefore treated as unchanged: the field
            // keeps its old Kind and nothing is raised.
            if (_aankoopDatum == value)
                return;

            _aankoopDatum = value;
            RaisePropertyChanged(nameof(AankoopDatum));
        }
    }

    public decimal? AanschafPrijs
    {
        get => _aanschafPrijs;
        set
        {
            // decimal equality ignores scale. If the field holds 10.0m and 10.00m is assigned, the
            // values compare equal, the setter returns, and the stored value keeps scale 1 rather
            // than taking the new scale 2.
            if (_aanschafPrijs == value)
                return;

            _aanschafPrijs = value;
            RaisePropertyChanged(nameof(AanschafPrijs));
        }
    }

    public decimal? HuurtariefPerUur
    {
        get => _huurtariefPerUur;
        set
        {
            // Same scale-insensitive decimal comparison as AanschafPrijs, so changing only the
            // trailing zeros neither updates the field nor notifies.
            if (_huurtariefPerUur == value)
                return;

            _huurtariefPerUur = value;
            RaisePropertyChanged(nameof(HuurtariefPerUur));
        }
    }

    public short? Bouwjaar
    {
        get => _bouwjaar;
        set
        {
            if (_bouwjaar == value)
                return;

            _bouwjaar = value;
            RaisePropertyChanged(nameof(Bouwjaar));
        }
    }

    public short? Bouwjaaraccu
    {
        get => _bouwjaaraccu;
        set
        {
            // Stored separately from Bouwjaar. Setting one never changes the other, and each
            // raises only its own notification.
            if (_bouwjaaraccu == value)
                return;

            _bouwjaaraccu = value;
            RaisePropertyChanged(nameof(Bouwjaaraccu));
        }
    }

    public string Nummmer
    {
        get => _nummmer;
        set
        {
            // The name is kept as spelled. The nameof argument keeps the notified name identical
            // to the property name, so listeners bound to "Nummmer" receive it.
            if (string.Equals(_nummmer, value, StringComparison.Ordinal))
                return;

            _nummmer = value;
            RaisePropertyChanged(nameof(Nummmer));
        }
    }

    public short? Aantal
    {
        get => _aantal;
        set
        {
            if (_aantal == value)
                return;

            _aantal = value;
            RaisePropertyChanged(nameof(Aantal));
        }
    }

    public string Serienummer
    {
        get => _serienummer;
        set
        {
            if (string.Equals(_serienummer, value, StringComparison.Ordinal))
                return;

            _serienummer = value;
            RaisePropertyChanged(nameof(Serienummer));
        }
    }

    public bool Actief
    {
        get => _actief;
        set
        {
            // A bool has no null state, so only a real flip between true and false notifies.
            // RedenNietActief is a separate field and is not cleared or set when this changes.
            if (_actief == value)
                return;

            _actief = value;
            RaisePropertyChanged(nameof(Actief));
        }
    }

    public string Optioneelveld1
    {
        get => _optioneelveld1;
        set
        {
            // Optioneelveld1 through Optioneelveld5 all follow this ordinal, case-sensitive string
            // pattern and notify independently. Copying the same text between them raises one
            // notification per field that changes.
            if (string.Equals(_optioneelveld1, value, StringComparison.Ordinal))
                return;

            _optioneelveld1 = value;
            RaisePropertyChanged(nameof(Optioneelveld1));
        }
    }

    public string Optioneelveld2
    {
        get => _optioneelveld2;
        set
        {
            if (string.Equals(_optioneelveld2, value, StringComparison.Ordinal))
                return;

            _optioneelveld2 = value;
            RaisePropertyChanged(nameof(Optioneelveld2));
        }
    }

    public string Optioneelveld3
    {
        get => _optioneelveld3;
        set
        {
            if (string.Equals(_optioneelveld3, value, StringComparison.Ordinal))
                return;

            _optioneelveld3 = value;
            RaisePropertyChanged(nameof(Optioneelveld3));
        }
    }

    public string Optioneelveld4
    {
        get => _optioneelveld4;
        set
        {
            if (string.Equals(_optioneelveld4, value, StringComparison.Ordinal))
                return;

            _optioneelveld4 = value;
            RaisePropertyChanged(nameof(Optioneelveld4));
        }
    }

    public string Optioneelveld5
    {
        get => _optioneelveld5;
        set
        {
            if (string.Equals(_optioneelveld5, value, StringComparison.Ordinal))
                return;

            _optioneelveld5 = value;
            RaisePropertyChanged(nameof(Optioneelveld5));
        }
    }

    public Guid? KenmerkId
    {
        get => _kenmerkId;
        set
        {
            // Guid? comparison as for LokatieId. KenmerkId is a separate field from Kenmerkpad and
            // from the short? KenmerkId01–03 properties, and none of these setters updates the
            // others.
            if (_kenmerkId == value)
                return;

            _kenmerkId = value;
            RaisePropertyChanged(nameof(KenmerkId));
        }
    }

    public string Kenmerkpad
    {
        get => _kenmerkpad;
        set
        {
            if (string.Equals(_kenmerkpad, value, StringComparison.Ordinal))
                return;

            _kenmerkpad = value;
            RaisePropertyChanged(nameof(Kenmerkpad));
        }
    }

    public Guid? Categorieid
    {
        get => _categorieid;
        set
        {
            // Categorieid is a nullable id stored separately from the Categorie object. Assigning
            // either one leaves the other as it was.
            if (_categorieid == value)
                return;

            _categorieid = value;
            RaisePropertyChanged(nameof(Categorieid));
        }
    }

    public Guid? Soortid
    {
        get => _soortid;
        set
        {
            if (_soortid == value)
                return;

            _soortid = value;
            RaisePropertyChanged(nameof(Soortid));
        }
    }

    public Guid? Merkid
    {
        get => _merkid;
        set
        {
            if (_merkid == value)
                return;

            _merkid = value;
            RaisePropertyChanged(nameof(Merkid));
        }
    }

    public Guid? Typeid
    {
        get => _typeid;
        set
        {
            if (_typeid == value)
                return;

            _typeid = value;
            RaisePropertyChanged(nameof(Typeid));
        }
    }

    public Guid? Subcategorie1
    {
        get => _subcategorie1;
        set
        {
            if (_subcategorie1 == value)
                return;

            _subcategorie1 = value;
            RaisePropertyChanged(nameof(Subcategorie1));
        }
    }

    public Guid? Subcategorie2
    {
        get => _subcategorie2;
        set
        {
            if (_subcategorie2 == value)
                return;

            _subcategorie2 = value;
            RaisePropertyChanged(nameof(Subcategorie2));
        }
    }

    public string Lokatiepad
    {
        get => _lokatiepad;
        set
        {
            if (string.Equals(_lokatiepad, value, StringComparison.Ordinal))
                return;

            _lokatiepad = value;
            RaisePropertyChanged(nameof(Lokatiepad));
        }
    }

    public string Reparatie
    {
        get => _reparatie;
        set
        {
            if (string.Equals(_reparatie, value, StringComparison.Ordinal))
                return;

            _reparatie = value;
            RaisePropertyChanged(nameof(Reparatie));
        }
    }

    public string Onderdelen
    {
        get => _onderdelen;
        set
        {
            if (string.Equals(_onderdelen, value, StringComparison.Ordinal))
                return;

            _onderdelen = value;
            RaisePropertyChanged(nameof(Onderdelen));
        }
    }

    public Guid? Parentid
    {
        get => _parentid;
        set
        {
            // Parentid and the Parent object are separate fields. Setting Parent does not fill in
            // Parentid and setting Parentid does not load Parent, so a caller that changes the
            // hierarchy has to keep both in step.
            if (_parentid == value)
                return;

            _parentid = value;
            RaisePropertyChanged(nameof(Parentid));
        }
    }

    public System.DateTime? AfschijvingsJaar
    {
        get => _afschijvingsJaar;
        set
        {
            if (_afschijvingsJaar == value)
                return;

            _afschijvingsJaar = value;
            RaisePropertyChanged(nameof(AfschijvingsJaar));
        }
    }

    public int? LoopRouteNr
    {
        get => _loopRouteNr;
        set
        {
            // int? lifted comparison: null to 0 notifies because null is not equal to 0, while 0
            // to 0 does not.
            if (_loopRouteNr == value)
                return;

            _loopRouteNr = value;
            RaisePropertyChanged(nameof(LoopRouteNr));
        }
    }

    public string FotoLokatie
    {
        get => _fotoLokatie;
        set
        {
            if (string.Equals(_fotoLokatie, value, StringComparison.Ordinal))
                return;

            _fotoLokatie = value;
            RaisePropertyChanged(nameof(FotoLokatie));
        }
    }

    public Guid? Keuringssoort
    {
        get => _keuringssoort;
        set
        {
            if (_keuringssoort == value)
                return;

            _keuringssoort = value;
            RaisePropertyChanged(nameof(Keuringssoort));
        }
    }

    public int? ReparatieStatusId
    {
        get => _reparatieStatusId;
        set
        {
            // The numeric ReparatieStatusId and the ReparatieStatus object further down are
            // independent. Changing the id leaves a previously assigned ReparatieStatus object in
            // place.
            if (_reparatieStatusId == value)
                return;

            _reparatieStatusId = value;
            RaisePropertyChanged(nameof(ReparatieStatusId));
        }
    }

    public string RijksTypeKeurnummer
    {
        get => _rijksTypeKeurnummer;
        set
        {
            if (string.Equals(_rijksTypeKeurnummer, value, StringComparison.Ordinal))
                return;

            _rijksTypeKeurnummer = value;
            RaisePropertyChanged(nameof(RijksTypeKeurnummer));
        }
    }

    public string GekeurdOpLokatie
    {
        get => _gekeurdOpLokatie;
        set
        {
            if (string.Equals(_gekeurdOpLokatie, value, StringComparison.Ordinal))
                return;

            _gekeurdOpLokatie = value;
            RaisePropertyChanged(nameof(GekeurdOpLokatie));
        }
    }

    public string MagazijnLokatie
    {
        get => _magazijnLokatie;
        set
        {
            if (string.Equals(_magazijnLokatie, value, StringComparison.Ordinal))
                return;

            _magazijnLokatie = value;
            RaisePropertyChanged(nameof(MagazijnLokatie));
        }
    }

    public Guid? HuurtariefArtikelNummer
    {
        get => _huurtariefArtikelNummer;
        set
        {
            if (_huurtariefArtikelNummer == value)
                return;

            _huurtariefArtikelNummer = value;
            RaisePropertyChanged(nameof(HuurtariefArtikelNummer));
        }
    }

    public Guid? LeverancierId
    {
        get => _leverancierId;
        set
        {
            if (_leverancierId == value)
                return;

            _leverancierId = value;
            RaisePropertyChanged(nameof(LeverancierId));
        }
    }

    public string Pictogram
    {
        get => _pictogram;
        set
        {
            if (string.Equals(_pictogram, value, StringComparison.Ordinal))
                return;

            _pictogram = value;
            RaisePropertyChanged(nameof(Pictogram));
        }
    }

    public string TypeAccu
    {
        get => _typeAccu;
        set
        {
            if (string.Equals(_typeAccu, value, StringComparison.Ordinal))
                return;

            _typeAccu = value;
            RaisePropertyChanged(nameof(TypeAccu));
        }
    }

    public string Cilindernummer
    {
        get => _cilindernummer;
        set
        {
            if (string.Equals(_cilindernummer, value, StringComparison.Ordinal))
                return;

            _cilindernummer = value;
            RaisePropertyChanged(nameof(Cilindernummer));
        }
    }

    public Guid? ReparatieServiceOrderId
    {
        get => _reparatieServiceOrderId;
        set
        {
            if (_reparatieServiceOrderId == value)
                return;

            _reparatieServiceOrderId = value;
            RaisePropertyChanged(nameof(ReparatieServiceOrderId));
        }
    }

    public int? RedenNietActief
    {
        get => _redenNietActief;
        set
        {
            if (_redenNietActief == value)
                return;

            _redenNietActief = value;
            RaisePropertyChanged(nameof(RedenNietActief));
        }
    }

    public int? AantalOpVoorraad
    {
        get => _aantalOpVoorraad;
        set
        {
            if (_aantalOpVoorraad == value)
                return;

            _aantalOpVoorraad = value;
            RaisePropertyChanged(nameof(AantalOpVoorraad));
        }
    }

    public System.DateTime? LastModifiedOn
    {
        get => _lastModifiedOn;
        set
        {
            // Same tick-only DateTime comparison as AankoopDatum. Nothing in this class stamps
            // this field or LastModifiedBy automatically; both change only when a caller assigns
            // them.
            if (_lastModifiedOn == value)
                return;

            _lastModifiedOn = value;
            RaisePropertyChanged(nameof(LastModifiedOn));
        }
    }

    public string LastModifiedBy
    {
        get => _lastModifiedBy;
        set
        {
            if (string.Equals(_lastModifiedBy, value, StringComparison.Ordinal))
                return;

            _lastModifiedBy = value;
            RaisePropertyChanged(nameof(LastModifiedBy));
        }
    }

    public short? PictogramId
    {
        get => _pictogramId;
        set
        {
            if (_pictogramId == value)
                return;

            _pictogramId = value;
            RaisePropertyChanged(nameof(PictogramId));
        }
    }

    public short? TypeAccuId
    {
        get => _typeAccuId;
        set
        {
            if (_typeAccuId == value)
                return;

            _typeAccuId = value;
            RaisePropertyChanged(nameof(TypeAccuId));
        }
    }

    public short? TypeLampId
    {
        get => _typeLampId;
        set
        {
            if (_typeLampId == value)
                return;

            _typeLampId = value;
            RaisePropertyChanged(nameof(TypeLampId));
        }
    }

    public short? KenmerkId01
    {
        get => _kenmerkId01;
        set
        {
            // KenmerkId01, KenmerkId02 and KenmerkId03 are short? values, a different type from
            // the Guid? KenmerkId. Each is compared and notified on its own.
            if (_kenmerkId01 == value)
                return;

            _kenmerkId01 = value;
            RaisePropertyChanged(nameof(KenmerkId01));
        }
    }

    public short? KenmerkId02
    {
        get => _kenmerkId02;
        set
        {
            if (_kenmerkId02 == value)
                return;

            _kenmerkId02 = value;
            RaisePropertyChanged(nameof(KenmerkId02));
        }
    }

    public short? KenmerkId03
    {
        get => _kenmerkId03;
        set
        {
            if (_kenmerkId03 == value)
                return;

            _kenmerkId03 = value;
            RaisePropertyChanged(nameof(KenmerkId03));
        }
    }

    public System.DateTime? VervalDatum
    {
        get => _vervalDatum;
        set
        {
            // Comparison is by ticks, so a new expiry value at the same instant with a different
            // Kind does not replace the stored one.
            if (_vervalDatum == value)
                return;

            _vervalDatum = value;
            RaisePropertyChanged(nameof(VervalDatum));
        }
    }

    public short? QualityCode
    {
        get => _qualityCode;
        set
        {
            if (_qualityCode == value)
                return;

            _qualityCode = value;
            RaisePropertyChanged(nameof(QualityCode));
        }
    }

    /// <summary>
    /// Newtonsoft.Json skips every property marked like this one. Serialized output holds only the
    /// scalar columns and ids, and deserializing leaves these related objects at whatever the
    /// constructor gave them.
    /// </summary>
    [JsonIgnore]
    public virtual ServiceOrderKeuringsObjectCategorie Categorie
    {
        get => _categorie;
        set
        {
            // The static object.Equals returns true when both are null or are the same reference,
            // and otherwise defers to the instance's own Equals. Whether two distinct category
            // objects count as equal therefore depends on that type's Equals override.
            if (Equals(_categorie, value))
                return;

            _categorie = value;
            RaisePropertyChanged(nameof(Categorie));
        }
    }

    [JsonIgnore]
    public virtual Relatie Relatie
    {
        get => _relatie;
        set
        {
            if (Equals(_relatie, value))
                return;

            _relatie = value;
            RaisePropertyChanged(nameof(Relatie));
        }
    }

    /// <summary>
    /// Null on a new instance until assigned. Adding or removing items in the assigned collection
    /// does not pass through this setter, so those changes raise no notification from this class.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<KeuringsResultaat> InspectionResults
    {
        get => _inspectionResults;
        set
        {
            if (Equals(_inspectionResults, value))
                return;

            _inspectionResults = value;
            RaisePropertyChanged(nameof(InspectionResults));
        }
    }

    [JsonIgnore]
    public virtual StamtabelKeuringsObjectKenmerk ObjectKind
    {
        get => _objectKind;
        set
        {
            // ObjectKind, ObjectType, ObjectCategory and ObjectBrand share one element type but
            // use separate fields. Assigning the same instance to two of them notifies for each
            // property that changes.
            if (Equals(_objectKind, value))
                return;

            _objectKind = value;
            RaisePropertyChanged(nameof(ObjectKind));
        }
    }

    [JsonIgnore]
    public virtual StamtabelKeuringsObjectKenmerk ObjectType
    {
        get => _objectType;
        set
        {
            if (Equals(_objectType, value))
                return;

            _objectType = value;
            RaisePropertyChanged(nameof(ObjectType));
        }
    }

    [JsonIgnore]
    public virtual StamtabelKeuringsObjectKenmerk ObjectCategory
    {
        get => _objectCategory;
        set
        {
            if (Equals(_objectCategory, value))
                return;

            _objectCategory = value;
            RaisePropertyChanged(nameof(ObjectCategory));
        }
    }

    [JsonIgnore]
    public virtual StamtabelKeuringsObjectKenmerk ObjectBrand
    {
        get => _objectBrand;
        set
        {
            if (Equals(_objectBrand, value))
                return;

            _objectBrand = value;
            RaisePropertyChanged(nameof(ObjectBrand));
        }
    }

    [JsonIgnore]
    public virtual ICollection<KeuringsCheckListExtraHandelingenPerSoortCategorie> CheckListAdditionalActions
    {
        get => _checkListAdditionalActions;
        set
        {
            // For collection types that do not override Equals, this is a reference check.
            // Assigning a new collection with the same items still counts as a change and
            // notifies.
            if (Equals(_checkListAdditionalActions, value))
                return;

            _checkListAdditionalActions = value;
            RaisePropertyChanged(nameof(CheckListAdditionalActions));
        }
    }

    [JsonIgnore]
    public virtual KeuringsObject Parent
    {
        get => _parent;
        set
        {
            // An object may point at another instance of this class as its parent. The setter does
            // not stop an object from being assigned as its own parent, and it does not add this
            // object to the parent's Children.
            if (Equals(_parent, value))
                return;

            _parent = value;
            RaisePropertyChanged(nameof(Parent));
        }
    }

    [JsonIgnore]
    public virtual ICollection<KeuringsObject> Children
    {
        get => _children;
        set
        {
            // Because Parent and Children are both excluded from serialization, the serializer
            // never follows the parent–child link in either direction, so the pair cannot send it
            // into a loop.
            if (Equals(_children, value))
                return;

            _children = value;
            RaisePropertyChanged(nameof(Children));
        }
    }

    [JsonIgnore]
    public virtual ReparatieStatus ReparatieStatus
    {
        get => _reparatieStatus;
        set
        {
            // The same object.Equals rule applies as for the other related objects. Reassigning
            // the instance that is already held is a no-op.
            if (Equals(_reparatieStatus, value))
                return;

            _reparatieStatus = value;
            RaisePropertyChanged(nameof(ReparatieStatus));
        }
    }

    [JsonIgnore]
    public virtual ICollection<Annotations> Annotations
    {
        get => _annotations;
        set
        {
            // The constructor sends a new HashSet through this setter, so the property is non-null
            // on a fresh instance unless a caller later assigns null. A HashSet uses reference
            // equality, so replacing it with another set that has the same items still notifies,
            // while changing the set's contents never reaches this setter.
            if (Equals(_annotations, value))
                return;

            _annotations = value;
            RaisePropertyChanged(nameof(Annotations));
        }
    }
}
