/*
 * Defines the fixed names under which the application's settings are looked up, kept as constants
 * so that every reader and writer of a setting uses the same spelling. The constants hold only
 * names, not values or defaults. The second class holds a single private nullable flag inside a
 * region for remarks and repairs.
 */
using Newtonsoft.Json;

namespace EvbeVo.v2.Shared.Common
{
    /// <summary>
    /// The string value of each constant is the key, not its identifier. Renaming a constant is
    /// harmless, but editing a string changes the key that every user of that constant asks for.
    /// </summary>
    public static class SettingsKeys
    {
        public const string SynchronisatieWebServicePath = "SynchronisatieWebServicePath";
        public const string GebruikSSL = "GebruikSSL";
        public const string GebruikIisBeveiliging = "GebruikIisBeveiliging";
        public const string IisGebruikersnaam = "IisGebruikersnaam";
        public const string IisWachtwoord = "IisWachtwoord";
        public const string KeuringsResultaatStartTab = "KeuringsResultaatStartTab";
        public const string StartPuntAfdrukken = "StartPuntAfdrukken";
        public const string StopPuntAfdrukken = "StopPuntAfdrukken";
        public const string UseRFIDReaderSocketMobile = "UseRFIDReaderSocketMobile";
        public const string UseBarcodeScannerSocketMobile = "UseBarcodeScannerSocketMobile";
        /// <summary>
        /// The key string ends in KeuringsLijst rather than KeuringsresultaatLijst, so a search for
        /// this setting in stored data must use the string, not the identifier.
        /// </summary>
        public const string PrintExtraHandelingOpKeuringsresultaatLijst = "PrintExtraHandelingOpKeuringsLijst";
        public const string PrintLogoOpRapporten = "PrintLogoOpRapporten";
        public const string ErrorsToFile = "ErrorsToFile";
        public const string UseUMTS = "UseUMTS";
        public const string ProxyGebruiken = "ProxyGebruiken";
        public const string ProxyServer = "ProxyServer";
        public const string ProxyPoort = "ProxyPoort";
        public const string ProxyInlognaam = "ProxyInlognaam";
        public const string ProxyWachtwoord = "ProxyWachtwoord";
        public const string ProxyDomein = "ProxyDomein";
        /// <summary>
        /// Labels and default values come in eight numbered keys each, from 01 to 08. Code that
        /// builds one of these keys from a bank number must pad it to two digits: bank 3 gives
        /// TagBankLabel03 and TagBank03StandaardWaarde.
        /// </summary>
        public const string TagBankLabel01 = "TagBankLabel01";
        public const string TagBankLabel02 = "TagBankLabel02";
        public const string TagBankLabel03 = "TagBankLabel03";
        public const string TagBankLabel04 = "TagBankLabel04";
        public const string TagBankLabel05 = "TagBankLabel05";
        public const string TagBankLabel06 = "TagBankLabel06";
        public const string TagBankLabel07 = "TagBankLabel07";
        public const string TagBankLabel08 = "TagBankLabel08";
        public const string TagBank01StandaardWaarde = "TagBank01StandaardWaarde";
        public const string TagBank02StandaardWaarde = "TagBank02StandaardWaarde";
        public const string TagBank03StandaardWaarde = "TagBank03StandaardWaarde";
        public const string TagBank04StandaardWaarde = "TagBank04StandaardWaarde";
        public const string TagBank05StandaardWaarde = "TagBank05StandaardWaarde";
        public const string TagBank06StandaardWaarde = "TagBank06StandaardWaarde";
        public const string TagBank07StandaardWaarde = "TagBank07StandaardWaarde";
        public const string TagBank08StandaardWaarde = "TagBank08StandaardWaarde";
        public const string ServiceAdressenSortOpmerkingMonteur = "ServiceAdressenSortOpmerkingMonteur";
        public const string RFIDuseMicrosensys = "RFIDuseMicrosensys";
        public const string useNewFormLayout = "useNewFormLayout";
        /// <summary>
        /// The key string is Compoort, which is spelled differently from the identifier comPort.
        /// </summary>
        public const string comPort = "Compoort";
        public const string currentMagazijn = "currentMagazijn";
        public const string documentBeheer = "documentBeheer";
        public const string standaardObjectenLijstDezeBon = "standaardObjectenLijstDezeBon";
        public const string itemNietWissenUitLijstNaKeuring = "itemNietWissenUitLijstNaKeuring";
        public const string ServiceOrderPrinten = "ServiceOrderPrinten";
        public const string ServiceOrderMailen = "ServiceOrderMailen";
        public const string UMTSuitschakelenNaSync = "UMTSuitschakelenNaSync";
        public const string keuringDirectOKAltijdTonen = "keuringDirectOKAltijdTonen";
        public const string GeenSObonnenTonen = "GeenSObonnenTonen";
        public const string DownloadDBvanServer = "DownloadDBvanServer";
        public const string RFIDtagIdIsBank1 = "RFIDtagIdIsBank1";
        public const string ServiceOrderToonActiviteitInPlanlijst = "ServiceOrderToonActiviteitInPlanlijst";
        public const string DatabasePath = "DatabasePath";       
    }

    /// <summary>
    /// This class declares only one private field, so nothing outside the class can read or set it.
    /// </summary>
    public static class ApplicationSettings
    {
        #region Opmerking / Herstelling
        
        /// <summary>
        /// Being bool?, the field has three states, and it is null until something assigns it.
        /// </summary>
        private static bool? _statusOmschrKeuringIsGoedgekeurd;         
        #endregion
    }
}
