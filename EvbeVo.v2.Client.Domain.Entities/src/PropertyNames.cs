/*
 * Each entity's partial class gains a nested static holder of const strings produced by nameof.
 * The compiler therefore resolves every value against a real member of that entity, and a renamed
 * or removed property makes its line fail to compile until it is updated. Nothing here runs or
 * keeps state; the file only defines constants. The holder's own class name varies by entity
 * (Properties, ChangedProperties, b, FieldNames, PropertyChangedArgs, and names built from the
 * entity such as MedewerkerProperties), so callers must use each entity's holder by its exact
 * name. Constant names are typed by hand and do not follow a rename.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    // Property-name holders the entities pass to their change notification: one constant per
    // name a setter reports, each the name of the property it stands for.

    public partial class BomItemListAction
    {
        /// <summary>
        /// nameof yields only the last identifier, with no type prefix:
        /// nameof(BomItemListAction.BomItemListActionId) is "BomItemListActionId". An instance
        /// property may be named through its type inside nameof, so no instance is needed to
        /// produce these values.
        /// </summary>
        public static class Properties
        {
            /// <summary>
            /// Being const, each value is copied into every compiled caller. After a property
            /// rename, callers in other assemblies keep the old string until they are rebuilt.
            /// </summary>
            public const string BomItemListActionId = nameof(BomItemListAction.BomItemListActionId);
            /// <summary>
            /// Each value is a plain string, so "BomItemListId" and "BomItemListActionId" tell
            /// apart only under exact comparison; a StartsWith check on the shorter one would also
            /// accept the longer.
            /// </summary>
            public const string BomItemListId = nameof(BomItemListAction.BomItemListId);
            public const string VervolgActieId = nameof(BomItemListAction.VervolgActieId);
            public const string ExtraHandelingId = nameof(BomItemListAction.ExtraHandelingId);
            public const string TypeKeuringId = nameof(BomItemListAction.TypeKeuringId);
            public const string KeuringsStatusId = nameof(BomItemListAction.KeuringsStatusId);
            public const string CheckListVraagId = nameof(BomItemListAction.CheckListVraagId);
            public const string ObjectProfielItemEindDatum = nameof(BomItemListAction.ObjectProfielItemEindDatum);
            public const string StandaardToevoegen = nameof(BomItemListAction.StandaardToevoegen);
        }
    }

    public partial class BomKenmerk
    {
        /// <summary>
        /// BomKenmerk reuses the holder name Properties, so from outside the entity it must be
        /// qualified: BomKenmerk.Properties.MerkId and BomItemListAction.Properties.TypeKeuringId
        /// live in different holders.
        /// </summary>
        public static class Properties
        {
            public const string BomKenmerkId = nameof(BomKenmerk.BomKenmerkId);
            public const string BomProfileId = nameof(BomKenmerk.BomProfileId);
            public const string CategorieId = nameof(BomKenmerk.CategorieId);
            public const string SoortId = nameof(BomKenmerk.SoortId);
            public const string MerkId = nameof(BomKenmerk.MerkId);
            public const string TypeId = nameof(BomKenmerk.TypeId);
            public const string SubNiveau1 = nameof(BomKenmerk.SubNiveau1);
            public const string SubNiveau2 = nameof(BomKenmerk.SubNiveau2);
            public const string Inhoud = nameof(BomKenmerk.Inhoud);
            public const string Eenheid = nameof(BomKenmerk.Eenheid);
            public const string TypeAccuId = nameof(BomKenmerk.TypeAccuId);
            public const string TypeLampId = nameof(BomKenmerk.TypeLampId);
            /// <summary>
            /// The values keep the two-digit suffix exactly: "KenmerkId01", not "KenmerkId1".
            /// </summary>
            public const string KenmerkId01 = nameof(BomKenmerk.KenmerkId01);
            public const string KenmerkId02 = nameof(BomKenmerk.KenmerkId02);
            public const string KenmerkId03 = nameof(BomKenmerk.KenmerkId03);
        }
    }

    public partial class ContactPersoon
    {
        /// <summary>
        /// This is the third holder named Properties. Inside ContactPersoon's own code, the bare
        /// name Properties resolves to this one.
        /// </summary>
        public static class Properties
        {
            public const string ContactpersoonId = nameof(ContactPersoon.ContactpersoonId);
            public const string RelatieId = nameof(ContactPersoon.RelatieId);
            public const string Aanhef = nameof(ContactPersoon.Aanhef);
            public const string Voorletters = nameof(ContactPersoon.Voorletters);
            /// <summary>
            /// English and Dutch names sit side by side here. Each value is exactly what the
            /// property is called, so "FullName" and "DisplayNaam" are matched as written, not
            /// translated.
            /// </summary>
            public const string FullName = nameof(ContactPersoon.FullName);
            public const string Roepnaam = nameof(ContactPersoon.Roepnaam);
            public const string Tussenvoegsels = nameof(ContactPersoon.Tussenvoegsels);
            public const string Achternaam = nameof(ContactPersoon.Achternaam);
            public const string Email = nameof(ContactPersoon.Email);
            public const string Telefoon = nameof(ContactPersoon.Telefoon);
            public const string Fax = nameof(ContactPersoon.Fax);
            public const string Mobiel = nameof(ContactPersoon.Mobiel);
            public const string Afdeling = nameof(ContactPersoon.Afdeling);
            public const string Opmerking = nameof(ContactPersoon.Opmerking);
            public const string Standaard = nameof(ContactPersoon.Standaard);
            public const string ExtPakketId = nameof(ContactPersoon.ExtPakketId);
            /// <summary>
            /// The values keep the underscores and casing the properties have, so
            /// "Document_servicebon" does not equal "Document_Servicebon" under an ordinal
            /// comparison.
            /// </summary>
            public const string Document_servicebon = nameof(ContactPersoon.Document_servicebon);
            public const string Document_looplijst = nameof(ContactPersoon.Document_looplijst);
            public const string Document_factuur = nameof(ContactPersoon.Document_factuur);
            public const string Document_offerte = nameof(ContactPersoon.Document_offerte);
            public const string Document_contract = nameof(ContactPersoon.Document_contract);
            public const string Document_keuringsResultaat = nameof(ContactPersoon.Document_keuringsResultaat);
            /// <summary>
            /// "Cp_nummer" likewise keeps its underscore and lower-case n.
            /// </summary>
            public const string Cp_nummer = nameof(ContactPersoon.Cp_nummer);
            public const string DisplayNaam = nameof(ContactPersoon.DisplayNaam);
        }
    }

    public partial class DriveRegistration
    {
        /// <summary>
        /// From here on the holder is named ChangedProperties, so the path is
        /// DriveRegistration.ChangedProperties.DriveId, not DriveRegistration.Properties.
        /// </summary>
        public static class ChangedProperties
        {
            public const string DriveId = nameof(DriveRegistration.DriveId);
            public const string MechanicId = nameof(DriveRegistration.MechanicId);
            public const string ActivityId = nameof(DriveRegistration.ActivityId);
            public const string LicensePlate = nameof(DriveRegistration.LicensePlate);
            /// <summary>
            /// Start and stop readings are separate values, "StartOdometer" and "StopOdometer", as
            /// are StartAddress and StopAddress.
            /// </summary>
            public const string StartOdometer = nameof(DriveRegistration.StartOdometer);
            public const string StopOdometer = nameof(DriveRegistration.StopOdometer);
            public const string StartAddress = nameof(DriveRegistration.StartAddress);
            public const string StopAddress = nameof(DriveRegistration.StopAddress);
            public const string Remarks = nameof(DriveRegistration.Remarks);
            public const string DriveType = nameof(DriveRegistration.DriveType);
            public const string LastModifiedOn = nameof(DriveRegistration.LastModifiedOn);
            public const string LastModifiedBy = nameof(DriveRegistration.LastModifiedBy);
            public const string VoertuigId = nameof(DriveRegistration.VoertuigId);
            /// <summary>
            /// If DriveDate is renamed, this line stops compiling until nameof names the new
            /// property, for example TripDate. The value then becomes "TripDate", while the
            /// constant keeps the name DriveDate unless that is changed by hand too.
            /// </summary>
            public const string DriveDate = nameof(DriveRegistration.DriveDate);
        }
    }

    public partial class GpsLog
    {
        /// <summary>
        /// GpsLog shares the ChangedProperties holder name with DriveRegistration and with the
        /// checklist entities that follow.
        /// </summary>
        public static class ChangedProperties
        {
            /// <summary>
            /// The value "Id" is also held by the Id constants of
            /// KeuringsCheckListExtraHandelingen,
            /// KeuringsCheckListExtraHandelingenPerSoortCategorie, Notities, NotitiesCategorie and
            /// PartsRequest. A name alone therefore does not tell these entities apart; the
            /// sender's type has to be checked as well.
            /// </summary>
            public const string Id = nameof(GpsLog.Id);
            public const string DeviceId = nameof(GpsLog.DeviceId);
            public const string UserId = nameof(GpsLog.UserId);
            public const string LogDate = nameof(GpsLog.LogDate);
            /// <summary>
            /// GpsLog spells its position "Lat" and "Lon", while Relatie and ServiceOrder hold
            /// "Latitude" and "Longitude", so a name check written for one set never matches the
            /// other.
            /// </summary>
            public const string Lat = nameof(GpsLog.Lat);
            public const string Lon = nameof(GpsLog.Lon);
            public const string Version = nameof(GpsLog.Version);
            public const string CreatedAt = nameof(GpsLog.CreatedAt);
            public const string UpdatedAt = nameof(GpsLog.UpdatedAt);
            public const string Deleted = nameof(GpsLog.Deleted);
        }
    }

    public partial class KeuringsCheckListAntwoord
    {
        public static class ChangedProperties
        {
            public const string AntwoordId = nameof(KeuringsCheckListAntwoord.AntwoordId);
            public const string AntwoordGroepId = nameof(KeuringsCheckListAntwoord.AntwoordGroepId);
            /// <summary>
            /// "ThirdLanguageDescription" appears in four holders (KeuringsCheckListAntwoord,
            /// KeuringsCheckListExtraHandelingen, KeuringsCheckListGroep, KeuringsCheckListVraag),
            /// each time as an equal string.
            /// </summary>
            public const string ThirdLanguageDescription = nameof(KeuringsCheckListAntwoord.ThirdLanguageDescription);
            public const string Omschrijving = nameof(KeuringsCheckListAntwoord.Omschrijving);
            public const string AntwoordNietVerplicht = nameof(KeuringsCheckListAntwoord.AntwoordNietVerplicht);
            /// <summary>
            /// "Omschrijving" and "OmschrijvingEngels" are separate values, and only an exact
            /// comparison keeps them apart.
            /// </summary>
            public const string OmschrijvingEngels = nameof(KeuringsCheckListAntwoord.OmschrijvingEngels);
        }
    }

    public partial class KeuringsCheckListAntwoordEenheid
    {
        public static class ChangedProperties
        {
            public const string EenheidId = nameof(KeuringsCheckListAntwoordEenheid.EenheidId);
            public const string Omschrijving = nameof(KeuringsCheckListAntwoordEenheid.Omschrijving);
        }
    }

    public partial class KeuringsCheckListAntwoordGroep
    {
        public static class ChangedProperties
        {
            /// <summary>
            /// "AntwoordGroepId" recurs in the KeuringsCheckListAntwoord,
            /// KeuringsCheckListExtraHandelingen and KeuringsCheckListVraag holders, as the same
            /// string in each.
            /// </summary>
            public const string AntwoordGroepId = nameof(KeuringsCheckListAntwoordGroep.AntwoordGroepId);
            public const string Omschrijving = nameof(KeuringsCheckListAntwoordGroep.Omschrijving);
        }
    }

    public partial class KeuringsCheckListExtraHandelingen
    {
        public static class ChangedProperties
        {
            public const string Id = nameof(KeuringsCheckListExtraHandelingen.Id);
            public const string ThirdLanguageDescription = nameof(KeuringsCheckListExtraHandelingen.ThirdLanguageDescription);
            public const string Omschrijving = nameof(KeuringsCheckListExtraHandelingen.Omschrijving);
            /// <summary>
            /// The property is ChecklistVraag with a lower-case l, unlike the
            /// KeuringsCheckListVraag type name; the value follows the property: "ChecklistVraag".
            /// </summary>
            public const string ChecklistVraag = nameof(KeuringsCheckListExtraHandelingen.ChecklistVraag);
            public const string Frequentie = nameof(KeuringsCheckListExtraHandelingen.Frequentie);
            public const string StartJaar = nameof(KeuringsCheckListExtraHandelingen.StartJaar);
            public const string AntwoordGroepId = nameof(KeuringsCheckListExtraHandelingen.AntwoordGroepId);
            public const string StandaardAntwoordId = nameof(KeuringsCheckListExtraHandelingen.StandaardAntwoordId);
            public const string Repeterend = nameof(KeuringsCheckListExtraHandelingen.Repeterend);
            public const string Tijdsduur = nameof(KeuringsCheckListExtraHandelingen.Tijdsduur);
            public const string ArtikelId = nameof(KeuringsCheckListExtraHandelingen.ArtikelId);
            public const string LegendaNummer = nameof(KeuringsCheckListExtraHandelingen.LegendaNummer);
            public const string Artikelnummer = nameof(KeuringsCheckListExtraHandelingen.Artikelnummer);
            public const string RijksTypeKeurNummer = nameof(KeuringsCheckListExtraHandelingen.RijksTypeKeurNummer);
            public const string CheckListGroepId = nameof(KeuringsCheckListExtraHandelingen.CheckListGroepId);
            public const string OmschrijvingEngels = nameof(KeuringsCheckListExtraHandelingen.OmschrijvingEngels);
            /// <summary>
            /// The value is "ToonSMTinBeg", with its mixed casing intact.
            /// </summary>
            public const string ToonSMTinBeg = nameof(KeuringsCheckListExtraHandelingen.ToonSMTinBeg);
            public const string InspectionResultCheckLists = nameof(KeuringsCheckListExtraHandelingen.InspectionResultCheckLists);
        }
    }

    public partial class KeuringsCheckListExtraHandelingenDebiteur
    {
        /// <summary>
        /// KeuringsCheckListExtraHandelingenDebiteur is the last entity here using the
        /// ChangedProperties holder name.
        /// </summary>
        public static class ChangedProperties
        {
            public const string ClEhDebId = nameof(KeuringsCheckListExtraHandelingenDebiteur.ClEhDebId);
            public const string EhDebiteurId = nameof(KeuringsCheckListExtraHandelingenDebiteur.EhDebiteurId);
            public const string EhId = nameof(KeuringsCheckListExtraHandelingenDebiteur.EhId);
            public const string EhFrequentie = nameof(KeuringsCheckListExtraHandelingenDebiteur.EhFrequentie);
            public const string EhHerhalend = nameof(KeuringsCheckListExtraHandelingenDebiteur.EhHerhalend);
        }
    }

    public partial class KeuringsCheckListExtraHandelingenPerSoortCategorie
    {
        /// <summary>
        /// Here the holder is named b, so callers write
        /// KeuringsCheckListExtraHandelingenPerSoortCategorie.b.SoortId. Three more entities below
        /// also use b: KeuringsCheckListGroep, KeuringsCheckListVraag and ServiceOrder.
        /// </summary>
        public static class b
        {
            public const string Id = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.Id);
            public const string ExtraHandelingId = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.ExtraHandelingId);
            /// <summary>
            /// "CategorieId" also appears in the BomKenmerk, Notities and RelatiePlanningConfig
            /// holders, and "SoortId" in BomKenmerk.Properties.
            /// </summary>
            public const string CategorieId = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.CategorieId);
            public const string SoortId = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.SoortId);
            public const string AdditionalAction = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.AdditionalAction);
            public const string Category = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.Category);
            public const string Kind = nameof(KeuringsCheckListExtraHandelingenPerSoortCategorie.Kind);
        }
    }

    public partial class KeuringsCheckListGroep
    {
        /// <summary>
        /// Inside KeuringsCheckListGroep the bare name b means this holder. Another entity's b must
        /// be reached through its type, as in KeuringsCheckListVraag.b.GroepId.
        /// </summary>
        public static class b
        {
            public const string GroepId = nameof(KeuringsCheckListGroep.GroepId);
            public const string ThirdLanguageDescription = nameof(KeuringsCheckListGroep.ThirdLanguageDescription);
            public const string Omschrijving = nameof(KeuringsCheckListGroep.Omschrijving);
            public const string Code = nameof(KeuringsCheckListGroep.Code);
            public const string LangeOmschrijving = nameof(KeuringsCheckListGroep.LangeOmschrijving);
            public const string RijksTypeKeurNummer = nameof(KeuringsCheckListGroep.RijksTypeKeurNummer);
            public const string BepaalStatusAhvChecklist = nameof(KeuringsCheckListGroep.BepaalStatusAhvChecklist);
            public const string OmschrijvingEngels = nameof(KeuringsCheckListGroep.OmschrijvingEngels);
            /// <summary>
            /// "NietActief" is shared with NotitiesCategorie and RelatiePlanningConfig.
            /// </summary>
            public const string NietActief = nameof(KeuringsCheckListGroep.NietActief);
            public const string TypeGroepId = nameof(KeuringsCheckListGroep.TypeGroepId);
        }
    }

    public partial class KeuringsCheckListVraag
    {
        public static class b
        {
            public const string VraagId = nameof(KeuringsCheckListVraag.VraagId);
            /// <summary>
            /// The value "GroepId" equals KeuringsCheckListGroep.b.GroepId, so both holders report
            /// the same string.
            /// </summary>
            public const string GroepId = nameof(KeuringsCheckListVraag.GroepId);
            public const string AntwoordGroepId = nameof(KeuringsCheckListVraag.AntwoordGroepId);
            public const string StandaardAntwoordId = nameof(KeuringsCheckListVraag.StandaardAntwoordId);
            public const string EenheidId = nameof(KeuringsCheckListVraag.EenheidId);
            public const string Volgorde = nameof(KeuringsCheckListVraag.Volgorde);
            public const string ThirdLanguageDescription = nameof(KeuringsCheckListVraag.ThirdLanguageDescription);
            public const string Omschrijving = nameof(KeuringsCheckListVraag.Omschrijving);
            public const string Conditie = nameof(KeuringsCheckListVraag.Conditie);
            public const string ProtocolCode = nameof(KeuringsCheckListVraag.ProtocolCode);
            public const string ConditieWaarde = nameof(KeuringsCheckListVraag.ConditieWaarde);
            public const string Optioneel = nameof(KeuringsCheckListVraag.Optioneel);
            public const string IsGroeperingsTitel = nameof(KeuringsCheckListVraag.IsGroeperingsTitel);
            public const string AntwoordIsInformatief = nameof(KeuringsCheckListVraag.AntwoordIsInformatief);
            public const string Opmerking = nameof(KeuringsCheckListVraag.Opmerking);
            public const string FoutMargeBovengrens = nameof(KeuringsCheckListVraag.FoutMargeBovengrens);
            public const string FoutMargeOndergrens = nameof(KeuringsCheckListVraag.FoutMargeOndergrens);
            public const string FoutMargeIsPercentage = nameof(KeuringsCheckListVraag.FoutMargeIsPercentage);
            public const string GeenStandaardAntwoordInvullen = nameof(KeuringsCheckListVraag.GeenStandaardAntwoordInvullen);
            public const string IsOpenAntwoord = nameof(KeuringsCheckListVraag.IsOpenAntwoord);
            public const string IngesteldeWaarde = nameof(KeuringsCheckListVraag.IngesteldeWaarde);
            public const string OmschrijvingEngels = nameof(KeuringsCheckListVraag.OmschrijvingEngels);
            public const string LeegGewicht = nameof(KeuringsCheckListVraag.LeegGewicht);
            public const string RegelId = nameof(KeuringsCheckListVraag.RegelId);
            /// <summary>
            /// "VraagGroepId" is not "GroepId": this holder carries both, and the two never compare
            /// equal.
            /// </summary>
            public const string VraagGroepId = nameof(KeuringsCheckListVraag.VraagGroepId);
            public const string ShowOnReport = nameof(KeuringsCheckListVraag.ShowOnReport);
            public const string ShowOnlyFormula = nameof(KeuringsCheckListVraag.ShowOnlyFormula);
            public const string FormuleOndergrens = nameof(KeuringsCheckListVraag.FormuleOndergrens);
            public const string FormuleBovengrens = nameof(KeuringsCheckListVraag.FormuleBovengrens);
            public const string KeuringsObjectProfiel = nameof(KeuringsCheckListVraag.KeuringsObjectProfiel);
            public const string FormuleIngesteldeWaarde = nameof(KeuringsCheckListVraag.FormuleIngesteldeWaarde);
            /// <summary>
            /// Answer-kind names are spelled two ways in this holder: the abbreviated Dutch
            /// AntwIsDate and AntwIsDecimal, and the English IsTextAnswer. A lookup by name must
            /// use each spelling exactly.
            /// </summary>
            public const string AntwIsDate = nameof(KeuringsCheckListVraag.AntwIsDate);
            public const string AntwIsDecimal = nameof(KeuringsCheckListVraag.AntwIsDecimal);
            public const string Historie = nameof(KeuringsCheckListVraag.Historie);
            public const string IsEindDatum = nameof(KeuringsCheckListVraag.IsEindDatum);
            public const string ParentId = nameof(KeuringsCheckListVraag.ParentId);
            public const string ParentAnswerId = nameof(KeuringsCheckListVraag.ParentAnswerId);
            public const string IsTextAnswer = nameof(KeuringsCheckListVraag.IsTextAnswer);
        }
    }

    public partial class Medewerker
    {
        /// <summary>
        /// Medewerker's holder carries the entity name, MedewerkerProperties. Notities,
        /// NotitiesCategorie and PartsRequest follow the same pattern below.
        /// </summary>
        public static class MedewerkerProperties
        {
            public const string MedewerkerId = nameof(Medewerker.MedewerkerId);
            public const string Naam = nameof(Medewerker.Naam);
            public const string Actief = nameof(Medewerker.Actief);
            public const string Zoekcode = nameof(Medewerker.Zoekcode);
            public const string VolledigeNaam = nameof(Medewerker.VolledigeNaam);
            public const string Inlognaam = nameof(Medewerker.Inlognaam);
            public const string Wachtwoord = nameof(Medewerker.Wachtwoord);
            public const string Handtekening = nameof(Medewerker.Handtekening);
            public const string Nummer = nameof(Medewerker.Nummer);
            public const string EmailAdres = nameof(Medewerker.EmailAdres);
            /// <summary>
            /// Medewerker and ContactPersoon hold the plural "Tussenvoegsels", while Relatie's
            /// cursist field is the singular "CursistTussenvoegsel".
            /// </summary>
            public const string Tussenvoegsels = nameof(Medewerker.Tussenvoegsels);
            public const string Achternaam = nameof(Medewerker.Achternaam);
            public const string ExtCode = nameof(Medewerker.ExtCode);
            public const string ExtNummer = nameof(Medewerker.ExtNummer);
            public const string AfdelingId = nameof(Medewerker.AfdelingId);
            public const string AgendaPubliseren = nameof(Medewerker.AgendaPubliseren);
            public const string IsInstructeur = nameof(Medewerker.IsInstructeur);
            public const string RelatieId = nameof(Medewerker.RelatieId);
            public const string Vervaldatum = nameof(Medewerker.Vervaldatum);
            public const string PortalGebruikersId = nameof(Medewerker.PortalGebruikersId);
            public const string MeetInstrumentRelatieId = nameof(Medewerker.MeetInstrumentRelatieId);
            /// <summary>
            /// The value ends in a lower-case "id", "StandaardMagazijnid", as the property is
            /// spelled, so an ordinal comparison with "StandaardMagazijnId" fails.
            /// </summary>
            public const string StandaardMagazijnid = nameof(Medewerker.StandaardMagazijnid);
            public const string NawDriveReg = nameof(Medewerker.NawDriveReg);
            public const string UseThirdLanguage = nameof(Medewerker.UseThirdLanguage);
        }
    }

    public partial class Notities
    {
        public static class NotitiesProperties
        {
            public const string Id = nameof(Notities.Id);
            public const string CategorieId = nameof(Notities.CategorieId);
            public const string RelatieId = nameof(Notities.RelatieId);
            public const string StatusId = nameof(Notities.StatusId);
            public const string Notitie = nameof(Notities.Notitie);
            public const string NotitieNummer = nameof(Notities.NotitieNummer);
            /// <summary>
            /// "Datum" is also the value of PartsRequest's Datum constant.
            /// </summary>
            public const string Datum = nameof(Notities.Datum);
            public const string AangenomenDoor = nameof(Notities.AangenomenDoor);
            public const string ToegewezenAan = nameof(Notities.ToegewezenAan);
            /// <summary>
            /// "ServiceOrderId" is shared with ServiceOrder.b.ServiceOrderId, and "OfferteId" with
            /// the PartsRequest and ServiceOrder holders. The value does not say which entity
            /// changed.
            /// </summary>
            public const string ServiceOrderId = nameof(Notities.ServiceOrderId);
            public const string OfferteId = nameof(Notities.OfferteId);
        }
    }

    public partial class NotitiesCategorie
    {
        public static class NotitiesCategorieProperties
        {
            public const string Id = nameof(NotitiesCategorie.Id);
            public const string Omschrijving = nameof(NotitiesCategorie.Omschrijving);
            public const string Sorteervolgorde = nameof(NotitiesCategorie.Sorteervolgorde);
            public const string NietActief = nameof(NotitiesCategorie.NietActief);
            public const string Color = nameof(NotitiesCategorie.Color);
        }
    }

    public partial class PartsRequest
    {
        public static class PartsRequestProperties
        {
            public const string Id = nameof(PartsRequest.Id);
            public const string SoId = nameof(PartsRequest.SoId);
            public const string RelatieId = nameof(PartsRequest.RelatieId);
            public const string KoId = nameof(PartsRequest.KoId);
            public const string KrId = nameof(PartsRequest.KrId);
            public const string MonteurId = nameof(PartsRequest.MonteurId);
            public const string Datum = nameof(PartsRequest.Datum);
            public const string Verwerkt = nameof(PartsRequest.Verwerkt);
            public const string StatusId = nameof(PartsRequest.StatusId);
            public const string TypeId = nameof(PartsRequest.TypeId);
            public const string Opmerking = nameof(PartsRequest.Opmerking);
            public const string ArtikelId = nameof(PartsRequest.ArtikelId);
            /// <summary>
            /// ArtNummer and ArtAantal keep the short Art prefix, while ArtikelId spells the word
            /// out; the values follow these spellings exactly.
            /// </summary>
            public const string ArtNummer = nameof(PartsRequest.ArtNummer);
            public const string ArtAantal = nameof(PartsRequest.ArtAantal);
            public const string Korting = nameof(PartsRequest.Korting);
            public const string OfferteId = nameof(PartsRequest.OfferteId);
            public const string InspectionObject = nameof(PartsRequest.InspectionObject);
            public const string Article = nameof(PartsRequest.Article);
            /// <summary>
            /// Within PartsRequestProperties this constant hides the ServiceOrder type from
            /// simple-name lookup, so code added to this holder that needs the type must qualify
            /// it. The initializer avoids the clash by going through PartsRequest.
            /// </summary>
            public const string ServiceOrder = nameof(PartsRequest.ServiceOrder);
        }
    }

    public partial class Relatie
    {
        /// <summary>
        /// Despite its name, this holder contains only string constants, as the others do; no
        /// event-argument object is created here.
        /// </summary>
        public static class PropertyChangedArgs
        {
            /// <summary>
            /// Inside Relatie's own nested holder, Relatie in nameof still means the enclosing
            /// entity type, because this holder declares no member of that name.
            /// </summary>
            public const string RelatieId = nameof(Relatie.RelatieId);
            public const string HoofdRelatieId = nameof(Relatie.HoofdRelatieId);
            public const string BtwId = nameof(Relatie.BtwId);
            public const string RayoncodeId = nameof(Relatie.RayoncodeId);
            public const string Naam = nameof(Relatie.Naam);
            public const string Bezoekadres = nameof(Relatie.Bezoekadres);
            public const string Bezoekpostcode = nameof(Relatie.Bezoekpostcode);
            public const string Bezoekplaats = nameof(Relatie.Bezoekplaats);
            public const string BezoekLand = nameof(Relatie.BezoekLand);
            public const string Factuuradres = nameof(Relatie.Factuuradres);
            public const string Factuurpostcode = nameof(Relatie.Factuurpostcode);
            public const string Factuurplaats = nameof(Relatie.Factuurplaats);
            public const string FactuurLand = nameof(Relatie.FactuurLand);
            public const string Telefoon = nameof(Relatie.Telefoon);
            public const string Fax = nameof(Relatie.Fax);
            public const string Mobiel = nameof(Relatie.Mobiel);
            public const string Email = nameof(Relatie.Email);
            public const string Webadres = nameof(Relatie.Webadres);
            public const string Rekeningnummer = nameof(Relatie.Rekeningnummer);
            public const string KvK = nameof(Relatie.KvK);
            public const string KvKDatum = nameof(Relatie.KvKDatum);
            public const string Opmerking = nameof(Relatie.Opmerking);
            public const string AfspraakMaken = nameof(Relatie.AfspraakMaken);
            public const string Actief = nameof(Relatie.Actief);
            public const string OpenstaandeFactuur = nameof(Relatie.OpenstaandeFactuur);
            public const string PlanningExtraTijd = nameof(Relatie.PlanningExtraTijd);
            public const string Kontantbetalen = nameof(Relatie.Kontantbetalen);
            public const string FactuurTelefoon = nameof(Relatie.FactuurTelefoon);
            public const string FactuurFax = nameof(Relatie.FactuurFax);
            public const string Opdrachtnummer = nameof(Relatie.Opdrachtnummer);
            public const string OpmerkingSoBon = nameof(Relatie.OpmerkingSoBon);
            public const string KenmerkVanRelatie = nameof(Relatie.KenmerkVanRelatie);
            public const string OpdrachtnummerVerplicht = nameof(Relatie.OpdrachtnummerVerplicht);
            public const string IsLicentieHouder = nameof(Relatie.IsLicentieHouder);
            public const string MoederRelatie = nameof(Relatie.MoederRelatie);
            public const string Bestelkosten = nameof(Relatie.Bestelkosten);
            public const string MinimumOrderBedrag = nameof(Relatie.MinimumOrderBedrag);
            public const string OrderBedragZonderBestelkosten = nameof(Relatie.OrderBedragZonderBestelkosten);
            public const string IsSchip = nameof(Relatie.IsSchip);
            /// <summary>
            /// Naam, Naam1 and Naam2 are three distinct values; "Naam" never matches the numbered
            /// ones.
            /// </summary>
            public const string Naam1 = nameof(Relatie.Naam1);
            public const string Naam2 = nameof(Relatie.Naam2);
            public const string Bezoekadres1 = nameof(Relatie.Bezoekadres1);
            public const string Bezoekadres2 = nameof(Relatie.Bezoekadres2);
            public const string FactuurAdres1 = nameof(Relatie.FactuurAdres1);
            public const string FactuurAdres2 = nameof(Relatie.FactuurAdres2);
            public const string DocumentatiePerMail = nameof(Relatie.DocumentatiePerMail);
            public const string DocumentatieOpPapier = nameof(Relatie.DocumentatieOpPapier);
            public const string OmschrijvingStandaardMagazijnLokatie = nameof(Relatie.OmschrijvingStandaardMagazijnLokatie);
            public const string Kostenplaats = nameof(Relatie.Kostenplaats);
            public const string GeenStandaardArtikelenToevoegen = nameof(Relatie.GeenStandaardArtikelenToevoegen);
            public const string RelatiePlanningNietVerplicht = nameof(Relatie.RelatiePlanningNietVerplicht);
            public const string CursistAanroep = nameof(Relatie.CursistAanroep);
            public const string CursistVoorletters = nameof(Relatie.CursistVoorletters);
            public const string CursistTussenvoegsel = nameof(Relatie.CursistTussenvoegsel);
            public const string CursistAchternaam = nameof(Relatie.CursistAchternaam);
            public const string CursistGeboortedatum = nameof(Relatie.CursistGeboortedatum);
            public const string CursistSofinummer = nameof(Relatie.CursistSofinummer);
            public const string CursistNIBHVnr = nameof(Relatie.CursistNIBHVnr);
            public const string PortalActief = nameof(Relatie.PortalActief);
            public const string PortalEindDatum = nameof(Relatie.PortalEindDatum);
            public const string RptInEngels = nameof(Relatie.RptInEngels);
            public const string RptWebPortal = nameof(Relatie.RptWebPortal);
            /// <summary>
            /// "LastModifiedOn" and "LastModifiedBy" are the same strings that DriveRegistration
            /// and ServiceOrder hold under those names.
            /// </summary>
            public const string LastModifiedOn = nameof(Relatie.LastModifiedOn);
            public const string LastModifiedBy = nameof(Relatie.LastModifiedBy);
            public const string FactuurEmail = nameof(Relatie.FactuurEmail);
            public const string Longitude = nameof(Relatie.Longitude);
            public const string Latitude = nameof(Relatie.Latitude);
            public const string SoortBedrijfId = nameof(Relatie.SoortBedrijfId);
            public const string PortalAlleenLezen = nameof(Relatie.PortalAlleenLezen);
            /// <summary>
            /// The value keeps its digits: "Code95".
            /// </summary>
            public const string Code95 = nameof(Relatie.Code95);
            public const string CursusInclVerz = nameof(Relatie.CursusInclVerz);
            public const string FactuurDebiteur = nameof(Relatie.FactuurDebiteur);
            public const string VoorafBetalen = nameof(Relatie.VoorafBetalen);
            public const string KlantType = nameof(Relatie.KlantType);
            public const string CursistVerzekering = nameof(Relatie.CursistVerzekering);
            public const string BtwNummer = nameof(Relatie.BtwNummer);
            public const string BetaalConditie = nameof(Relatie.BetaalConditie);
            public const string OINnummer = nameof(Relatie.OINnummer);
            public const string HRNnummer = nameof(Relatie.HRNnummer);
            public const string CustSegmentationId = nameof(Relatie.CustSegmentationId);
            /// <summary>
            /// These names follow the same rule as the rest: nameof checks only that a member of
            /// the name exists, whatever its type, and yields the bare name, such as
            /// "ServiceOrders".
            /// </summary>
            public const string ServiceOrders = nameof(Relatie.ServiceOrders);
            public const string InspectionObjects = nameof(Relatie.InspectionObjects);
            public const string Appointments = nameof(Relatie.Appointments);
            public const string RelatieSoortNummers = nameof(Relatie.RelatieSoortNummers);
            public const string HoofdRelatie = nameof(Relatie.HoofdRelatie);
            public const string Segmentation = nameof(Relatie.Segmentation);
        }
    }

    public partial class RelatiePlanningConfig
    {
        /// <summary>
        /// FieldNames is the holder name for RelatiePlanningConfig, RelatieSoortnummer and
        /// ReparatieStatus.
        /// </summary>
        public static class FieldNames
        {
            public const string RelatiePlanningConfigId = nameof(RelatiePlanningConfig.RelatiePlanningConfigId);
            public const string RelatieId = nameof(RelatiePlanningConfig.RelatieId);
            public const string KenmerkId = nameof(RelatiePlanningConfig.KenmerkId);
            public const string StandaardKeurmeesterId = nameof(RelatiePlanningConfig.StandaardKeurmeesterId);
            public const string CategorieId = nameof(RelatiePlanningConfig.CategorieId);
            public const string LaatsteKeuringsdatum = nameof(RelatiePlanningConfig.LaatsteKeuringsdatum);
            public const string VolgendeKeuringsdatum = nameof(RelatiePlanningConfig.VolgendeKeuringsdatum);
            public const string Frequentie = nameof(RelatiePlanningConfig.Frequentie);
            public const string HandmatigToegevoegd = nameof(RelatiePlanningConfig.HandmatigToegevoegd);
            public const string NietActief = nameof(RelatiePlanningConfig.NietActief);
        }
    }

    public partial class RelatieSoortnummer
    {
        /// <summary>
        /// The type is RelatieSoortnummer with a lower-case n, while the constant below holds
        /// "RelatieSoortNummerId" and Relatie's holder has "RelatieSoortNummers", both with an
        /// upper-case N. Code naming either must use each spelling as it stands.
        /// </summary>
        public static class FieldNames
        {
            public const string RelatieSoortNummerId = nameof(RelatieSoortnummer.RelatieSoortNummerId);
            public const string RelatieId = nameof(RelatieSoortnummer.RelatieId);
            public const string RelatieSoortId = nameof(RelatieSoortnummer.RelatieSoortId);
            public const string Nummer = nameof(RelatieSoortnummer.Nummer);
        }
    }

    public partial class ReparatieStatus
    {
        public static class FieldNames
        {
            public const string ReparatieStatusId = nameof(ReparatieStatus.ReparatieStatusId);
            public const string Omschrijving = nameof(ReparatieStatus.Omschrijving);
            /// <summary>
            /// "ColorCode" differs from NotitiesCategorie's "Color"; the two never match.
            /// </summary>
            public const string ColorCode = nameof(ReparatieStatus.ColorCode);
            public const string KeuringsObjects = nameof(ReparatieStatus.KeuringsObjects);
        }
    }

    public partial class ServiceOrder
    {
        /// <summary>
        /// ServiceOrder's holder is again named b, reached from outside the entity as
        /// ServiceOrder.b.StatusId.
        /// </summary>
        public static class b
        {
            public const string ServiceOrderId = nameof(ServiceOrder.ServiceOrderId);
            public const string Nummer = nameof(ServiceOrder.Nummer);
            public const string TypeBon = nameof(ServiceOrder.TypeBon);
            public const string StandaardMonteurId = nameof(ServiceOrder.StandaardMonteurId);
            public const string RelatieId = nameof(ServiceOrder.RelatieId);
            public const string Opmerkingen = nameof(ServiceOrder.Opmerkingen);
            /// <summary>
            /// Status and StatusId are two separate values, "Status" and "StatusId". The Notities
            /// and PartsRequest holders use "StatusId" as well.
            /// </summary>
            public const string Status = nameof(ServiceOrder.Status);
            public const string Verwerkt = nameof(ServiceOrder.Verwerkt);
            public const string Opdrachtnummer = nameof(ServiceOrder.Opdrachtnummer);
            public const string MonteurUitgevoerdId = nameof(ServiceOrder.MonteurUitgevoerdId);
            public const string AanmaakDatum = nameof(ServiceOrder.AanmaakDatum);
            public const string Planmaand = nameof(ServiceOrder.Planmaand);
            public const string StatusId = nameof(ServiceOrder.StatusId);
            public const string HandtekeningKlant = nameof(ServiceOrder.HandtekeningKlant);
            public const string NaamVanHandtekening = nameof(ServiceOrder.NaamVanHandtekening);
            public const string ControleVoltooid = nameof(ServiceOrder.ControleVoltooid);
            public const string OpmerkingenMonteur = nameof(ServiceOrder.OpmerkingenMonteur);
            public const string DatumControleVoltooid = nameof(ServiceOrder.DatumControleVoltooid);
            public const string DatumVerwerkt = nameof(ServiceOrder.DatumVerwerkt);
            public const string GeenPlanmaandWeergevenOpRapport = nameof(ServiceOrder.GeenPlanmaandWeergevenOpRapport);
            public const string FactuurId = nameof(ServiceOrder.FactuurId);
            /// <summary>
            /// "VervolgActieId" is shared with BomItemListAction.Properties. The inspection-result
            /// property that EntityExtensions hashes is spelled VervolgAktieId, which is a
            /// different string.
            /// </summary>
            public const string VervolgActieId = nameof(ServiceOrder.VervolgActieId);
            public const string GemailedServiceBon = nameof(ServiceOrder.GemailedServiceBon);
            public const string GemailedKeuringsLijst = nameof(ServiceOrder.GemailedKeuringsLijst);
            public const string GemailedKeuringsDetails = nameof(ServiceOrder.GemailedKeuringsDetails);
            public const string GemailedCertificaat = nameof(ServiceOrder.GemailedCertificaat);
            public const string CursusId = nameof(ServiceOrder.CursusId);
            public const string MoederServiceOrderId = nameof(ServiceOrder.MoederServiceOrderId);
            public const string DatumUitnodigingCursus = nameof(ServiceOrder.DatumUitnodigingCursus);
            public const string DatumBevestigingCursus = nameof(ServiceOrder.DatumBevestigingCursus);
            public const string KlachtOmschrijving = nameof(ServiceOrder.KlachtOmschrijving);
            public const string Prioriteit = nameof(ServiceOrder.Prioriteit);
            public const string LastModifiedOn = nameof(ServiceOrder.LastModifiedOn);
            public const string LastModifiedBy = nameof(ServiceOrder.LastModifiedBy);
            public const string AdviesArtikelen = nameof(ServiceOrder.AdviesArtikelen);
            public const string Longitude = nameof(ServiceOrder.Longitude);
            public const string Latitude = nameof(ServiceOrder.Latitude);
            public const string Subnummer = nameof(ServiceOrder.Subnummer);
            public const string RedenNietAfgemeldId = nameof(ServiceOrder.RedenNietAfgemeldId);
            public const string DatumHandtekening = nameof(ServiceOrder.DatumHandtekening);
            public const string TotaalNormtijd = nameof(ServiceOrder.TotaalNormtijd);
            public const string TotaalVerwerkingstijd = nameof(ServiceOrder.TotaalVerwerkingstijd);
            public const string TweedeMonteurId = nameof(ServiceOrder.TweedeMonteurId);
            public const string VoorraadBijgewerkt = nameof(ServiceOrder.VoorraadBijgewerkt);
            public const string EnqueteChecklistId = nameof(ServiceOrder.EnqueteChecklistId);
            public const string MonteurChecklistId = nameof(ServiceOrder.MonteurChecklistId);
            public const string StatusFlowId = nameof(ServiceOrder.StatusFlowId);
            public const string OfferteId = nameof(ServiceOrder.OfferteId);
            public const string MandaatBedrag = nameof(ServiceOrder.MandaatBedrag);
            public const string RechtOpCertificaat = nameof(ServiceOrder.RechtOpCertificaat);
            public const string ProvisionPercentage = nameof(ServiceOrder.ProvisionPercentage);
            public const string CompensationPercentage = nameof(ServiceOrder.CompensationPercentage);
            public const string Afspraak = nameof(ServiceOrder.Afspraak);
            /// <summary>
            /// Within ServiceOrder.b this constant hides the Relatie type from simple-name lookup,
            /// so code added to this holder that needs the type must qualify it. The initializer is
            /// unaffected, as it goes through ServiceOrder.
            /// </summary>
            public const string Relatie = nameof(ServiceOrder.Relatie);
            public const string TicketType = nameof(ServiceOrder.TicketType);
            public const string InspectionObjectCategories = nameof(ServiceOrder.InspectionObjectCategories);
            /// <summary>
            /// "PartsRequests" differs from the type name PartsRequest by one letter, but nameof
            /// resolves it as the ServiceOrder member, so the value is "PartsRequests".
            /// </summary>
            public const string PartsRequests = nameof(ServiceOrder.PartsRequests);
        }
    }
}
