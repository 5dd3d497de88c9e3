/*
 * Produces the list of SQL statements that rebuild the client database's indexes. GetIndexQueries
 * names each index together with its table and columns, asks the nested helper for a pair of
 * statements, and collects those pairs in order; running them is left to the caller. Each index is
 * dropped and then created, so running the list again replaces existing indexes with the
 * definitions listed here.
 */
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Data.Queries.Indices
{
    public class IndexQueries
    {
        public static List<string> GetIndexQueries()
        {
            var idxQueries = new List<string>();
            // These composite indexes put RelatieId first, so the same index can serve lookups by
            // relation alone as well as by relation plus the second column.
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_KeuringsObject_Nummer", "KeuringsObject", "RelatieId", "Nummmer"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_KeuringsObject_Categorie", "KeuringsObject", "RelatieId", "Categorieid"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_KeuringsObject_Active", "KeuringsObject", "RelatieId", "Actief"));

            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_StamtabelKeuringsObjectKenmerk", "StamtabelKeuringsObjectKenmerk",
                    "KenmerkId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_StamtabelKeuringsObjectKenmerk_Parent", "StamtabelKeuringsObjectKenmerk", "ParentId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_StamtabelKeuringsObjectKenmerk_KeuringsSoort", "StamtabelKeuringsObjectKenmerk", "KenmerkId", "KeuringsSoortId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_StamtabelKeuringsObjectKenmerk_History", "StamtabelKeuringsObjectKenmerk", "KenmerkId", "History"));

            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_keuzelijst", "Keuzelijst", "GroepId", "LijstId"));

            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_afspraak", "Afspraak", "AfspraakId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_afspraak_relatie", "Afspraak", "ServiceOrderId", "RelatieId"));

            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_serviceorder", "ServiceOrder", "ServiceOrderId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_serviceorder_controle", "ServiceOrder", "ControleVoltooid", "Verwerkt", "RelatieId"));
            // This index extends the three columns of ix_serviceorder_controle, in the same order,
            // with TypeBon as a fourth key column.
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_serviceorder_typebon", "ServiceOrder", "ControleVoltooid", "Verwerkt", "RelatieId", "TypeBon"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_serviceorder_nummer", "ServiceOrder", "Nummer"));

            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_AfspraakStatus", "AfspraakStatus", "AfspraakStatusId"));
            idxQueries.AddRange(IndexQueryCreator.CreateQueries("ix_AfspraakActiviteit", "AfspraakActiviteit", "AfspraakActiviteitId"));

            // The list holds 32 statements: 16 index definitions, each contributing a drop
            // followed by its create.
            return idxQueries;
        }

        /// <summary>
        /// Private nested helper, reachable only from IndexQueries, that turns one index definition
        /// into SQL text.
        /// </summary>
        private class IndexQueryCreator
        {
            /// <summary>
            /// Returns the drop and then the create. For example, ("ix_afspraak", "Afspraak",
            /// "AfspraakId") yields "DROP INDEX IF EXISTS ix_afspraak" and "CREATE INDEX IF NOT
            /// EXISTS ix_afspraak ON Afspraak (AfspraakId);".
            /// </summary>
            public static string[] CreateQueries(string indexName, string tableName, params string[] columns)
            {
                var drop = $"DROP INDEX IF EXISTS {indexName}";
                // Columns are joined with ", " in the order passed, which sets the key order of
                // the index. For example, ControleVoltooid, Verwerkt, RelatieId becomes
                // "(ControleVoltooid, Verwerkt, RelatieId)".
                var create = $"CREATE INDEX IF NOT EXISTS {indexName} ON {tableName} ({string.Join(", ", columns)});";
                return new[] { drop, create };
            }
        }
    }
}
