using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Shared.Common
{
    #region Constantes

    /// <summary>
    /// Projectspecifieke constantes
    /// </summary>
    /// <remarks>
    /// We hebben 2 mgl. manieren om een sub-enum te declareren:
    /// - op class-level (geneste enum)
    /// - op namespace-level
    /// Aangezien we deels gebruik moeten maken van het singularia methode (vergelijking met het meervoud, dus "Constanten.KeuringsObject"), moeten we de enums op de eerste manier declareren.
    /// </remarks>
    public static class Constantes
    {
        /// <summary>
        /// Het versienr van de DB-versie die voor sync gebruikt moet worden
        /// </summary>
        /// <remarks>
        /// Pgm zelf kan met alle DB-versies omgaan, het Login- en Sync-pgm vereisen dat sync gebeurt met een ander versienr.
        /// Dus bij het wijzigen hiervan gaat eerste een Sync-pgm-versie moeten uitgebracht worden (voor niet-verouderde Sync), en dan pas een CE-pgm-versie (voor niet-VO-Sync)
        /// </remarks>
        public const int COMPATIBLE_SYNC_VERSION = 3;

        /// <summary>
        /// Het versienr van de DB-versie die pgm nodig heeft -> force new DB-structure indien nodig
        /// </summary>
        public const int USE_DATABASE_VERSION = 20;

        #region consts

        /// <summary>
        /// "Tornevel"
        /// </summary>
        /// <remarks>
        /// gebruikt bij Heartbeat.
        /// </remarks>
        public const String APPLICATION_NAME_TORNEVEL = "Tornevel";
        /// <summary>
        /// "TBmobile"
        /// </summary>
        /// <remarks>
        /// gebruikt bij Heartbeat.
        /// </remarks>
        public const String APPLICATION_NAME_TCN = "TBmobile";

        /// <summary>
        /// backbutton identifier
        /// </summary>
        public const String BackIdentifier = "Back";

        /// <summary>
        /// Momenteel 1 datastructuur.
        /// </summary>
        public const String CONNECTOR_CONFIG_ID = "connectorConfig";

        /// <summary>
        /// Wachtwoord.
        /// </summary>
        public const String PASSWORD = "<PASSWORD>";
        /// <summary>
        /// Gebruiker voor sync.
        /// </summary>
        public const String DEV_SYNC_USER = "<SYNC_USER>";
        /// <summary>
        /// Wachtwoord voor sync.
        /// </summary>
        public const String DEV_SYNC_PASSWORD = "<SYNC_PASSWORD>";
        /// <summary>
        /// Token voor de licentieservice.
        /// </summary>
        public const String DEV_TOKEN = "<LICENSE_SERVICE_TOKEN>";
        /// <summary>
        /// Token voor de syncservice.
        /// </summary>
        public const String DEV_TOKEN_SYNC = "<SYNC_SERVICE_TOKEN>";
        /// <summary>
        /// 1
        /// </summary>
        public const Int32 DEBITEUR_RELATIESOORTNUMMERID = 1;
        /// <summary>
        /// 2
        /// </summary>
        public const Int32 CONTROLEADRES_RELATIESOORTNUMMERID = 2;
        /// <summary>
        /// 3
        /// </summary>
        public const Int32 LEVERANCIER_RELATIESOORTNUMMERID = 3;

        /// <summary>
        /// Standaardwaarde in tabel stamtabelKeuringsResultaat
        /// </summary>
        public const Int32 REPARATIE_STATUS_IN_REPARATIE = 2;
        /// <summary>
        /// Standaardwaarde in tabel stamtabelKeuringsResultaat
        /// </summary>
        public const Int32 REPARATIE_STATUS_NVT = 1;
        /// <summary>
        /// Standaardwaarde in tabel stamtabelKeuringsResultaat
        /// </summary>
        public const Int32 REPARATIE_STATUS_RETOUR_KLANT = 3;
        /// <summary>
        /// Standaardwaarde in tabel stamtabelKeuringsResultaat
        /// </summary>
        public const Int32 REPARATIE_STATUS_VERVANGEN = 4;

        /// <summary>
        /// "Categorie"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_CATEGORIE = "Categorie";
        /// <summary>
        /// "Soort"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_SOORT = "Soort";
        /// <summary>
        /// "Merk"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_MERK = "Merk";
        /// <summary>
        /// "Type"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_TYPE = "Type";
        /// <summary>
        /// "Subcategorie1"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_SUBCATEGORIE1 = "Subcategorie1";
        /// <summary>
        /// "Subcategorie2"
        /// </summary>
        /// <remarks>
        /// Standaardwaarde in tabel kenmerkGroep
        /// </remarks>
        public const String KENMERKGROEP_SUBCATEGORIE2 = "Subcategorie2";

        /// <summary>
        /// Configuration keys looked up by name. Changing a string breaks the match with the stored
        /// setting.
        /// </summary>
        public const String ENABLE_VERVOLGACTIE_IN_CART = "configEnableVervolgActieInCart";
        public const String ENABLE_VERVOLGACTIE_IN_SERVICEORDER = "configEnableVervolgActieInServiceOrder";

        /// <summary>
        /// "StateFilter"
        /// </summary>
        public const String cStateFilterKey = "StateFilter";
        /// <summary>
        /// "SearchFilter"
        /// </summary>
        public const String cSearchFilterKey = "SearchFilter";
        /// <summary>
        /// "TEMP-{0}-{1}"
        /// </summary>
        public const String cTempArticleFormat = "TEMP-{0}-{1}";

        /// <summary>
        /// "jpg"
        /// </summary>
        public const String PHOTOFILEEXTENSION = "jpg";

        /// <summary>
        /// "Heldere" statusomschrijving
        /// </summary>
        public const String SERVICE_ORDER_STATUS_0 = "Niet gestart";
        /// <summary>
        /// "Heldere" statusomschrijving
        /// </summary>
        public const String SERVICE_ORDER_STATUS_1 = "Wordt uitgevoerd";
        /// <summary>
        /// "Heldere" statusomschrijving
        /// </summary>
        public const String SERVICE_ORDER_STATUS_2 = "Verwerkt";
        /// <summary>
        /// "Geen"
        /// </summary>
        public const String KEURINGSRESULTAAT_ACTIE_GEEN = "Geen";

        /// <summary>
        /// "37A9DE0E-C7CD-DD11-83AA-0013216BF032"
        /// </summary>
        /// <remarks>
        /// Hoogste id Service-ticket (op deze ligt FK constraint).
        /// </remarks>
        public const string cServiceTicketParentId = "37A9DE0E-C7CD-DD11-83AA-0013216BF032";
        /// <summary>
        /// "99221831-C7CD-DD11-83AA-0013216BF032"
        /// </summary>
        public const string cServiceInspectionTicket = "99221831-C7CD-DD11-83AA-0013216BF032";
        /// <summary>
        /// "D179403A-C7CD-DD11-83AA-0013216BF032"
        /// </summary>
        public const string cServiceRepairTicket = "D179403A-C7CD-DD11-83AA-0013216BF032";
        /// <summary>
        /// "692A6344-C7CD-DD11-83AA-0013216BF032"
        /// </summary>
        public const string cServiceDeliveryTicket = "692A6344-C7CD-DD11-83AA-0013216BF032";
        /// <summary>
        /// "97E31CEE-30C9-DE11-9F71-0013216BF032"
        /// </summary>
        public const string cServiceUrgencyTicket = "97E31CEE-30C9-DE11-9F71-0013216BF032";
        /// <summary>
        /// "68ADA61C-13F1-41EA-AB67-69040FC0B199"
        /// </summary>
        public const string cServicePerformQuotationTicket = "68ADA61C-13F1-41EA-AB67-69040FC0B199";

        /// <summary>
        /// "PR"
        /// </summary>
        public const String RFID_TAG_IS_PROJECT = "PR";
        /// <summary>
        /// "AR"
        /// </summary>
        public const String RFID_TAG_IS_ARTIKEL = "AR";
        /// <summary>
        /// "PH"
        /// </summary>
        public const String RFID_TAG_IS_PASHOUDER = "PH";
        /// <summary>
        /// ""
        /// </summary>
        public const String RFID_TAG_IS_KEURINGSOBJECT = "";

        /// <summary>
        /// "Documentbeheer"
        /// </summary>
        public const String FOLDER_DOCUMENTBEHEER = "Documentbeheer";
        /// <summary>
        /// "Sjablonen"
        /// </summary>
        public const String FOLDER_SJABLONEN = "Sjablonen";
        /// <summary>
        /// "Foto - KeuringsObjecten"
        /// </summary>
        public const String FOLDER_KEURINGSOBJECT = "Foto - KeuringsObjecten";
        /// <summary>
        /// "Foto - Annotationmaps"
        /// </summary>
        /// <remarks>
        /// Niet hardcoded gebruiken, maar via DocumentBehTable.GetPicturesFolder.
        /// </remarks>
        public const String FOLDER_ANNOTATION_MAP = "Foto - Annotationmaps";
        /// <summary>
        /// "Foto - KeuringsResultaat"
        /// </summary>
        public const String FOLDER_KEURINGSRESULTAAT = "Foto - KeuringsResultaat";
        /// <summary>
        /// "PDF - KeuringsResultaat"
        /// </summary>
        public const String FOLDER_KEURINGSRESULTAAT_PDF = "PDF - KeuringsResultaat";
        /// <summary>
        /// "Offertes"
        /// </summary>
        public const String FOLDER_OFFERTES = "Offertes";
        /// <summary>
        /// "Correspondentie"
        /// </summary>
        public const String FOLDER_CORRESPONDENTIE = "Correspondentie";
        /// <summary>
        /// "Contracten"
        /// </summary>
        public const String FOLDER_CONTRACTEN = "Contracten";
        /// <summary>
        /// "Certificaten"
        /// </summary>
        public const String FOLDER_CERTIFICATEN = "Certificaten";
        /// <summary>
        /// "Facturen"
        /// </summary>
        public const String FOLDER_FACTUREN = "Facturen";

        /// <summary>
        /// "Documentatie - KeuringsObjecten"
        /// </summary>
        public const String FOLDER_KEURINGSOBJECT_DOCUMENTATIE = "Documentatie - KeuringsObjecten";
        /// <summary>
        /// "Docs"
        /// </summary>
        public const String FOLDER_DOCS = "Docs";
        /// <summary>
        /// "DocsGeenRelatie"
        /// </summary>
        public const String FOLDER_DOCS_GEENRELATIE = "DocsGeenRelatie";
        /// <summary>
        /// "DocsTemp"
        /// </summary>
        public const String FOLDER_DOCS_TEMP = "DocsTemp";
        /// <summary>
        /// "Scan"
        /// </summary>
        public const String FOLDER_DOCS_SCAN = "Scan";

        /// <summary>
        /// "\uF00C"
        /// </summary>
        public const String OKIcon = "\uF00C";
        /// <summary>
        /// "\uF00D"
        /// </summary>
        public const String ErrorIcon = "\uF00D";
        /// <summary>
        /// "\uF111"
        /// </summary>
        public const String NVTIcon = "\uF111";
        /// <summary>
        /// "\uF067"
        /// </summary>
        public const String AddIcon = "\uF067";
        /// <summary>
        /// "\uF128"
        /// </summary>
        public const String UnknownIcon = "\uF128";

        /// <summary>
        /// "LoopLijstToPdf"
        /// </summary>
        public const string cLoopLijstToPdfSettingName = "LoopLijstToPdf";
        /// <summary>
        /// "ServiceOrderToPdf"
        /// </summary>
        public const string cServiceOrderToPdfSettingName = "ServiceOrderToPdf";
        /// <summary>
        /// "ServiceOrderAanmaken"
        /// </summary>
        public const string cCreateServiceOrderSettingName = "ServiceOrderAanmaken";
        /// <summary>
        /// "PrintLabelServicebon"
        /// </summary>
        public const string cPrintLabelServicebonSettingName = "PrintLabelServicebon";
        /// <summary>
        /// "configSyncableDocumentTypes"
        /// </summary>
        public const string cSyncableDocumentTypesSettingName = "configSyncableDocumentTypes";
        /// <summary>
        /// "configUseCheckboxCertificateOnServiceOrder"
        /// </summary>
        public const string cConfigUseCheckboxCertificateOnServiceOrder = "configUseCheckboxCertificateOnServiceOrder";
        /// <summary>
        /// "checkRelationEmailOnServiceOrderSignOff"
        /// </summary>
        public const string cCheckRelationEmailOnServiceOrderSignOff = "checkRelationEmailOnServiceOrderSignOff";

        /// <summary>
        /// "configBlockInspectionsBasedOnCharacteristics"
        /// </summary>
        public const string cPdaOptionBlockInspectionsBasedOnCharacteristics = "configBlockInspectionsBasedOnCharacteristics";
        /// <summary>
        /// "configScanArticleForCharacteristics"
        /// </summary>
        public const string cPdaOptionScanArticleForCharacteristics = "configScanArticleForCharacteristics";
        /// <summary>
        /// "configOpenOrderWhenObjectsInspected"
        /// </summary>
        public const string cPdaOptionOpenOrderWhenObjectsInspected = "configOpenOrderWhenObjectsInspected";
        /// <summary>
        /// "configForceSignoffOrder"
        /// </summary>
        public const string cPdaOptionForceSignoffOrder = "configForceSignoffOrder";
        /// <summary>
        /// "configForceScanNewObjectNumber"
        /// </summary>
        public const string cPdaOptionForceScanNewObjectNumber = "configForceScanNewObjectNumber";
        /// <summary>
        /// "configLockOrderAfterSignoff"
        /// </summary>
        public const string cPdaOptionLockOrderAfterSignoff = "configLockOrderAfterSignoff";
        /// <summary>
        /// "configOrderTypesBestelbon"
        /// </summary>
        public const string cPdaOptionBestelbonSetting = "configOrderTypesBestelbon";
        /// <summary>
        /// "configFilterVervolgActiesStatusNieuwGeleverd"
        /// </summary>
        public const string cPdaOptionFilterVervolgActiesStatusNieuwGeleverd = "configFilterVervolgActiesStatusNieuwGeleverd";
        /// <summary>
        /// "configShowGroundPlan"
        /// </summary>
        public const string cPdaOptionShowGroundPlan = "configShowGroundPlan";

        /// <summary>
        /// "TornevelSyncUrl"
        /// </summary>
        /// <remarks>
        /// Niet beschikbaar als Configurator PDA Optie.
        /// </remarks>
        public const string cPdaSyncUrl = "TornevelSyncUrl";

        /// <summary>
        /// "MechanicId"
        /// </summary>
        /// <remarks>
        /// Alle monteurs hebben dezelfde gebruikersnaam, dus implementatie werkt niet.
        /// </remarks>
        public const string cMechanicId = "MechanicId";
        #endregion

        /// <summary>
        /// These two flags select the texts of the KEURINGSRESULTAAT_STATUS_* properties below, and
        /// those texts are evaluated on every read. With Goedgekeurd set the texts are
        /// "Goedgekeurd..." and "Afgekeurd". With only Afgekeurd set they are "Onderhouden..." and
        /// "Afgekeurd". With neither set they are "Onderhouden..." and "Niet gebruiksklaar".
        /// </summary>
        public static bool StatusOmschrKeuringIsGoedgekeurd { get; set; }
        /// <summary>
        /// Affects only KEURINGSRESULTAAT_STATUS_FOUT. Goedgekeurd alone already switches that text
        /// to "Afgekeurd".
        /// </summary>
        public static bool StatusOmschrKeuringIsAfgekeurd { get; set; }

        #region properties
        /// <summary>
        /// Testhaken/statusomschrijving instelbaar via Conmobil
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_GOED { get => StatusOmschrKeuringIsGoedgekeurd ? "Goedgekeurd" : "Onderhouden"; }

        /// <summary>
        /// Testhaken/statusomschrijving instelbaar via Conmobil
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_FOUT { get => (StatusOmschrKeuringIsGoedgekeurd || StatusOmschrKeuringIsAfgekeurd) ? "Afgekeurd" : "Niet gebruiksklaar"; }

        /// <summary>
        /// Testhaken/statusomschrijving instelbaar via Conmobil
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_GOED_ADVIES_REPARATIE { get => StatusOmschrKeuringIsGoedgekeurd ? "Goedgekeurd met advies tot reparatie" : "Onderhouden met advies tot reparatie"; }

        /// <summary>
        /// Testhaken/statusomschrijving instelbaar via Conmobil
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_GOED_ADVIES_VERVANGING { get => StatusOmschrKeuringIsGoedgekeurd ? "Goedgekeurd met advies tot vervanging" : "Onderhouden met advies tot vervanging"; }

        /// <summary>
        /// "N.V.T."
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_NVT { get => "N.V.T."; }

        /// <summary>
        /// "Nieuw geleverd"
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_NIEUWGELEVERD { get => "Nieuw geleverd"; }

        /// <summary>
        /// "Nieuw geleverd SW"
        /// </summary>
        public static string KEURINGSRESULTAAT_STATUS_NIEUWGELEVERD_SERVICEWISSEL { get => "Nieuw geleverd SW"; }


        /// <summary>
        /// Fixed record ids compared against data from the back office. Guid parsing ignores letter
        /// case, so mixed-case literals here are equivalent.
        /// </summary>
        public static System.Guid VERVOLGAKTIE_GEEN = new System.Guid("27562d8e-472e-de11-8ee4-0013216bf032");
        public static System.Guid VERVOLGAKTIE_REPARATIE = new System.Guid("c39f6b98-472e-de11-8ee4-0013216bf032");
        public static System.Guid VERVOLGAKTIE_OFFERTE = new System.Guid("7ddfd1a0-472e-de11-8ee4-0013216bf032");
        public static System.Guid VERVOLGAKTIE_KLANTWILNIET = new System.Guid("9c0112a7-472e-de11-8ee4-0013216bf032");

        /// <summary>
        /// These two ids differ only in their first byte and must stay distinct entries.
        /// </summary>
        public static System.Guid VERVOLGAKTIE_REVISIE = new System.Guid("89a091eb-41d0-de11-a2dc-0013216bf032");
        public static System.Guid VERVOLGAKTIE_ONDERHOUD = new System.Guid("8aa091eb-41d0-de11-a2dc-0013216bf032");

        /// <summary>
        /// Further follow-up action ids. Each field names one fixed record, and the ids are not
        /// ordered in any way the code relies on.
        /// </summary>
        public static System.Guid VERVOLGAKTIE_VERVANGEN = new System.Guid("5392c4f6-41d0-de11-a2dc-0013216bf032");
        public static System.Guid VERVOLGAKTIE_NAARHISTORIE = new System.Guid("3f41971b-b301-df11-a8c1-005056c00008");
        public static System.Guid VERVOLGAKTIE_MOETNOGVERVANGENWORDEN = new System.Guid("a15e9d64-b601-df11-a8c1-005056c00008");
        public static System.Guid VERVOLGAKTIE_ACTIELIGTBIJKLANT = new System.Guid("0031e9e0-8688-e111-be57-edaf864498af");
        public static System.Guid VERVOLGAKTIE_SERVICEWISSEL = new System.Guid("825B8C39-7256-E311-9100-8EBBC18291B4");
        public static System.Guid VERVOLGAKTIE_SERVICEWISSEL_BEST_BLUSSER = new System.Guid("2a907d2e-2def-41e0-b649-ab41b7777120");

        /// <summary>
        /// Module ids. Several, such as MODULE_FACTURATIE and MODULE_VOORRAADBEHEER, differ in a
        /// single byte, so copy them exactly.
        /// </summary>
        public static System.Guid MODULE_IN_UITLENEN = new System.Guid("0e50b73c-b567-de11-8694-0013216bf032");
        public static System.Guid MODULE_BARCODE_RFID = new System.Guid("11429ab0-951f-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_FACTURATIE = new System.Guid("81f40ece-951f-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_VOORRAADBEHEER = new System.Guid("82f40ece-951f-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_MANAGEMENT = new System.Guid("61f8d13f-2a24-de11-8ee4-0013216bf032");

        /// <summary>
        /// Three consecutive ids that differ only in the first byte. Each one stands for a separate
        /// module.
        /// </summary>
        public static System.Guid MODULE_BESTELLEN = new System.Guid("44d853d0-f548-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_PROJECTEN = new System.Guid("45d853d0-f548-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_MATERIAAL_BOEKEN = new System.Guid("46d853d0-f548-de11-8ee4-0013216bf032");
        public static System.Guid MODULE_INSPECTIE_ARBEIDSMIDDELEN = new System.Guid("6c08017b-c014-df11-a8c1-005056c00008");
        public static System.Guid MODULE_CONTROLERONDE_LOPEN = new System.Guid("d424511b-c614-df11-a8c1-005056c00008");
        public static System.Guid MODULE_TRACEABILITY_LICHTBOEIEN_SPARREN = new System.Guid("E48191D5-2CD8-DF11-9187-005056C00008");
        public static System.Guid MODULE_LEZEN_SCHRIJVEN_RFID_TAGS = new System.Guid("CBE41FCF-5728-E011-A563-005056C00008");

        /// <summary>
        /// Document type ids. Every id that should resolve to a name must also be listed in
        /// DOCBEHEER_SOORTEN.
        /// </summary>
        public static System.Guid DOCBEHEER_SOORT_BESTELLING = new System.Guid("73473bfa-86b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_CONTRACT = new System.Guid("74473bfa-86b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_FACTUUR = new System.Guid("25417802-87b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_OFFERTE = new System.Guid("c603ff08-87b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_SERVICEORDER = new System.Guid("c703ff08-87b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_LOOPLIJST = new System.Guid("35733e54-87b7-df11-a2c4-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_NOTULE = new System.Guid("c2a80773-06bc-df11-b8fd-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_NOGVERWERKEN = new System.Guid("c3a80773-06bc-df11-b8fd-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_DOCUMENT = new System.Guid("52aef9ae-06bc-df11-b8fd-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_FOTO = new System.Guid("fbca69b5-06bc-df11-b8fd-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_KEURINGSRAPPORT = new System.Guid("408f18af-2cbf-df11-9e58-005056c00008");
        public static System.Guid DOCBEHEER_SOORT_EMAIL = new System.Guid("4ee23ff2-4776-e011-a49f-cc52af057c6f");
        public static System.Guid DOCBEHEER_SOORT_OPDRACHTBON = new System.Guid("cf46d0af-78b3-e011-809d-0013216bf032");
        public static System.Guid DOCBEHEER_SOORT_BEGROTING = new System.Guid("a5465ffc-6071-e411-82ae-00155d3be704");
        public static System.Guid DOCBEHEER_SOORT_CERTIFICAAT = new System.Guid("21efbb36-4b1c-e311-89f9-000c2968cd29");
        public static System.Guid DOCBEHEER_SOORT_PRESENTIELIJST = new System.Guid("c99c8577-9e6c-47a3-9cb9-766d5adfaa1d");
        public static System.Guid DOCBEHEER_SOORT_WERKINSTRUCTIE = new System.Guid("770B6601-2FA6-E411-82D0-00155D3BE704");
        public static System.Guid DOCBEHEER_SOORT_SERVICEVOORSCHRIFTEN = new System.Guid("13483c05-9c5d-e311-ae64-e4190623e0a6");
        public static System.Guid DOCBEHEER_SOORT_NENNORMEN = new System.Guid("e3e3066a-5da1-4562-8ccb-7c1c2ce00ccf");
        public static System.Guid DOCBEHEER_SOORT_HANDLEIDING = new System.Guid("a84123fd-9b5d-e311-ae64-e4190623e0a6");

        /// <summary>
        /// Static fields are initialised in textual order, so this dictionary must stay below the
        /// Guid fields it uses. If it moved above them, every key would be Guid.Empty and the
        /// second entry would throw as a duplicate during type initialisation. The keys are copied
        /// when the class loads, so later assignments to the Guid fields do not change this map.
        /// DOCBEHEER_SOORT_LOOPLIJST is not a key here, so looking it up finds no entry. The value
        /// is the field name, produced by nameof, not a display text.
        /// </summary>
        public static readonly Dictionary<System.Guid, string> DOCBEHEER_SOORTEN = new Dictionary<System.Guid, string>()
        {
            { DOCBEHEER_SOORT_BESTELLING, nameof(DOCBEHEER_SOORT_BESTELLING) },
            { DOCBEHEER_SOORT_CONTRACT, nameof(DOCBEHEER_SOORT_CONTRACT) },
            { DOCBEHEER_SOORT_FACTUUR, nameof(DOCBEHEER_SOORT_FACTUUR) },
            { DOCBEHEER_SOORT_OFFERTE, nameof(DOCBEHEER_SOORT_OFFERTE) },
            { DOCBEHEER_SOORT_SERVICEORDER, nameof(DOCBEHEER_SOORT_SERVICEORDER) },
            { DOCBEHEER_SOORT_NOTULE, nameof(DOCBEHEER_SOORT_NOTULE) },
            { DOCBEHEER_SOORT_NOGVERWERKEN, nameof(DOCBEHEER_SOORT_NOGVERWERKEN) },
            { DOCBEHEER_SOORT_DOCUMENT, nameof(DOCBEHEER_SOORT_DOCUMENT) },
            { DOCBEHEER_SOORT_FOTO, nameof(DOCBEHEER_SOORT_FOTO) },
            { DOCBEHEER_SOORT_KEURINGSRAPPORT, nameof(DOCBEHEER_SOORT_KEURINGSRAPPORT) },
            { DOCBEHEER_SOORT_EMAIL, nameof(DOCBEHEER_SOORT_EMAIL) },
            { DOCBEHEER_SOORT_OPDRACHTBON, nameof(DOCBEHEER_SOORT_OPDRACHTBON) },
            { DOCBEHEER_SOORT_BEGROTING, nameof(DOCBEHEER_SOORT_BEGROTING) },
            { DOCBEHEER_SOORT_CERTIFICAAT, nameof(DOCBEHEER_SOORT_CERTIFICAAT) },
            { DOCBEHEER_SOORT_PRESENTIELIJST, nameof(DOCBEHEER_SOORT_PRESENTIELIJST) },
            { DOCBEHEER_SOORT_WERKINSTRUCTIE, nameof(DOCBEHEER_SOORT_WERKINSTRUCTIE) },
            { DOCBEHEER_SOORT_SERVICEVOORSCHRIFTEN, nameof(DOCBEHEER_SOORT_SERVICEVOORSCHRIFTEN) },
            { DOCBEHEER_SOORT_NENNORMEN, nameof(DOCBEHEER_SOORT_NENNORMEN) },
            { DOCBEHEER_SOORT_HANDLEIDING, nameof(DOCBEHEER_SOORT_HANDLEIDING) }
        };

        /// <summary>
        /// Deze dictionary bevat alle tables die hun primary key een 'normale' naam hebben.
        /// Bijvoorbeeld de table "locatie" heeft als primary key "Id", en appsetting heeft als primary key "AppSettingId"
        /// </summary>
        public static readonly Dictionary<string, string> DeletionTableMapping = new Dictionary<string, string>()
        {
            { "ServiceOrderKeuringsObjectCategorie", "Id" },
            { "bomKenmerk", "BomKenmerkId" },
            { "bomItemListAction", "BomItemListActionId" },
            { "bomItemList", "BomItemListId" },
            { "afspraakDatum", "AfspraakDatumId" },
            { "afspraak", "AfspraakId" },
            { "artikelSamenGesteldProduct", "Id" },
            { "stamtabelKeuringsResultaatWerkzaamheden", "werkzaamhedenId" }
        };

        /// <summary>
        /// Values are explicit, so persisted numbers stay stable. Renumbering would make stored
        /// settings point at other options.
        /// </summary>
        public enum SettingPropertyName
        {
            /// <summary>
            /// 0 is a real setting here, so default(SettingPropertyName) is
            /// UITLEEN_MUTATIES_OPSLAAN, not "no setting".
            /// </summary>
            UITLEEN_MUTATIES_OPSLAAN = 0,
            SERVICEORDERS_AANTALDAGEN_ZICHTBAAR = 1,
            SCHERM_SOBONOVERZICHT_ALLEEN_PLANLIJST_TONEN = 2,
            SYNC_IN_BG_EVERY_X_MINUTES = 3,
            MODULE_MATERIAALBEHEER = 4,
            MODULE_BESTELLEN = 5,
            USER_INACTIVITY_DELAY = 6,

            RFID_ALLEEN_LEZEN = 7,

            /// <summary>
            /// Values 8 to 12 are repeated in TornevelModules. A cast between the two enums only lines
            /// up while these numbers match.
            /// </summary>
            MODULE_INSPECTIEOBJECTEN = 8,
            MODULE_SERVICEBONNEN = 9,
            MODULE_TIJDREGISTRATIE = 10,
            MODULE_PLAATSBEPALING = 11,
            MODULE_RFID = 12,
            TOON_VRAAG_AFVOERKOSTEN = 13,
            WIJZIGEN_KEURINGSDETAILS = 14,
            TOON_VRAAG_STANDAARDONDERDELEN_VERWIJDEREN = 15,
            TOON_VRAAG_ARTIKELSCHERM_CHECKLIST_ACTIE = 16,
            GEBRUIK_ARTIKELLIJST_STUKLIJST = 17,
            TOON_ARTIKEL_IN_MANDJE_ALLEEN_HUIDIGE_DAG = 18,
            DOORLENEN_GEBRUIKEN = 19,
            /// <summary>
            /// Matches TornevelModules.MODULE_KILOMETERSREGISTREREN = 20 under a different name.
            /// </summary>
            KILOMETERS_REGISTREREN = 20,
            REISTIJD_MINIMUM = 21,
            PLANLIJST_DEFAULT = 22,
            CAMERA_UITGEBREID = 23,
            GPS_LOG_INTERVAL = 24,
            SYSTEEM_TIJD_AUTO_UPDATE = 25,
            CHECK_AANTAL_GEPL_IS_AANTAL_GEC = 26,
            LAST_SYNC_HOURS = 27,
            CALENDER_WEBUPDATE = 28,
            MODULE_VOORRAADBEHEER = 29,
            CHAT_USE = 30,
            CHAT_INTERVAL = 31,

            /// <summary>
            /// The names the result screen reads these settings under.
            /// </summary>
            DefaultConfirmActionInOk = TOON_VRAAG_AFVOERKOSTEN,
            DisplayConfirmDialogInOkServiceorder = TOON_VRAAG_STANDAARDONDERDELEN_VERWIJDEREN,
            VisibilityAfvoerkosten = TOON_VRAAG_ARTIKELSCHERM_CHECKLIST_ACTIE,
            ShowBOMItemsOnWrongInspectionAfterConfirm = GEBRUIK_ARTIKELLIJST_STUKLIJST,
            /// <summary>
            /// Opens the article screen as soon as a follow-up action is chosen.
            /// </summary>
            ArtikelSelectieverplicht = 32
        }

        /// <summary>
        /// A subset of SettingPropertyName, with the same numbers reused, so it can be cast to and
        /// from that enum.
        /// </summary>
        public enum TornevelModules
        {
            /// <summary>
            /// Keep these numbers equal to the matching SettingPropertyName members.
            /// </summary>
            MODULE_INSPECTIEOBJECTEN = 8,
            MODULE_SERVICEBONNEN = 9,
            MODULE_TIJDREGISTRATIE = 10,
            MODULE_PLAATSBEPALING = 11,
            MODULE_RFID = 12,
            MODULE_KILOMETERSREGISTREREN = 20,

            /// <summary>
            /// The names the screens check the modules under.
            /// </summary>
            TimeRegistration = MODULE_TIJDREGISTRATIE,
            WorkShiftRegistration = MODULE_TIJDREGISTRATIE,
            TimetableGeneral = MODULE_TIJDREGISTRATIE,
            GpsRegistration = MODULE_PLAATSBEPALING,
            TimeRegistrationLocationUpdates = MODULE_PLAATSBEPALING,
            DriveRegistration = MODULE_KILOMETERSREGISTREREN,
            UseDriveRegistration = MODULE_KILOMETERSREGISTREREN,
            /// <summary>
            /// The timetable asks for the odometer under this name.
            /// </summary>
            Beheergroepen = MODULE_KILOMETERSREGISTREREN,
            /// <summary>
            /// Not in SettingPropertyName; 33 is free there.
            /// </summary>
            Facturatie = 33
        }

        #region enums

        /// <summary>
        /// Statussen keuringsobject.
        /// </summary>
        public enum KeuringsStatus
        {
            /// <summary>
            /// Values step by ten, leaving room in between. 41 and 51 are variants of 40 and 50.
            /// Renumbering would change the meaning of stored statuses.
            /// </summary>
            Geen = 0,
            Onderhouden = 10,
            NietGebruiksklaar = 20,
            NVT = 30,
            NieuwGeleverd = 40,
            NieuwGeleverdServiceWissel = 41,
            OnderhoudenMetAdviesTotRep = 50,
            OnderhoudenMetAdviesTotVerv = 51,

            /// <summary>
            /// The names the screens and services use for the statuses above. The checklist items
            /// share 10, 20 and 30 (see ChecklistItemStatus).
            /// </summary>
            NoInspection = Geen,
            NotChecked = Geen,
            NotSet = Geen,
            NonSet = Geen,
            Blank = Geen,
            New = Geen,
            NietVerwerkt = Geen,
            Begonnen = Geen,
            Niet_Voltooid = Geen,
            Ok = Onderhouden,
            Goed = Onderhouden,
            Goedgekeurd = Onderhouden,
            Approved = Onderhouden,
            Keuring = Onderhouden,
            Defect = NietGebruiksklaar,
            Afgekeurd = NietGebruiksklaar,
            Rejected = NietGebruiksklaar,
            NotReadyForUse = NietGebruiksklaar,
            Controle = NietGebruiksklaar,
            NotApplicable = NVT,
            Unknown = NVT,
            Delivered = NieuwGeleverd,
            Replaced = NieuwGeleverd,
            OffEquipment = NieuwGeleverd,
            NieuwGeleverdServicewissel = NieuwGeleverdServiceWissel,
            NotSupported = NieuwGeleverdServiceWissel,
            Advies = OnderhoudenMetAdviesTotRep,
            GoodAfterMeasures = OnderhoudenMetAdviesTotRep,
            PartialDefect = OnderhoudenMetAdviesTotVerv,

            /// <summary>
            /// Statuses with no counterpart above, numbered in the same scheme.
            /// </summary>
            KeuringAfgekeurd4OverigereRedenen = 21,
            NewDirect = 42,
            DeliveredWithDefects = 43,
            Voltooid = 60,
            Niet_aangetroffen = 70,
            Samengevoegd = 80,
            Afgekeurde_samenvoeging = 81,
            Geblokkeerd = 90,
            Blokkade = Geblokkeerd,
            Uitgedrukt = 100,
            NogNietKeurbaar = 110,
        }

        /// <summary>
        /// Werkelijke waarde, vb bij keurenKeuringsObject.
        /// </summary>
        public enum ChecklistItemStatus
        {
            /// <summary>
            /// No member has value 0, so default(ChecklistItemStatus) is not a named status.
            /// </summary>
            OK = 10,
            FOUT = 20,
            SYNTAXFOUT = 30,

            /// <summary>
            /// The names the checklist screen uses; an unreadable answer counts as incomplete.
            /// </summary>
            Afkeur = FOUT,
            Onvolledig = SYNTAXFOUT,
            NietVanToepassing = 40,
        }

        /// <summary>
        /// Values EVENT_APPOINTMENT_EVENT_TYPE_ENUM.
        /// </summary>
        public enum TypeKeuring
        {
            /// <summary>
            /// Starts at 1, so 0 does not name a keuring type.
            /// </summary>
            NieuweKeuring = 1,
            NVTKeuring = 2,
            NieuwGeleverd = 3,
            NieuwGeleverdServiceWissel = 4
        }

        /// <summary>
        /// Starts at 1, and default(KeuringsType) is not a defined member.
        /// </summary>
        public enum KeuringsType
        {
            Keuringsresultaat = 1,
            ServiceOnderhoud = 2,
            Calibratie = 3,
            TestRapport = 4,
            HerstelKeuring = 5,

            /// <summary>
            /// The names the services use: a normal inspection is type 1, the check after a
            /// repair is the re-inspection.
            /// </summary>
            Keuring = Keuringsresultaat,
            NormaleKeuring = Keuringsresultaat,
            Inspection = Keuringsresultaat,
            Controle = HerstelKeuring,
            Juryaudit = 6
        }

        /// <summary>
        /// Waarde KEUZE_LIJST_GROEP_KEY_ENUM (oude code), meervoud bij FacturatieArtikelTable.
        /// </summary>
        public enum KeuzeLijstGroep : short
        {
            /// <remarks>
            /// Bij losse keuringen is da 1003.
            /// </remarks>
            KeuringsResultaatStatus = 1000,
            /// <summary>
            /// Backed by short. The numbers have gaps (1007 and 1010 to 1022 are not listed), so do
            /// not assume the range is contiguous.
            /// </summary>
            FactuurVerzendStatus = 1001,
            Inhoud = 1002,
            Eenheid = 1003,
            TypeAccu = 1004,
            TypeLamp = 1005,
            /// <remarks>
            /// Bij artikel soort, UI toont subcategorie.
            /// </remarks>
            Pictogram = 1006,
            /// <summary>
            /// 1007 is skipped. Do not fill the gap with a new meaning without checking the stored
            /// data.
            /// </summary>
            RijksTypeKeur = 1008,
            TypeKlant = 1009,
            ProductLine = 1023,
            QualityCode = 1029,
            CustomerSegmentation = 1030
        }

        /// <summary>
        /// Waarden REPORT_ENTITY_ENUM (oude code).
        /// </summary>
        public enum PartRequestType : short
        {
            /// <summary>
            /// Backed by short. The tens group related request kinds, with 31 and 45 as variants of
            /// 30 and 40.
            /// </summary>
            NogLeveren = 20,
            Bestellen = 30,
            BestellenMonteur = 31,
            OfferteUitvoeren = 40,
            OfferteAanvraag = 45
        }

        /// <summary>
        /// Filtering op keuringsobjectlijsten.
        /// </summary>
        public enum KeuringsObjectFilterType
        {
            /// <summary>
            /// Values are implicit: None is 0 and PreviousNextAction is 10. Inserting or reordering
            /// members shifts every later number.
            /// </summary>
            None,
            ServiceOrder,
            NextAction,
            Status,
            Location,
            All,
            Categories,
            ToInspect,
            Inspected,
            PreviousStatus,
            PreviousNextAction
        }

        /// <summary>
        /// Starts at 1, so 0 is not a valid drive type.
        /// </summary>
        public enum DriveType
        {
            Zakelijk = 1,
            Prive = 2,
            Privé = Prive,
        }

        /// <summary>Geeft alle gekende actietypes die binnen ConnectorConfig mogelijk zijn weer ~ andere spelling dan in AppSetting (zie cLoopLijstToPdfSettingName)</summary>
        public enum ConnectorConfigActionTypes
        {
            /// <summary>
            /// "PrintLabelServicebon"
            /// Laat toe om een servicebon af te printen nadat van alle keuringsobjecten in een Order de keuring uitgevoerd werd.
            /// </summary>
            PrintLabelServicebon = 307,

            /// <summary>
            /// "ServiceOrderToPdf"
            /// Laat toe om een mooi opgemaakte versie van servicebon te bekomen.
            /// </summary>
            ServiceOrderNaarPdf = 315,

            /// <summary>
            /// "LoopLijstToPdf"
            /// Laat toe om een mooi opgemaakte versie van looplijst te bekomen.
            /// </summary>
            LooplijstNaarPdf = 316,

            /// <summary>
            /// "ServiceOrderAanmaken"
            /// Laat toe om een nieuwe order automatisch aan te maken wanneer een keuring niet op status tijdens werking wordt afgesloten.
            /// </summary>
            ServiceOrderAanmaken = 317
        }
        

        /// <summary>
        /// Values for DEVICE_TYPE_ENUM.
        /// </summary>
        public enum MobileDeviceType
        {
            /// <summary>
            /// Starts at 1. Every device other than this model maps to Anders.
            /// </summary>
            NautizX5 = 1,
            Anders = 2
        }

        public enum ConnectivityType
        {
            /// <summary>Mobiel netwerk</summary>
            Mobile = 0,
            /// <summary>Wifi/Wireless lan</summary>
            Wifi = 1,
            /// <summary>Multimedia Message Service (voor MMS-mail)</summary>
            MobileMms = 2,
            /// <summary>SUPL is een open standaard voor sommige assisted GPS (A-GPS)</summary>
            MobileSupl = 3,
            /// <summary>Dial-up</summary>
            MobileDun = 4,
            /// <summary>High Priority Data voor MMS en connecties in het algemeen</summary>
            MobileHipri = 5,
            /// <summary>Breedbandsysteem voor stationaire (niet-mobiele) communicatie</summary>
            Wimax = 6,
            /// <summary>Bluetooth (standaard BT)</summary>
            Bluetooth = 7,
            /// <summary>
            /// Keeps value 8 occupied between Bluetooth and Ethernet, so the numbers after it stay
            /// in place.
            /// </summary>
            Dummy = 8,
            /// <summary>Kabel</summary>
            Ethernet = 9,
            /// <summary>Virtual Private Network</summary>
            Vpn = 17
        }

        /// <summary>
        /// Selectiestap in het kenmerkenparameterscherm.
        /// </summary>
        public enum KenmerkSelectionStep: short
        {
            /// <summary>
            /// NONE = 0 is the default before any step is chosen. The other steps follow the order
            /// category, kind, brand, type.
            /// </summary>
            NONE = 0,
            CATEGORY = 1,
            KIND = 2,
            BRAND = 3,
            TYPE = 4,

            /// <summary>
            /// The names the kenmerken screens use for the same steps.
            /// </summary>
            None = NONE,
            Categorie = CATEGORY,
            Category = CATEGORY,
            Soort = KIND,
            Kind = KIND,
            Merk = BRAND,
            Brand = BRAND,
            Type = TYPE
        }

        /// <summary>
        /// The tens group activity kinds. Order and Project share the 10 range.
        /// </summary>
        public enum WorkshiftActivityTypes
        {
            Order = 10,
            Project = 11,
            Traveltime = 20,
            TraveltimeToWork = 30
        }

        public enum SyncProcessStep
        {
            /// <summary>
            /// Only None and InitializeNetwork are explicit. The rest count on from 1, so Connect
            /// is 2 and Done is 11. Inserting a step renumbers every step after it.
            /// </summary>
            None = 0,

            InitializeNetwork = 1,

            Connect,

            SendChanges,

            RetrieveChangelog,

            ///<remarks>
            ///ServiceOrders (en alle afgeleide, deleted) worden sowieso opgehaald.
            ///</remarks>
            ///<summary>[Synchronisatie bijhouden]</summary>
            RetrieveChangedServiceOrders,

            SyncMasterData,

            ///<remarks>
            ///Wordt ook gedaan wanneer ChangedServiceorder.Count 0 is.
            ///</remarks>
            SyncServiceOrders,

            /// <summary>
            /// Comes after both data steps, so cleanup runs on the data already synced in this run.
            /// </summary>
            CleanupExistingData,

            ValidateConsistency,

            PreparingDevice,

            Done,

            /// <summary>
            /// The names the sync screen and service report under; each lights the step of the
            /// sync screen it belongs to.
            /// </summary>
            NotActive = None,
            NetworkCheck = InitializeNetwork,
            LoginCheck = Connect,
            Initialized = Connect,
            PushingLocalChanges = SendChanges,
            ComparingDataWithServer = RetrieveChangelog,
            RetrieveSyncTablesCompleted = RetrieveChangedServiceOrders,
            SyncingDataWithServer = SyncMasterData,
            MergingDataFromServerWithLocalDb = SyncServiceOrders,
            RetreiveUpdatesCompleted = SyncServiceOrders,
            CleaningUpExpiredCachedItems = CleanupExistingData,
            SynchronizeCompleted = ValidateConsistency,
            Done_InitDataBinding = PreparingDevice,
            Done_Ok = Done
        }
        #endregion

        /// <summary>
        /// Same value as cServiceDeliveryTicket, held as a Guid. The braces are accepted by the
        /// Guid parser and do not change the value.
        /// </summary>
        public static System.Guid sServiceLeveringBon = new System.Guid("{692A6344-C7CD-DD11-83AA-0013216BF032}");
        #endregion

        /// <summary>
        /// readonly only fixes the reference. The list itself can still be changed by any caller,
        /// and a change applies to every caller. Entries are two-letter country codes in upper
        /// case.
        /// </summary>
        public static readonly List<string> AllowedCountriesForMapPins = new List<string> { "NL", "BE", "DE", "FR", "LU" };
    }
    #endregion
}
