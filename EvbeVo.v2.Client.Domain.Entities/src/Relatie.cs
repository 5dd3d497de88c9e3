/*
 * Holds one Relatie record as a flat set of properties, each of which raises change notification
 * through the OnPropertyChanged method inherited from PdaEntity. Every setter follows the same
 * three steps: compare the incoming value with the backing field, return at once when they are
 * equal, otherwise store the value and pass the matching PropertyChangedArgs member to
 * OnPropertyChanged. Listeners therefore hear only real changes, and they hear them after the
 * field already holds the new value. Scalar properties compare with the == operator of their own
 * type, while collections and object references compare with object.Equals. Navigation members
 * carry JsonIgnore so Json.NET skips them, and two of them also carry NotMapped to keep them out
 * of the data mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities {
    public partial class Relatie : PdaEntity {
        /// <summary>
        /// Guid is a value type, so a new instance starts with Guid.Empty in this field, and
        /// assigning Guid.Empty to it returns early without any notification.
        /// </summary>
        public Guid RelatieId {
            get { return relatieId; }
            set {
                if (relatieId == value) return;
                relatieId = value;
                // The notification is raised only after the field is stored, so a handler that
                // reads RelatieId back inside the event already sees the new value.
                OnPropertyChanged(PropertyChangedArgs.RelatieId);
            }
        } private Guid relatieId;

        /// <summary>
        /// Lifted == on Guid? treats two nulls as equal and treats null against any Guid as
        /// different. Clearing an id that is set therefore notifies, while clearing an id that is
        /// already null does nothing.
        /// </summary>
        public Guid? HoofdRelatieId {
            get { return hoofdRelatieId; }
            set {
                if (hoofdRelatieId == value) return;
                hoofdRelatieId = value;
                // Only the id changes here; the HoofdRelatie object further down has its own
                // field, and this setter neither updates it nor clears it.
                OnPropertyChanged(PropertyChangedArgs.HoofdRelatieId);
            }
        } private Guid? hoofdRelatieId;

        /// <summary>
        /// Null and 0 are distinct values for a long?, so going from null to 0 counts as a change
        /// and raises a notification.
        /// </summary>
        public long? BtwId {
            get { return btwId; }
            set {
                if (btwId == value) return;
                btwId = value;
                OnPropertyChanged(PropertyChangedArgs.BtwId);
            }
        } private long? btwId;

        public Guid? RayoncodeId {
            get { return rayoncodeId; }
            set {
                if (rayoncodeId == value) return;
                rayoncodeId = value;
                OnPropertyChanged(PropertyChangedArgs.RayoncodeId);
            }
        } private Guid? rayoncodeId;

        /// <summary>
        /// String == compares the characters ordinally and is case-sensitive. A different string
        /// instance with the same text returns early, "abc" to "ABC" notifies, and null and an
        /// empty string count as different values.
        /// </summary>
        public string Naam {
            get { return naam; }
            set {
                if (naam == value) return;
                // No trimming, length check or validation happens before the store; whatever
                // arrives, including null, is kept exactly as given.
                naam = value;
                OnPropertyChanged(PropertyChangedArgs.Naam);
            }
        } private string naam;

        /// <summary>
        /// Visit address parts are four separate strings, each notifying on its own. Filling in a
        /// full address raises up to four notifications, and a listener that runs between them sees
        /// a mix of old and new parts.
        /// </summary>
        public string Bezoekadres {
            get { return bezoekadres; }
            set {
                if (bezoekadres == value) return;
                bezoekadres = value;
                OnPropertyChanged(PropertyChangedArgs.Bezoekadres);
            }
        } private string bezoekadres;

        public string Bezoekpostcode {
            get { return bezoekpostcode; }
            set {
                if (bezoekpostcode == value) return;
                bezoekpostcode = value;
                OnPropertyChanged(PropertyChangedArgs.Bezoekpostcode);
            }
        } private string bezoekpostcode;

        public string Bezoekplaats {
            get { return bezoekplaats; }
            set {
                if (bezoekplaats == value) return;
                bezoekplaats = value;
                OnPropertyChanged(PropertyChangedArgs.Bezoekplaats);
            }
        } private string bezoekplaats;

        public string BezoekLand {
            get { return bezoekLand; }
            set {
                if (bezoekLand == value) return;
                bezoekLand = value;
                OnPropertyChanged(PropertyChangedArgs.BezoekLand);
            }
        } private string bezoekLand;

        /// <summary>
        /// The invoice address fields are independent of the visit address fields above; no setter
        /// copies one set into the other when one of them is empty.
        /// </summary>
        public string Factuuradres {
            get { return factuuradres; }
            set {
                if (factuuradres == value) return;
                factuuradres = value;
                OnPropertyChanged(PropertyChangedArgs.Factuuradres);
            }
        } private string factuuradres;

        public string Factuurpostcode {
            get { return factuurpostcode; }
            set {
                if (factuurpostcode == value) return;
                factuurpostcode = value;
                OnPropertyChanged(PropertyChangedArgs.Factuurpostcode);
            }
        } private string factuurpostcode;

        public string Factuurplaats {
            get { return factuurplaats; }
            set {
                if (factuurplaats == value) return;
                factuurplaats = value;
                OnPropertyChanged(PropertyChangedArgs.Factuurplaats);
            }
        } private string factuurplaats;

        public string FactuurLand {
            get { return factuurLand; }
            set {
                if (factuurLand == value) return;
                factuurLand = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurLand);
            }
        } private string factuurLand;

        /// <summary>
        /// This and the contact strings that follow are stored as free text, with no format check
        /// on phone, fax or mail values.
        /// </summary>
        public string Telefoon {
            get { return telefoon; }
            set {
                if (telefoon == value) return;
                telefoon = value;
                OnPropertyChanged(PropertyChangedArgs.Telefoon);
            }
        } private string telefoon;

        public string Fax {
            get { return fax; }
            set {
                if (fax == value) return;
                fax = value;
                OnPropertyChanged(PropertyChangedArgs.Fax);
            }
        } private string fax;

        public string Mobiel {
            get { return mobiel; }
            set {
                if (mobiel == value) return;
                mobiel = value;
                OnPropertyChanged(PropertyChangedArgs.Mobiel);
            }
        } private string mobiel;

        public string Email {
            get { return email; }
            set {
                if (email == value) return;
                email = value;
                OnPropertyChanged(PropertyChangedArgs.Email);
            }
        } private string email;

        public string Webadres {
            get { return webadres; }
            set {
                if (webadres == value) return;
                webadres = value;
                OnPropertyChanged(PropertyChangedArgs.Webadres);
            }
        } private string webadres;

        /// <summary>
        /// Stored as a plain string, so leading zeros and spaces are kept exactly as assigned.
        /// </summary>
        public string Rekeningnummer {
            get { return rekeningnummer; }
            set {
                if (rekeningnummer == value) return;
                rekeningnummer = value;
                OnPropertyChanged(PropertyChangedArgs.Rekeningnummer);
            }
        } private string rekeningnummer;

        public string KvK {
            get { return kvk; }
            set {
                if (kvk == value) return;
                kvk = value;
                OnPropertyChanged(PropertyChangedArgs.KvK);
            }
        } private string kvk;

        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind. Assigning the same moment tagged
        /// Utc over one tagged Local returns early, and the stored Kind stays as it was.
        /// </summary>
        public DateTime? KvKDatum {
            get { return kvkDatum; }
            set {
                if (kvkDatum == value) return;
                kvkDatum = value;
                OnPropertyChanged(PropertyChangedArgs.KvKDatum);
            }
        } private DateTime? kvkDatum;

        public string Opmerking {
            get { return opmerking; }
            set {
                if (opmerking == value) return;
                opmerking = value;
                OnPropertyChanged(PropertyChangedArgs.Opmerking);
            }
        } private string opmerking;

        /// <summary>
        /// A plain bool, so a new instance starts at false and cannot hold an unknown state, unlike
        /// the bool? flags further down.
        /// </summary>
        public bool AfspraakMaken {
            get { return afspraakMaken; }
            set {
                if (afspraakMaken == value) return;
                afspraakMaken = value;
                OnPropertyChanged(PropertyChangedArgs.AfspraakMaken);
            }
        } private bool afspraakMaken;

        /// <summary>
        /// A new instance starts with Actief false; assigning false to it returns early and raises
        /// nothing.
        /// </summary>
        public bool Actief {
            get { return actief; }
            set {
                if (actief == value) return;
                actief = value;
                OnPropertyChanged(PropertyChangedArgs.Actief);
            }
        } private bool actief;

        /// <summary>
        /// A bool? has three states: null, false and true. Any move between two of them notifies,
        /// including true to null, so listeners must handle null as a separate case.
        /// </summary>
        public bool? OpenstaandeFactuur {
            get { return openstaandeFactuur; }
            set {
                if (openstaandeFactuur == value) return;
                openstaandeFactuur = value;
                OnPropertyChanged(PropertyChangedArgs.OpenstaandeFactuur);
            }
        } private bool? openstaandeFactuur;

        /// <summary>
        /// When set, the value must fit a short (-32768 to 32767). The setter adds no range check
        /// of its own, so negative values are stored as given.
        /// </summary>
        public short? PlanningExtraTijd {
            get { return planningExtraTijd; }
            set {
                if (planningExtraTijd == value) return;
                planningExtraTijd = value;
                OnPropertyChanged(PropertyChangedArgs.PlanningExtraTijd);
            }
        } private short? planningExtraTijd;

        /// <summary>
        /// Independent of VoorafBetalen further down; the class does not stop both flags from being
        /// true at once.
        /// </summary>
        public bool? Kontantbetalen {
            get { return kontantbetalen; }
            set {
                if (kontantbetalen == value) return;
                kontantbetalen = value;
                OnPropertyChanged(PropertyChangedArgs.Kontantbetalen);
            }
        } private bool? kontantbetalen;

        /// <summary>
        /// The invoice phone and fax are separate from Telefoon and Fax above; an empty invoice
        /// value does not fall back to the general one here.
        /// </summary>
        public string FactuurTelefoon {
            get { return factuurTelefoon; }
            set {
                if (factuurTelefoon == value) return;
                factuurTelefoon = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurTelefoon);
            }
        } private string factuurTelefoon;

        public string FactuurFax {
            get { return factuurFax; }
            set {
                if (factuurFax == value) return;
                factuurFax = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurFax);
            }
        } private string factuurFax;

        /// <summary>
        /// Free text compared by ==, so a trailing space makes it a different value and raises a
        /// notification.
        /// </summary>
        public string Opdrachtnummer {
            get { return opdrachtnummer; }
            set {
                if (opdrachtnummer == value) return;
                opdrachtnummer = value;
                OnPropertyChanged(PropertyChangedArgs.Opdrachtnummer);
            }
        } private string opdrachtnummer;

        public string OpmerkingSoBon {
            get { return opmerkingSoBon; }
            set {
                if (opmerkingSoBon == value) return;
                opmerkingSoBon = value;
                OnPropertyChanged(PropertyChangedArgs.OpmerkingSoBon);
            }
        } private string opmerkingSoBon;

        public string KenmerkVanRelatie {
            get { return kenmerkVanRelatie; }
            set {
                if (kenmerkVanRelatie == value) return;
                kenmerkVanRelatie = value;
                OnPropertyChanged(PropertyChangedArgs.KenmerkVanRelatie);
            }
        } private string kenmerkVanRelatie;

        /// <summary>
        /// Nothing in this class checks Opdrachtnummer when this flag becomes true. The flag is
        /// stored and reported like any other property, and enforcing it is left to callers.
        /// </summary>
        public bool OpdrachtnummerVerplicht {
            get { return opdrachtnummerVerplicht; }
            set {
                if (opdrachtnummerVerplicht == value) return;
                opdrachtnummerVerplicht = value;
                OnPropertyChanged(PropertyChangedArgs.OpdrachtnummerVerplicht);
            }
        } private bool opdrachtnummerVerplicht;

        /// <summary>
        /// The null state is kept apart from false, so code that reads this should not treat a
        /// missing value as no.
        /// </summary>
        public bool? IsLicentieHouder {
            get { return isLicentieHouder; }
            set {
                if (isLicentieHouder == value) return;
                isLicentieHouder = value;
                OnPropertyChanged(PropertyChangedArgs.IsLicentieHouder);
            }
        } private bool? isLicentieHouder;

        /// <summary>
        /// A Guid? held apart from HoofdRelatieId; the two are never compared or kept in step
        /// inside this class.
        /// </summary>
        public Guid? MoederRelatie {
            get { return moederRelatie; }
            set {
                if (moederRelatie == value) return;
                moederRelatie = value;
                OnPropertyChanged(PropertyChangedArgs.MoederRelatie);
            }
        } private Guid? moederRelatie;

        /// <summary>
        /// Decimal == ignores scale. Replacing 5.0m with 5.00m returns early and the field keeps
        /// 5.0m, which can show in how the amount is later formatted.
        /// </summary>
        public decimal? Bestelkosten {
            get { return bestelkosten; }
            set {
                if (bestelkosten == value) return;
                bestelkosten = value;
                OnPropertyChanged(PropertyChangedArgs.Bestelkosten);
            }
        } private decimal? bestelkosten;

        /// <summary>
        /// These order amounts are stored separately. No setter compares MinimumOrderBedrag with
        /// Bestelkosten or OrderBedragZonderBestelkosten, and none of them recomputes the others.
        /// </summary>
        public decimal? MinimumOrderBedrag {
            get { return minimumOrderBedrag; }
            set {
                if (minimumOrderBedrag == value) return;
                minimumOrderBedrag = value;
                OnPropertyChanged(PropertyChangedArgs.MinimumOrderBedrag);
            }
        } private decimal? minimumOrderBedrag;

        /// <summary>
        /// Null and 0m differ under lifted ==, so setting 0 on an unset amount notifies even though
        /// both might print as nothing.
        /// </summary>
        public decimal? OrderBedragZonderBestelkosten {
            get { return orderBedragZonderBestelkosten; }
            set {
                if (orderBedragZonderBestelkosten == value) return;
                orderBedragZonderBestelkosten = value;
                OnPropertyChanged(PropertyChangedArgs.OrderBedragZonderBestelkosten);
            }
        } private decimal? orderBedragZonderBestelkosten;

        public bool? IsSchip {
            get { return isSchip; }
            set {
                if (isSchip == value) return;
                isSchip = value;
                OnPropertyChanged(PropertyChangedArgs.IsSchip);
            }
        } private bool? isSchip;

        /// <summary>
        /// Naam1 and Naam2 are stored beside Naam, not derived from it; setting one of them leaves
        /// Naam unchanged, and the reverse also holds.
        /// </summary>
        public string Naam1 {
            get { return naam1; }
            set {
                if (naam1 == value) return;
                naam1 = value;
                OnPropertyChanged(PropertyChangedArgs.Naam1);
            }
        } private string naam1;

        public string Naam2 {
            get { return naam2; }
            set {
                if (naam2 == value) return;
                naam2 = value;
                OnPropertyChanged(PropertyChangedArgs.Naam2);
            }
        } private string naam2;

        /// <summary>
        /// Kept independent of Bezoekadres and Bezoekadres2; no setter in this class splits, joins
        /// or copies these address lines.
        /// </summary>
        public string Bezoekadres1 {
            get { return bezoekadres1; }
            set {
                if (bezoekadres1 == value) return;
                bezoekadres1 = value;
                OnPropertyChanged(PropertyChangedArgs.Bezoekadres1);
            }
        } private string bezoekadres1;

        public string Bezoekadres2 {
            get { return bezoekadres2; }
            set {
                if (bezoekadres2 == value) return;
                bezoekadres2 = value;
                OnPropertyChanged(PropertyChangedArgs.Bezoekadres2);
            }
        } private string bezoekadres2;

        /// <summary>
        /// Note the capital A here against Factuuradres above; the two are different properties
        /// with different backing fields and different notifications.
        /// </summary>
        public string FactuurAdres1 {
            get { return factuurAdres1; }
            set {
                if (factuurAdres1 == value) return;
                factuurAdres1 = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurAdres1);
            }
        } private string factuurAdres1;

        public string FactuurAdres2 {
            get { return factuurAdres2; }
            set {
                if (factuurAdres2 == value) return;
                factuurAdres2 = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurAdres2);
            }
        } private string factuurAdres2;

        /// <summary>
        /// DocumentatiePerMail and DocumentatieOpPapier can both be true, false or null together;
        /// the class does not make them exclusive.
        /// </summary>
        public bool? DocumentatiePerMail {
            get { return documentatiePerMail; }
            set {
                if (documentatiePerMail == value) return;
                documentatiePerMail = value;
                OnPropertyChanged(PropertyChangedArgs.DocumentatiePerMail);
            }
        } private bool? documentatiePerMail;

        public bool? DocumentatieOpPapier {
            get { return documentatieOpPapier; }
            set {
                if (documentatieOpPapier == value) return;
                documentatieOpPapier = value;
                OnPropertyChanged(PropertyChangedArgs.DocumentatieOpPapier);
            }
        } private bool? documentatieOpPapier;

        /// <summary>
        /// Stored as free text only; no lookup of a matching location record happens in this
        /// setter.
        /// </summary>
        public string OmschrijvingStandaardMagazijnLokatie {
            get { return omschrijvingStandaardMagazijnLokatie; }
            set {
                if (omschrijvingStandaardMagazijnLokatie == value) return;
                omschrijvingStandaardMagazijnLokatie = value;
                OnPropertyChanged(PropertyChangedArgs.OmschrijvingStandaardMagazijnLokatie);
            }
        } private string omschrijvingStandaardMagazijnLokatie;

        public string Kostenplaats {
            get { return kostenplaats; }
            set {
                if (kostenplaats == value) return;
                kostenplaats = value;
                OnPropertyChanged(PropertyChangedArgs.Kostenplaats);
            }
        } private string kostenplaats;

        /// <summary>
        /// As a bool?, null here means not set, which callers must map to a default themselves
        /// because the class supplies none.
        /// </summary>
        public bool? GeenStandaardArtikelenToevoegen {
            get { return geenStandaardArtikelenToevoegen; }
            set {
                if (geenStandaardArtikelenToevoegen == value) return;
                geenStandaardArtikelenToevoegen = value;
                OnPropertyChanged(PropertyChangedArgs.GeenStandaardArtikelenToevoegen);
            }
        } private bool? geenStandaardArtikelenToevoegen;

        /// <summary>
        /// Assigning the same nullable value again, including null over null, returns early without
        /// a notification.
        /// </summary>
        public bool? RelatiePlanningNietVerplicht {
            get { return relatiePlanningNietVerplicht; }
            set {
                if (relatiePlanningNietVerplicht == value) return;
                relatiePlanningNietVerplicht = value;
                OnPropertyChanged(PropertyChangedArgs.RelatiePlanningNietVerplicht);
            }
        } private bool? relatiePlanningNietVerplicht;

        /// <summary>
        /// The Cursist strings below are stored as free text; none of them is checked, formatted or
        /// combined into a full name here.
        /// </summary>
        public string CursistAanroep {
            get { return cursistAanroep; }
            set {
                if (cursistAanroep == value) return;
                cursistAanroep = value;
                OnPropertyChanged(PropertyChangedArgs.CursistAanroep);
            }
        } private string cursistAanroep;

        public string CursistVoorletters {
            get { return cursistVoorletters; }
            set {
                if (cursistVoorletters == value) return;
                cursistVoorletters = value;
                OnPropertyChanged(PropertyChangedArgs.CursistVoorletters);
            }
        } private string cursistVoorletters;

        public string CursistTussenvoegsel {
            get { return cursistTussenvoegsel; }
            set {
                if (cursistTussenvoegsel == value) return;
                cursistTussenvoegsel = value;
                OnPropertyChanged(PropertyChangedArgs.CursistTussenvoegsel);
            }
        } private string cursistTussenvoegsel;

        public string CursistAchternaam {
            get { return cursistAchternaam; }
            set {
                if (cursistAchternaam == value) return;
                cursistAchternaam = value;
                OnPropertyChanged(PropertyChangedArgs.CursistAchternaam);
            }
        } private string cursistAchternaam;

        /// <summary>
        /// The whole DateTime is kept, time of day included; the setter does not cut it down to a
        /// date, so two values on the same day but at different times compare as different.
        /// </summary>
        public DateTime? CursistGeboortedatum {
            get { return cursistGeboortedatum; }
            set {
                if (cursistGeboortedatum == value) return;
                cursistGeboortedatum = value;
                OnPropertyChanged(PropertyChangedArgs.CursistGeboortedatum);
            }
        } private DateTime? cursistGeboortedatum;

        /// <summary>
        /// Stored exactly as given with no checksum or length check, so any string is accepted.
        /// </summary>
        public string CursistSofinummer {
            get { return cursistSofinummer; }
            set {
                if (cursistSofinummer == value) return;
                cursistSofinummer = value;
                OnPropertyChanged(PropertyChangedArgs.CursistSofinummer);
            }
        } private string cursistSofinummer;

        /// <summary>
        /// The backing field name differs in case from the property, but the notification passes
        /// PropertyChangedArgs.CursistNIBHVnr, matching the public property.
        /// </summary>
        public string CursistNIBHVnr {
            get { return cursistNibhvNr; }
            set {
                if (cursistNibhvNr == value) return;
                cursistNibhvNr = value;
                OnPropertyChanged(PropertyChangedArgs.CursistNIBHVnr);
            }
        } private string cursistNibhvNr;

        /// <summary>
        /// PortalActief is not tied to PortalEindDatum; an end date in the past does not clear the
        /// flag, and clearing the flag leaves the date in place.
        /// </summary>
        public bool? PortalActief {
            get { return portalActief; }
            set {
                if (portalActief == value) return;
                portalActief = value;
                OnPropertyChanged(PropertyChangedArgs.PortalActief);
            }
        } private bool? portalActief;

        public DateTime? PortalEindDatum {
            get { return portalEindDatum; }
            set {
                if (portalEindDatum == value) return;
                portalEindDatum = value;
                OnPropertyChanged(PropertyChangedArgs.PortalEindDatum);
            }
        } private DateTime? portalEindDatum;

        /// <summary>
        /// The two Rpt flags are independent bool? values with the same three-state change rules as
        /// the other nullable flags.
        /// </summary>
        public bool? RptInEngels {
            get { return rptInEngels; }
            set {
                if (rptInEngels == value) return;
                rptInEngels = value;
                OnPropertyChanged(PropertyChangedArgs.RptInEngels);
            }
        } private bool? rptInEngels;

        public bool? RptWebPortal {
            get { return rptWebPortal; }
            set {
                if (rptWebPortal == value) return;
                rptWebPortal = value;
                OnPropertyChanged(PropertyChangedArgs.RptWebPortal);
            }
        } private bool? rptWebPortal;

        /// <summary>
        /// Not updated by any other setter. Changing Naam, for example, leaves LastModifiedOn and
        /// LastModifiedBy as they were unless code assigns them.
        /// </summary>
        public DateTime? LastModifiedOn {
            get { return lastModifiedOn; }
            set {
                if (lastModifiedOn == value) return;
                lastModifiedOn = value;
                OnPropertyChanged(PropertyChangedArgs.LastModifiedOn);
            }
        } private DateTime? lastModifiedOn;

        /// <summary>
        /// Plain string with ordinal, case-sensitive comparison, like the other text properties.
        /// </summary>
        public string LastModifiedBy {
            get { return lastModifiedBy; }
            set {
                if (lastModifiedBy == value) return;
                lastModifiedBy = value;
                OnPropertyChanged(PropertyChangedArgs.LastModifiedBy);
            }
        } private string lastModifiedBy;

        /// <summary>
        /// Separate from Email above; an empty invoice address does not fall back to Email inside
        /// this class.
        /// </summary>
        public string FactuurEmail {
            get { return factuurEmail; }
            set {
                if (factuurEmail == value) return;
                factuurEmail = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurEmail);
            }
        } private string factuurEmail;

        /// <summary>
        /// No range check, so a longitude of 500 is stored just like 5. Longitude and Latitude
        /// notify one at a time, so setting both raises two notifications, and a listener that runs
        /// between them sees one new and one old coordinate.
        /// </summary>
        public decimal? Longitude {
            get { return longitude; }
            set {
                if (longitude == value) return;
                longitude = value;
                OnPropertyChanged(PropertyChangedArgs.Longitude);
            }
        } private decimal? longitude;

        public decimal? Latitude {
            get { return latitude; }
            set {
                if (latitude == value) return;
                latitude = value;
                OnPropertyChanged(PropertyChangedArgs.Latitude);
            }
        } private decimal? latitude;

        /// <summary>
        /// An int? code stored as given; no lookup or check against a list of allowed values
        /// happens here.
        /// </summary>
        public int? SoortBedrijfId {
            get { return soortBedrijfId; }
            set {
                if (soortBedrijfId == value) return;
                soortBedrijfId = value;
                OnPropertyChanged(PropertyChangedArgs.SoortBedrijfId);
            }
        } private int? soortBedrijfId;

        /// <summary>
        /// Three-state like the other portal flags; null and false both notify when changed to
        /// true.
        /// </summary>
        public bool? PortalAlleenLezen {
            get { return portalAlleenLezen; }
            set {
                if (portalAlleenLezen == value) return;
                portalAlleenLezen = value;
                OnPropertyChanged(PropertyChangedArgs.PortalAlleenLezen);
            }
        } private bool? portalAlleenLezen;

        public bool? Code95 {
            get { return code95; }
            set {
                if (code95 == value) return;
                code95 = value;
                OnPropertyChanged(PropertyChangedArgs.Code95);
            }
        } private bool? code95;

        /// <summary>
        /// Independent of CursistVerzekering further down; the class does not keep the two flags
        /// consistent.
        /// </summary>
        public bool? CursusInclVerz {
            get { return cursusInclVerz; }
            set {
                if (cursusInclVerz == value) return;
                cursusInclVerz = value;
                OnPropertyChanged(PropertyChangedArgs.CursusInclVerz);
            }
        } private bool? cursusInclVerz;

        /// <summary>
        /// A Guid? reference stored on its own; no Relatie object is loaded or linked when it
        /// changes.
        /// </summary>
        public Guid? FactuurDebiteur {
            get { return factuurDebiteur; }
            set {
                if (factuurDebiteur == value) return;
                factuurDebiteur = value;
                OnPropertyChanged(PropertyChangedArgs.FactuurDebiteur);
            }
        } private Guid? factuurDebiteur;

        public bool? VoorafBetalen {
            get { return voorafBetalen; }
            set {
                if (voorafBetalen == value) return;
                voorafBetalen = value;
                OnPropertyChanged(PropertyChangedArgs.VoorafBetalen);
            }
        } private bool? voorafBetalen;

        /// <summary>
        /// A short? code; the setter accepts any value in the short range with no list of valid
        /// types.
        /// </summary>
        public short? KlantType {
            get { return klantType; }
            set {
                if (klantType == value) return;
                klantType = value;
                OnPropertyChanged(PropertyChangedArgs.KlantType);
            }
        } private short? klantType;

        public bool? CursistVerzekering {
            get { return cursistVerzekering; }
            set {
                if (cursistVerzekering == value) return;
                cursistVerzekering = value;
                OnPropertyChanged(PropertyChangedArgs.CursistVerzekering);
            }
        } private bool? cursistVerzekering;

        /// <summary>
        /// The string BtwNummer and the numeric BtwId above are separate; setting one does not
        /// parse into or format the other.
        /// </summary>
        public string BtwNummer {
            get { return btwNummer; }
            set {
                if (btwNummer == value) return;
                btwNummer = value;
                OnPropertyChanged(PropertyChangedArgs.BtwNummer);
            }
        } private string btwNummer;

        /// <summary>
        /// Stored as a bare short? with no mapping to terms or days inside this class.
        /// </summary>
        public short? BetaalConditie {
            get { return betaalConditie; }
            set {
                if (betaalConditie == value) return;
                betaalConditie = value;
                OnPropertyChanged(PropertyChangedArgs.BetaalConditie);
            }
        } private short? betaalConditie;

        /// <summary>
        /// OINnummer and HRNnummer use backing fields that differ in case from their property
        /// names, while the notifications use the property names.
        /// </summary>
        public string OINnummer {
            get { return oinNummer; }
            set {
                if (oinNummer == value) return;
                oinNummer = value;
                OnPropertyChanged(PropertyChangedArgs.OINnummer);
            }
        } private string oinNummer;

        public string HRNnummer {
            get { return hrnNummer; }
            set {
                if (hrnNummer == value) return;
                hrnNummer = value;
                OnPropertyChanged(PropertyChangedArgs.HRNnummer);
            }
        } private string hrnNummer;

        /// <summary>
        /// Changing this id does not touch the Segmentation object below, which keeps whatever was
        /// last assigned to it.
        /// </summary>
        public short? CustSegmentationId {
            get { return custSegmentationId; }
            set {
                if (custSegmentationId == value) return;
                custSegmentationId = value;
                OnPropertyChanged(PropertyChangedArgs.CustSegmentationId);
            }
        } private short? custSegmentationId;

        /// <summary>
        /// Starts as an empty HashSet, so RelatieSoortNummers is not null on a new instance unless
        /// null is assigned later. The other three collections below start as null, so callers must
        /// check them before adding items.
        /// </summary>
        private ICollection<RelatieSoortnummer> relatieSoortNummers = new HashSet<RelatieSoortnummer>();

        /// <summary>
        /// JsonIgnore keeps Json.NET from writing or reading this collection, so a serialized
        /// Relatie carries none of its service orders. Being virtual, the property can be
        /// overridden by a derived type.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<ServiceOrder> ServiceOrders {
            get { return serviceOrders; }
            set {
                // object.Equals is true when both sides are null or the same reference, and
                // otherwise defers to the first object's Equals. For a HashSet or List that is
                // reference identity, so assigning a different collection with the same items
                // still notifies, while adding items to the current one never passes through here.
                if (object.Equals(serviceOrders, value)) return;
                serviceOrders = value;
                OnPropertyChanged(PropertyChangedArgs.ServiceOrders);
            }
        } private ICollection<ServiceOrder> serviceOrders;

        /// <summary>
        /// Starts null, so reading it before assignment returns null rather than an empty
        /// collection.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<KeuringsObject> InspectionObjects {
            get { return inspectionObjects; }
            set {
                if (object.Equals(inspectionObjects, value)) return;
                inspectionObjects = value;
                OnPropertyChanged(PropertyChangedArgs.InspectionObjects);
            }
        } private ICollection<KeuringsObject> inspectionObjects;

        /// <summary>
        /// Left out of JSON like the other collections, so appointments must be fetched separately
        /// whenever a Relatie is serialized.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<Afspraak> Appointments {
            get { return appointments; }
            set {
                if (object.Equals(appointments, value)) return;
                appointments = value;
                OnPropertyChanged(PropertyChangedArgs.Appointments);
            }
        } private ICollection<Afspraak> appointments;

        /// <summary>
        /// The getter returns the field set up empty above. Assigning null replaces that set, and
        /// from then on the getter returns null until a new collection is assigned.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<RelatieSoortnummer> RelatieSoortNummers {
            get { return relatieSoortNummers; }
            set {
                if (object.Equals(relatieSoortNummers, value)) return;
                relatieSoortNummers = value;
                OnPropertyChanged(PropertyChangedArgs.RelatieSoortNummers);
            }
        }

        /// <summary>
        /// NotMapped leaves this reference out of the data mapping, so it only holds what code
        /// assigns to it, and JsonIgnore keeps a chain of parent relaties out of the JSON output.
        /// </summary>
        [JsonIgnore][NotMapped]
        public virtual Relatie HoofdRelatie {
            get { return hoofdRelatie; }
            set {
                // Two distinct Relatie objects with the same RelatieId count as different here
                // unless Relatie overrides Equals, so assigning a fresh copy of the same parent
                // notifies.
                if (object.Equals(hoofdRelatie, value)) return;
                hoofdRelatie = value;
                OnPropertyChanged(PropertyChangedArgs.HoofdRelatie);
            }
        } private Relatie hoofdRelatie;

        /// <summary>
        /// Kept apart from CustSegmentationId: assigning a Keuzelijst here does not set the id, and
        /// changing the id does not clear this object. Like HoofdRelatie, it is neither serialized
        /// nor mapped.
        /// </summary>
        [JsonIgnore][NotMapped]
        public Keuzelijst Segmentation {
            get { return segmentation; }
            set {
                if (object.Equals(segmentation, value)) return;
                segmentation = value;
                OnPropertyChanged(PropertyChangedArgs.Segmentation);
            }
        } private Keuzelijst segmentation;
    }
}
