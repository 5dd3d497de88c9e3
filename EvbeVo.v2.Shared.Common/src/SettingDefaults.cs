/*
 * Lists default setting values as a two-column string table. Column 0 holds the setting key and
 * column 1 its default, always as text. Booleans are written as "true" or "false" and numbers as
 * digit strings, so any typed use needs parsing. An empty string marks a setting with no default
 * value.
 */
namespace EvbeVo.v2.Shared.Common
{
    public static class SettingDefaults
    {
        /// <summary>
        /// This is a public static field, so any code can replace the table or change its cells at
        /// run time. Rows are read by index, as Values[i, 0] and Values[i, 1] for i below
        /// Values.GetLength(0). In the path default, the doubled backslash in the literal is an
        /// escape, giving a single backslash in the value.
        /// </summary>
        public static string[,] Values = new string[,]
    {
        { "SynchronisatieWebServicePath", "http://127.0.0.1/CYSANOSyncService/TALNOFEN4UsyncService.asmx" },
        { "GebruikIisBeveiliging", "false" },
        { "IisGebruikersnaam", string.Empty},
        { "IisWachtwoord", string.Empty},
        { "KeuringsResultaatStartTab", "0"},
        { "StartPuntAfdrukken", "0"},
        { "StopPuntAfdrukken", "0"},
        { "UseRFIDReaderSocketMobile", "false" },
        { "UseBarcodeScannerSocketMobile", "false" },
        { "PrintLogoOpRapporten", "true" },
        { "PrintExtraHandelingOpKeuringsLijst", "true" },
        { "ErrorsToFile", "false" },
        { "UseUMTS", "false" },
        { "ProxyGebruiken", "false" },
        { "ProxyServer", string.Empty},
        { "ProxyPoort", "8080"},
        { "ProxyInlognaam", string.Empty},
        { "ProxyWachtwoord", string.Empty},
        { "ProxyDomein", string.Empty},

        { "TagBankLabel01", "Bank 1"},
        { "TagBankLabel02", "Bank 2"},
        { "TagBankLabel03", "Bank 3"},
        { "TagBankLabel04", "Bank 4"},
        { "TagBankLabel05", "Bank 5"},
        { "TagBankLabel06", "Bank 6"},
        { "TagBankLabel07", "Bank 7"},
        { "TagBankLabel08", "Bank 8"},
        { "ServiceAdressenSortOpmerkingMonteur", "false" },
        { "RFIDuseMicrosensys", "false" },
        { "useNewFormLayout", "false" },
        { "Compoort", "0"},
        { "currentMagazijn", string.Empty}, //magazijncode
        { "documentBeheer", "\\temp"},
        { "standaardObjectenLijstDezeBon", "true"},
        { "itemNietWissenUitLijstNaKeuring", "true"},
        { "ServiceOrderMailen", "false"}, //default false: of de monteur de servicebon standaard wil (op)mailen (zodat het wordt toegevoegd aan de uitgaande mails/cc.txt bestand)
        { "ServiceOrderPrinten", "false"}, //default false: of de monteur de servicebon standaard wil printen
        { "UMTSuitschakelenNaSync", "false" },
        { "keuringDirectOKAltijdTonen", "false" },

        { "TagBank01StandaardWaarde", "" },
        { "TagBank02StandaardWaarde", "" },
        { "TagBank03StandaardWaarde", "" },
        { "TagBank04StandaardWaarde", "" },
        { "TagBank05StandaardWaarde", "" },
        { "TagBank06StandaardWaarde", "" },
        { "TagBank07StandaardWaarde", "" },
        { "TagBank08StandaardWaarde", "" },

        { "GeenSObonnenTonen", "false"},

        { "GebruikSSL", "false" },
        { "DownloadDBvanServer", "true" }, //option to fetch the db data via sync.
        { "RFIDtagIdIsBank1", "false" },

        { "ServiceOrderToonActiviteitInPlanlijst", "true" },
        { "DatabasePath", "" },
    };
    }
}
