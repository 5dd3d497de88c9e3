/*
 * Holds one service order's data as a partial entity where each property wraps a private backing
 * field behind a guarded setter. Each setter compares the incoming value with the stored one using
 * a comparison that fits the field's type, and returns early when they match. Otherwise it stores
 * the value first and then passes the property's name to the private notifier at the bottom, which
 * forwards it to OnPropertyChanged. Reading a property has no side effect, and only a real change
 * of value produces a notification. Navigation and collection properties carry JsonIgnore, so
 * Json.NET leaves them out while it still handles the keys and scalar fields.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities;

public partial class ServiceOrder : PdaEntity
{
    /// <summary>
    /// Backing store for ServiceOrderId. Any code that writes this field directly, instead of going
    /// through the property, changes the value without raising a notification.
    /// </summary>
    private System.Guid serviceOrderId;

     /// <summary>
     /// The SyncRestriction attribute marks this property as ServerOnly. The setter below does not
     /// check this itself and behaves exactly like the unmarked properties.
     /// </summary>
     [SyncRestriction(SyncType.ServerOnly)]
    public System.Guid ServiceOrderId
    {
        get => this.serviceOrderId;
        set
        {
            // A Guid is compared by value. Assigning an identical Guid, even from a different
            // source, returns here and raises no notification.
            if (this.serviceOrderId == value)
                return;
            // The field is assigned before the notifier runs, so a handler that reads
            // ServiceOrderId during the notification already sees the new value. Swapping these
            // two lines would expose the old value to handlers.
            this.serviceOrderId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.ServiceOrderId);
        }
    }

    private string nummer;

    public string Nummer
    {
        get => this.nummer;
        set
        {
            // The comparison is ordinal, so it is case-sensitive and culture-independent. "A12"
            // against "a12" counts as a change. Null against null returns early, but null against
            // "" counts as a change and notifies.
            if (string.Equals(this.nummer, value, System.StringComparison.Ordinal))
                return;
            this.nummer = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Nummer);
        }
    }

    private System.Nullable<System.Guid> typeBon;

    public System.Nullable<System.Guid> TypeBon
    {
        get => this.typeBon;
        set
        {
            // Nullable.Equals treats two nulls as equal and a null against any value as different.
            // Clearing TypeBon from a value to null therefore notifies, and setting null again
            // does not.
            if (System.Nullable.Equals<System.Guid>(this.typeBon, value))
                return;
            this.typeBon = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.TypeBon);
        }
    }

    private System.Nullable<System.Guid> standaardMonteurId;

     /// <summary>
     /// Like ServiceOrderId, this property carries the ServerOnly restriction, yet its setter still
     /// stores and notifies on every real change.
     /// </summary>
     [SyncRestriction(SyncType.ServerOnly)]
    public System.Nullable<System.Guid> StandaardMonteurId
    {
        get => this.standaardMonteurId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.standaardMonteurId, value))
                return;
            this.standaardMonteurId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.StandaardMonteurId);
        }
    }

    private System.Nullable<System.Guid> relatieId;

    public System.Nullable<System.Guid> RelatieId
    {
        get => this.relatieId;
        set
        {
            // The guard keeps notifications tied to real changes. Reassigning the same RelatieId
            // during a bulk copy of fields produces no event.
            if (System.Nullable.Equals<System.Guid>(this.relatieId, value))
                return;
            this.relatieId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.RelatieId);
        }
    }

    private string opmerkingen;

    public string Opmerkingen
    {
        get => this.opmerkingen;
        set
        {
            if (string.Equals(this.opmerkingen, value, System.StringComparison.Ordinal))
                return;
            this.opmerkingen = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Opmerkingen);
        }
    }

    private string status;

    public string Status
    {
        get => this.status;
        set
        {
            // Status is free text compared ordinally. Changing "Open" to "open" stores the new
            // casing and raises a notification, even though the two may be meant as the same
            // state.
            if (string.Equals(this.status, value, System.StringComparison.Ordinal))
                return;
            this.status = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Status);
        }
    }

    private System.Nullable<bool> verwerkt;

     [SyncRestriction(SyncType.ServerOnly)]
    public System.Nullable<bool> Verwerkt
    {
        get => this.verwerkt;
        set
        {
            // A nullable bool has three states: null, false and true. Going from null to false is
            // a change and notifies, just as false to true does.
            if (System.Nullable.Equals<bool>(this.verwerkt, value))
                return;
            this.verwerkt = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Verwerkt);
        }
    }

    private string opdrachtnummer;

    public string Opdrachtnummer
    {
        get => this.opdrachtnummer;
        set
        {
            // Opdrachtnummer is compared with the same ordinal rule as Nummer, so leading or
            // trailing spaces make two numbers differ.
            if (string.Equals(this.opdrachtnummer, value, System.StringComparison.Ordinal))
                return;
            this.opdrachtnummer = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Opdrachtnummer);
        }
    }

    private System.Nullable<System.Guid> monteurUitgevoerdId;

    public System.Nullable<System.Guid> MonteurUitgevoerdId
    {
        get => this.monteurUitgevoerdId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.monteurUitgevoerdId, value))
                return;
            this.monteurUitgevoerdId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.MonteurUitgevoerdId);
        }
    }

    private System.Nullable<System.DateTime> aanmaakDatum;

    public System.Nullable<System.DateTime> AanmaakDatum
    {
        get => this.aanmaakDatum;
        set
        {
            // DateTime equality compares ticks only and ignores DateTimeKind. Assigning a Utc
            // value with the same ticks as a stored Local value returns here, so the stored Kind
            // stays as it was.
            if (System.Nullable.Equals<System.DateTime>(this.aanmaakDatum, value))
                return;
            this.aanmaakDatum = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.AanmaakDatum);
        }
    }

    private System.Nullable<System.DateTime> planmaand;

    public System.Nullable<System.DateTime> Planmaand
    {
        get => this.planmaand;
        set
        {
            // The whole DateTime is compared, not only its month. Going from the 1st to the 15th
            // of the same month counts as a change and notifies.
            if (System.Nullable.Equals<System.DateTime>(this.planmaand, value))
                return;
            this.planmaand = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Planmaand);
        }
    }

    private System.Nullable<System.Guid> statusId;

    public System.Nullable<System.Guid> StatusId
    {
        get => this.statusId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.statusId, value))
                return;
            this.statusId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.StatusId);
        }
    }

    private string handtekeningKlant;

    public string HandtekeningKlant
    {
        get => this.handtekeningKlant;
        set
        {
            // The whole string is compared ordinally, so any single differing character in a long
            // value counts as a change.
            if (string.Equals(this.handtekeningKlant, value, System.StringComparison.Ordinal))
                return;
            this.handtekeningKlant = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.HandtekeningKlant);
        }
    }

    private string naamVanHandtekening;

    public string NaamVanHandtekening
    {
        get => this.naamVanHandtekening;
        set
        {
            if (string.Equals(this.naamVanHandtekening, value, System.StringComparison.Ordinal))
                return;
            this.naamVanHandtekening = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.NaamVanHandtekening);
        }
    }

    private System.Nullable<bool> controleVoltooid;

    public System.Nullable<bool> ControleVoltooid
    {
        get => this.controleVoltooid;
        set
        {
            // ControleVoltooid and DatumControleVoltooid are separate properties with separate
            // guards. Setting one does not update the other.
            if (System.Nullable.Equals<bool>(this.controleVoltooid, value))
                return;
            this.controleVoltooid = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.ControleVoltooid);
        }
    }

    private string opmerkingenMonteur;

     /// <summary>
     /// This property is also marked ServerOnly. The marking does not alter the setter's compare,
     /// store and notify sequence.
     /// </summary>
     [SyncRestriction(SyncType.ServerOnly)]
    public string OpmerkingenMonteur
    {
        get => this.opmerkingenMonteur;
        set
        {
            if (string.Equals(this.opmerkingenMonteur, value, System.StringComparison.Ordinal))
                return;
            this.opmerkingenMonteur = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.OpmerkingenMonteur);
        }
    }

    private System.Nullable<System.DateTime> datumControleVoltooid;

    public System.Nullable<System.DateTime> DatumControleVoltooid
    {
        get => this.datumControleVoltooid;
        set
        {
            if (System.Nullable.Equals<System.DateTime>(this.datumControleVoltooid, value))
                return;
            this.datumControleVoltooid = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.DatumControleVoltooid);
        }
    }

    private System.Nullable<System.DateTime> datumVerwerkt;

    public System.Nullable<System.DateTime> DatumVerwerkt
    {
        get => this.datumVerwerkt;
        set
        {
            // A null DatumVerwerkt and a set Verwerkt flag can coexist, because the two setters do
            // not coordinate.
            if (System.Nullable.Equals<System.DateTime>(this.datumVerwerkt, value))
                return;
            this.datumVerwerkt = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.DatumVerwerkt);
        }
    }

    private System.Nullable<bool> geenPlanmaandWeergevenOpRapport;

    public System.Nullable<bool> GeenPlanmaandWeergevenOpRapport
    {
        get => this.geenPlanmaandWeergevenOpRapport;
        set
        {
            if (System.Nullable.Equals<bool>(this.geenPlanmaandWeergevenOpRapport, value))
                return;
            this.geenPlanmaandWeergevenOpRapport = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.GeenPlanmaandWeergevenOpRapport);
        }
    }

    private System.Nullable<System.Guid> factuurId;

    public System.Nullable<System.Guid> FactuurId
    {
        get => this.factuurId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.factuurId, value))
                return;
            this.factuurId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.FactuurId);
        }
    }

    private System.Nullable<int> vervolgActieId;

    public System.Nullable<int> VervolgActieId
    {
        get => this.vervolgActieId;
        set
        {
            // For a nullable int, 0 and null are different. Changing VervolgActieId from null to 0
            // notifies.
            if (System.Nullable.Equals<int>(this.vervolgActieId, value))
                return;
            this.vervolgActieId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.VervolgActieId);
        }
    }

    private System.Nullable<bool> gemailedServiceBon;

    public System.Nullable<bool> GemailedServiceBon
    {
        get => this.gemailedServiceBon;
        set
        {
            // Each Gemailed flag below has its own guard. Setting all four in sequence raises up
            // to four separate notifications, one per flag whose value actually changed.
            if (System.Nullable.Equals<bool>(this.gemailedServiceBon, value))
                return;
            this.gemailedServiceBon = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.GemailedServiceBon);
        }
    }

    private System.Nullable<bool> gemailedKeuringsLijst;

    public System.Nullable<bool> GemailedKeuringsLijst
    {
        get => this.gemailedKeuringsLijst;
        set
        {
            if (System.Nullable.Equals<bool>(this.gemailedKeuringsLijst, value))
                return;
            this.gemailedKeuringsLijst = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.GemailedKeuringsLijst);
        }
    }

    private System.Nullable<bool> gemailedKeuringsDetails;

    public System.Nullable<bool> GemailedKeuringsDetails
    {
        get => this.gemailedKeuringsDetails;
        set
        {
            if (System.Nullable.Equals<bool>(this.gemailedKeuringsDetails, value))
                return;
            this.gemailedKeuringsDetails = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.GemailedKeuringsDetails);
        }
    }

    private System.Nullable<bool> gemailedCertificaat;

    public System.Nullable<bool> GemailedCertificaat
    {
        get => this.gemailedCertificaat;
        set
        {
            if (System.Nullable.Equals<bool>(this.gemailedCertificaat, value))
                return;
            this.gemailedCertificaat = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.GemailedCertificaat);
        }
    }

    private System.Nullable<System.Guid> cursusId;

    public System.Nullable<System.Guid> CursusId
    {
        get => this.cursusId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.cursusId, value))
                return;
            this.cursusId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.CursusId);
        }
    }

    private System.Nullable<System.Guid> moederServiceOrderId;

    public System.Nullable<System.Guid> MoederServiceOrderId
    {
        get => this.moederServiceOrderId;
        set
        {
            // MoederServiceOrderId is stored as given. Nothing here stops it from equal to this
            // order's own ServiceOrderId.
            if (System.Nullable.Equals<System.Guid>(this.moederServiceOrderId, value))
                return;
            this.moederServiceOrderId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.MoederServiceOrderId);
        }
    }

    private System.Nullable<System.DateTime> datumUitnodigingCursus;

    public System.Nullable<System.DateTime> DatumUitnodigingCursus
    {
        get => this.datumUitnodigingCursus;
        set
        {
            if (System.Nullable.Equals<System.DateTime>(this.datumUitnodigingCursus, value))
                return;
            this.datumUitnodigingCursus = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.DatumUitnodigingCursus);
        }
    }

    private System.Nullable<System.DateTime> datumBevestigingCursus;

    public System.Nullable<System.DateTime> DatumBevestigingCursus
    {
        get => this.datumBevestigingCursus;
        set
        {
            if (System.Nullable.Equals<System.DateTime>(this.datumBevestigingCursus, value))
                return;
            this.datumBevestigingCursus = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.DatumBevestigingCursus);
        }
    }

    private string klachtOmschrijving;

    public string KlachtOmschrijving
    {
        get => this.klachtOmschrijving;
        set
        {
            if (string.Equals(this.klachtOmschrijving, value, System.StringComparison.Ordinal))
                return;
            this.klachtOmschrijving = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.KlachtOmschrijving);
        }
    }

    private System.Nullable<int> prioriteit;

    public System.Nullable<int> Prioriteit
    {
        get => this.prioriteit;
        set
        {
            // Prioriteit accepts any int or null. No range is enforced before it is stored.
            if (System.Nullable.Equals<int>(this.prioriteit, value))
                return;
            this.prioriteit = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Prioriteit);
        }
    }

    private System.Nullable<System.DateTime> lastModifiedOn;

    public System.Nullable<System.DateTime> LastModifiedOn
    {
        get => this.lastModifiedOn;
        set
        {
            // LastModifiedOn is set only by whoever assigns it. No setter in this class updates it
            // when another property changes.
            if (System.Nullable.Equals<System.DateTime>(this.lastModifiedOn, value))
                return;
            this.lastModifiedOn = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.LastModifiedOn);
        }
    }

    private string lastModifiedBy;

    public string LastModifiedBy
    {
        get => this.lastModifiedBy;
        set
        {
            if (string.Equals(this.lastModifiedBy, value, System.StringComparison.Ordinal))
                return;
            this.lastModifiedBy = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.LastModifiedBy);
        }
    }

    private string adviesArtikelen;

    public string AdviesArtikelen
    {
        get => this.adviesArtikelen;
        set
        {
            if (string.Equals(this.adviesArtikelen, value, System.StringComparison.Ordinal))
                return;
            this.adviesArtikelen = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.AdviesArtikelen);
        }
    }

    private string longitude;

    public string Longitude
    {
        get => this.longitude;
        set
        {
            // Coordinates are stored as text and compared ordinally, so "4.5" and "4.50" count as
            // different and notify, even though they represent the same number.
            if (string.Equals(this.longitude, value, System.StringComparison.Ordinal))
                return;
            this.longitude = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Longitude);
        }
    }

    private string latitude;

    public string Latitude
    {
        get => this.latitude;
        set
        {
            if (string.Equals(this.latitude, value, System.StringComparison.Ordinal))
                return;
            this.latitude = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Latitude);
        }
    }

    private string subnummer;

    public string Subnummer
    {
        get => this.subnummer;
        set
        {
            if (string.Equals(this.subnummer, value, System.StringComparison.Ordinal))
                return;
            this.subnummer = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Subnummer);
        }
    }

    private System.Nullable<short> redenNietAfgemeldId;

    public System.Nullable<short> RedenNietAfgemeldId
    {
        get => this.redenNietAfgemeldId;
        set
        {
            // A nullable short compares like the other nullable numbers: null against 0 is a
            // change.
            if (System.Nullable.Equals<short>(this.redenNietAfgemeldId, value))
                return;
            this.redenNietAfgemeldId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.RedenNietAfgemeldId);
        }
    }

    private System.Nullable<System.DateTime> datumHandtekening;

    public System.Nullable<System.DateTime> DatumHandtekening
    {
        get => this.datumHandtekening;
        set
        {
            if (System.Nullable.Equals<System.DateTime>(this.datumHandtekening, value))
                return;
            this.datumHandtekening = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.DatumHandtekening);
        }
    }

    private System.Nullable<decimal> totaalNormtijd;

    public System.Nullable<decimal> TotaalNormtijd
    {
        get => this.totaalNormtijd;
        set
        {
            // Decimal equality ignores scale. Assigning 1.50m when 1.5m is stored returns here, so
            // the stored value keeps its old scale.
            if (System.Nullable.Equals<decimal>(this.totaalNormtijd, value))
                return;
            this.totaalNormtijd = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.TotaalNormtijd);
        }
    }

    private System.Nullable<decimal> totaalVerwerkingstijd;

    public System.Nullable<decimal> TotaalVerwerkingstijd
    {
        get => this.totaalVerwerkingstijd;
        set
        {
            if (System.Nullable.Equals<decimal>(this.totaalVerwerkingstijd, value))
                return;
            this.totaalVerwerkingstijd = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.TotaalVerwerkingstijd);
        }
    }

    private System.Nullable<System.Guid> tweedeMonteurId;

    public System.Nullable<System.Guid> TweedeMonteurId
    {
        get => this.tweedeMonteurId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.tweedeMonteurId, value))
                return;
            this.tweedeMonteurId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.TweedeMonteurId);
        }
    }

    private System.Nullable<bool> voorraadBijgewerkt;

    public System.Nullable<bool> VoorraadBijgewerkt
    {
        get => this.voorraadBijgewerkt;
        set
        {
            if (System.Nullable.Equals<bool>(this.voorraadBijgewerkt, value))
                return;
            this.voorraadBijgewerkt = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.VoorraadBijgewerkt);
        }
    }

    private System.Nullable<System.Guid> enqueteChecklistId;

    public System.Nullable<System.Guid> EnqueteChecklistId
    {
        get => this.enqueteChecklistId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.enqueteChecklistId, value))
                return;
            this.enqueteChecklistId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.EnqueteChecklistId);
        }
    }

    private System.Nullable<System.Guid> monteurChecklistId;

    public System.Nullable<System.Guid> MonteurChecklistId
    {
        get => this.monteurChecklistId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.monteurChecklistId, value))
                return;
            this.monteurChecklistId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.MonteurChecklistId);
        }
    }

    private System.Nullable<short> statusFlowId;

    public System.Nullable<short> StatusFlowId
    {
        get => this.statusFlowId;
        set
        {
            if (System.Nullable.Equals<short>(this.statusFlowId, value))
                return;
            this.statusFlowId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.StatusFlowId);
        }
    }

    private System.Nullable<System.Guid> offerteId;

    public System.Nullable<System.Guid> OfferteId
    {
        get => this.offerteId;
        set
        {
            if (System.Nullable.Equals<System.Guid>(this.offerteId, value))
                return;
            this.offerteId = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.OfferteId);
        }
    }

    private System.Nullable<decimal> mandaatBedrag;

    public System.Nullable<decimal> MandaatBedrag
    {
        get => this.mandaatBedrag;
        set
        {
            if (System.Nullable.Equals<decimal>(this.mandaatBedrag, value))
                return;
            // The same scale rule applies to MandaatBedrag: 100m and 100.00m are equal, and the
            // second assignment is ignored.
            this.mandaatBedrag = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.MandaatBedrag);
        }
    }

    private bool rechtOpCertificaat;

    public bool RechtOpCertificaat
    {
        get => this.rechtOpCertificaat;
        set
        {
            // A plain bool has no null state. Its default is false until a setter stores true, and
            // setting false on a new instance raises nothing.
            if (this.rechtOpCertificaat == value)
                return;
            this.rechtOpCertificaat = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.RechtOpCertificaat);
        }
    }

    private byte provisionPercentage;

    public byte ProvisionPercentage
    {
        get => this.provisionPercentage;
        set
        {
            // The byte type allows 0 to 255, and the setter stores whatever it is given, so a
            // value such as 150 is kept as is.
            if (this.provisionPercentage == value)
                return;
            this.provisionPercentage = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.ProvisionPercentage);
        }
    }

    private byte compensationPercentage;

    public byte CompensationPercentage
    {
        get => this.compensationPercentage;
        set
        {
            if (this.compensationPercentage == value)
                return;
            this.compensationPercentage = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.CompensationPercentage);
        }
    }

    private Afspraak afspraak;

    [JsonIgnore]
    public virtual Afspraak Afspraak
    {
        get => this.afspraak;
        set
        {
            // object.Equals returns early when both references are the same instance or both are
            // null. Otherwise the result depends on the Equals of the referenced entity type.
            if (object.Equals((object) this.afspraak, (object) value))
                return;
            this.afspraak = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Afspraak);
        }
    }

    private Relatie relatie;

    [JsonIgnore]
    public virtual Relatie Relatie
    {
        get => this.relatie;
        set
        {
            // Replacing Relatie does not touch RelatieId. The key and the navigation property each
            // have their own field and notification.
            if (object.Equals((object) this.relatie, (object) value))
                return;
            this.relatie = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.Relatie);
        }
    }

    private StamtabelKeuringsObjectKenmerk ticketType;

    [JsonIgnore]
    [ForeignKey("TypeBon")]
    public virtual StamtabelKeuringsObjectKenmerk TicketType
    {
        get => this.ticketType;
        set
        {
            if (object.Equals((object) this.ticketType, (object) value))
                return;
            this.ticketType = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.TicketType);
        }
    }

    private ICollection<ServiceOrderKeuringsObjectCategorie> inspectionObjectCategories;

    [JsonIgnore]
    public virtual ICollection<ServiceOrderKeuringsObjectCategorie> InspectionObjectCategories
    {
        get => this.inspectionObjectCategories;
        set
        {
            // Only assigning a different collection instance passes this guard. Adding or removing
            // items on the existing collection never goes through the setter, so it raises no
            // notification here.
            if (object.Equals((object) this.inspectionObjectCategories, (object) value))
                return;
            this.inspectionObjectCategories = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.InspectionObjectCategories);
        }
    }

    private ICollection<PartsRequest> partsRequests;

    [JsonIgnore]
    public virtual ICollection<PartsRequest> PartsRequests
    {
        get => this.partsRequests;
        set
        {
            // The same rule applies to PartsRequests: a notification follows only when the
            // collection reference itself is replaced.
            if (object.Equals((object) this.partsRequests, (object) value))
                return;
            this.partsRequests = value;
            this.__n07f2e0d28ba9804aacadc75f(ServiceOrder.b.PartsRequests);
        }
    }

    /// <summary>
    /// Every setter in the class calls this single forwarder with its own property name, so all
    /// change notifications pass through one place before reaching OnPropertyChanged.
    /// </summary>
    private void __n07f2e0d28ba9804aacadc75f(string propertyName) => OnPropertyChanged(propertyName);
}
