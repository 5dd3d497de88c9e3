/*
 * Stores one inspection result as an object that reports its own changes. Each value lives in a
 * private field behind a property. The property's setter writes the field and calls the inherited
 * NotifyPropertyChanged with the property's own name, but only when the new value differs from the
 * stored one. Flat values such as the ids, dates, names and status codes sit beside four
 * related-object properties. The shown code never copies an id into its matching object or the
 * other way round. The related-object properties carry JsonIgnore, so Json.NET reads and writes
 * only the flat values.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// The SyncRestriction attribute attaches SyncType.ClientPriority to the class as metadata, and
    /// no member of the class reads it.
    /// </summary>
    [SyncRestriction(SyncType.ClientPriority)]
    public class KeuringsResultaat : PdaEntity
    {
        //Backing field
        private Guid keuringsResultaatId;
        /// <summary>
        /// This Guid cannot be null, so a new instance reads Guid.Empty here until it is set, while
        /// serviceOrderId and the other Guid? fields start as null.
        /// </summary>
        private Guid keuringsObjectId;
        private Guid? serviceOrderId;
        private Guid? factuurId;
        /// <summary>
        /// An int, so an unset result reads 0 rather than null.
        /// </summary>
        private int nummer;
        /// <summary>
        /// Both date fields are nullable and start as null, so "no date" is stored as null and not
        /// as DateTime.MinValue.
        /// </summary>
        private DateTime? keuringsdatum;
        private DateTime? volgendekeuringsdatum;
        private string status;
        private string keurmeester;
        private string apparatentester;
        private string opmerkingen;
        private string kiNaam;
        private string kiAdres;
        private string kiPostcode;
        private string kiPlaats;
        private string keuringsgroep;
        /// <summary>
        /// Nullable bool with three states: null, false and true, with null as the starting value.
        /// </summary>
        private bool? meegenomenNaarWerkplaats;
        private string vervolgaktie;
        private Guid? vervolgAktieId;
        private bool? tijdelijkeVervanging;
        private short? keuringsTypeId;
        private string statusCode;
        private string adviesArtikelen;
        private Guid? keurmeesterId;
        private Guid? keuringsGroepId;
        private short? statusId;
        private string changeHash;
        /// <summary>
        /// No initializer, so KeuringsResultaatVervangenOnderdelen returns null until a collection
        /// is assigned, and callers must check for null before adding items.
        /// </summary>
        private ICollection<KeuringsResultaatVervangenOnderdeel> keuringsResultaatVervangenOnderdelen;
        /// <summary>
        /// The three related-object fields also start as null and are filled only through their
        /// setters.
        /// </summary>
        private KeuringsObject inspectionObject;
        private KeuringsResultaatCheckList inspectionResultCheckList;
        private StamtabelKeuringsResultaatVervolgAktie followupAction;

        // Enitity properties
        public Guid KeuringsResultaatId
        {
            get { return keuringsResultaatId; }
            // Every property in the class uses this setter shape. The guard skips both the write
            // and the notification when the value equals the stored one, so assigning a Guid equal
            // to the current id raises nothing. The field is written before NotifyPropertyChanged
            // runs, so a listener that reads the property inside the notification sees the new
            // value.
            set
            {
                if (keuringsResultaatId != value)
                {
                    keuringsResultaatId = value;
                    // nameof keeps the reported name equal to the property name if the property is
                    // renamed.
                    NotifyPropertyChanged(nameof(KeuringsResultaatId));
                }
            }
        }
        public Guid KeuringsObjectId
        {
            get { return keuringsObjectId; }
            set
            {
                if (keuringsObjectId != value)
                {
                    keuringsObjectId = value;
                    NotifyPropertyChanged(nameof(KeuringsObjectId));
                }
            }
        }
        public Guid? ServiceOrderId
        {
            get { return serviceOrderId; }
            set
            {
                // The lifted != on Guid? treats null and a value as different and null and null as
                // equal. Setting null twice therefore notifies only the first time.
                if (serviceOrderId != value)
                {
                    serviceOrderId = value;
                    NotifyPropertyChanged(nameof(ServiceOrderId));
                }
            }
        }
        public Guid? FactuurId
        {
            get { return factuurId; }
            set
            {
                if (factuurId != value)
                {
                    factuurId = value;
                    NotifyPropertyChanged(nameof(FactuurId));
                }
            }
        }
        public int Nummer
        {
            get { return nummer; }
            set
            {
                // An int compare. Writing 0 to a new instance changes nothing and raises no
                // notification, because 0 is already the default.
                if (nummer != value)
                {
                    nummer = value;
                    NotifyPropertyChanged(nameof(Nummer));
                }
            }
        }
        public DateTime? Keuringsdatum
        {
            get { return keuringsdatum; }
            set
            {
                // DateTime equality compares Ticks only, not Kind. A Utc value with the same ticks
                // as a stored Local value counts as unchanged: the stored Local value stays and no
                // notification is raised.
                if (keuringsdatum != value)
                {
                    keuringsdatum = value;
                    NotifyPropertyChanged(nameof(Keuringsdatum));
                }
            }
        }
        public DateTime? Volgendekeuringsdatum
        {
            get { return volgendekeuringsdatum; }
            set
            {
                if (volgendekeuringsdatum != value)
                {
                    volgendekeuringsdatum = value;
                    NotifyPropertyChanged(nameof(Volgendekeuringsdatum));
                }
            }
        }
        public string Status
        {
            get { return status; }
            set
            {
                // String != compares contents ordinally. An equal string from another instance is
                // no change, but "ABC" over "abc", or "" over null, is a change and notifies.
                if (status != value)
                {
                    status = value;
                    NotifyPropertyChanged(nameof(Status));
                }
            }
        }
        public string Keurmeester
        {
            get { return keurmeester; }
            set
            {
                if (keurmeester != value)
                {
                    keurmeester = value;
                    NotifyPropertyChanged(nameof(Keurmeester));
                }
            }
        }
        public string Apparatentester
        {
            get { return apparatentester; }
            set
            {
                if (apparatentester != value)
                {
                    apparatentester = value;
                    NotifyPropertyChanged(nameof(Apparatentester));
                }
            }
        }
        public string Opmerkingen
        {
            get { return opmerkingen; }
            set
            {
                if (opmerkingen != value)
                {
                    opmerkingen = value;
                    NotifyPropertyChanged(nameof(Opmerkingen));
                }
            }
        }
        public string Ki_Naam
        {
            get { return kiNaam; }
            set
            {
                // Same comparison as the other strings: a value that differs only in trailing
                // spaces counts as a change and is stored as given.
                if (kiNaam != value)
                {
                    kiNaam = value;
                    NotifyPropertyChanged(nameof(Ki_Naam));
                }
            }
        }
        public string Ki_Adres
        {
            get { return kiAdres; }
            set
            {
                if (kiAdres != value)
                {
                    kiAdres = value;
                    NotifyPropertyChanged(nameof(Ki_Adres));
                }
            }
        }
        public string Ki_Postcode
        {
            get { return kiPostcode; }
            set
            {
                if (kiPostcode != value)
                {
                    kiPostcode = value;
                    NotifyPropertyChanged(nameof(Ki_Postcode));
                }
            }
        }
        public string Ki_Plaats
        {
            get { return kiPlaats; }
            set
            {
                if (kiPlaats != value)
                {
                    kiPlaats = value;
                    NotifyPropertyChanged(nameof(Ki_Plaats));
                }
            }
        }
        public string Keuringsgroep
        {
            get { return keuringsgroep; }
            set
            {
                if (keuringsgroep != value)
                {
                    keuringsgroep = value;
                    NotifyPropertyChanged(nameof(Keuringsgroep));
                }
            }
        }
        public bool? MeegenomenNaarWerkplaats
        {
            get { return meegenomenNaarWerkplaats; }
            set
            {
                // Moving from null to false counts as a change even though both can read as "not
                // taken", so listeners see it.
                if (meegenomenNaarWerkplaats != value)
                {
                    meegenomenNaarWerkplaats = value;
                    NotifyPropertyChanged(nameof(MeegenomenNaarWerkplaats));
                }
            }
        }
        public string Vervolgaktie
        {
            get { return vervolgaktie; }
            set
            {
                if (vervolgaktie != value)
                {
                    vervolgaktie = value;
                    NotifyPropertyChanged(nameof(Vervolgaktie));
                }
            }
        }
        public Guid? VervolgAktieId
        {
            get { return vervolgAktieId; }
            set
            {
                if (vervolgAktieId != value)
                {
                    vervolgAktieId = value;
                    NotifyPropertyChanged(nameof(VervolgAktieId));
                }
            }
        }
        public bool? TijdelijkeVervanging
        {
            get { return tijdelijkeVervanging; }
            set
            {
                if (tijdelijkeVervanging != value)
                {
                    tijdelijkeVervanging = value;
                    NotifyPropertyChanged(nameof(TijdelijkeVervanging));
                }
            }
        }
        public short? KeuringsTypeId
        {
            get { return keuringsTypeId; }
            set
            {
                // The lifted comparison on short? treats null and 0 as different, so clearing a
                // value of 0 to null notifies.
                if (keuringsTypeId != value)
                {
                    keuringsTypeId = value;
                    NotifyPropertyChanged(nameof(KeuringsTypeId));
                }
            }
        }
        public string StatusCode
        {
            get { return statusCode; }
            set
            {
                if (statusCode != value)
                {
                    statusCode = value;
                    NotifyPropertyChanged(nameof(StatusCode));
                }
            }
        }
        public string AdviesArtikelen
        {
            get { return adviesArtikelen; }
            set
            {
                if (adviesArtikelen != value)
                {
                    adviesArtikelen = value;
                    NotifyPropertyChanged(nameof(AdviesArtikelen));
                }
            }
        }
        public Guid? KeurmeesterId
        {
            get { return keurmeesterId; }
            set
            {
                if (keurmeesterId != value)
                {
                    keurmeesterId = value;
                    NotifyPropertyChanged(nameof(KeurmeesterId));
                }
            }
        }
        public Guid? KeuringsGroepId
        {
            get { return keuringsGroepId; }
            set
            {
                if (keuringsGroepId != value)
                {
                    keuringsGroepId = value;
                    NotifyPropertyChanged(nameof(KeuringsGroepId));
                }
            }
        }
        public short? StatusId
        {
            get { return statusId; }
            set
            {
                if (statusId != value)
                {
                    statusId = value;
                    NotifyPropertyChanged(nameof(StatusId));
                }
            }
        }
        public string ChangeHash
        {
            get { return changeHash; }
            set
            {
                // Stored and compared like every other string, and the class never computes or
                // checks it itself.
                if (changeHash != value)
                {
                    changeHash = value;
                    NotifyPropertyChanged(nameof(ChangeHash));
                }
            }
        }
        /// <summary>
        /// Json.NET skips properties marked JsonIgnore on both serialization and deserialization.
        /// This collection never appears in JSON output and is never filled from JSON input.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<KeuringsResultaatVervangenOnderdeel> KeuringsResultaatVervangenOnderdelen
        {
            get { return keuringsResultaatVervangenOnderdelen; }
            set
            {
                // For a collection this is a reference comparison. Assigning a different
                // collection that holds the same items still notifies. Adding to or removing from
                // the current collection goes through no setter and raises nothing here.
                if (keuringsResultaatVervangenOnderdelen != value)
                {
                    keuringsResultaatVervangenOnderdelen = value;
                    NotifyPropertyChanged(nameof(KeuringsResultaatVervangenOnderdelen));
                }
            }
        }
        [JsonIgnore]
        public virtual KeuringsObject InspectionObject
        {
            get { return inspectionObject; }
            set
            {
                // Uses the != operator of KeuringsObject, which means reference identity unless
                // that type overloads it. Two separate objects with equal contents therefore count
                // as a change.
                if (inspectionObject != value)
                {
                    inspectionObject = value;
                    NotifyPropertyChanged(nameof(InspectionObject));
                }
            }
        }
        [JsonIgnore]
        public virtual KeuringsResultaatCheckList InspectionResultCheckList
        {
            get { return inspectionResultCheckList; }
            set
            {
                // Same reference-based guard. Replacing the checklist with the instance already
                // held raises nothing, and changing fields inside it does not pass through this
                // setter.
                if (inspectionResultCheckList != value)
                {
                    inspectionResultCheckList = value;
                    NotifyPropertyChanged(nameof(InspectionResultCheckList));
                }
            }
        }
        [JsonIgnore]
        public virtual StamtabelKeuringsResultaatVervolgAktie FollowupAction
        {
            get { return followupAction; }
            set
            {
                // Assigning null clears the related object and notifies once; a second null
                // assignment is skipped.
                if (followupAction != value)
                {
                    followupAction = value;
                    NotifyPropertyChanged(nameof(FollowupAction));
                }
            }
        }
    }
}
