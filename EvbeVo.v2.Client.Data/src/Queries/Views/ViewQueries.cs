/*
 * Supplies the SQL that rebuilds three SQLite views over the inspection data, as an ordered list
 * of single statements. Each view is dropped and then created again, so running the list replaces
 * earlier definitions. vwExtrahandelingenUitgevoerd comes before AdditionalActionView, which joins
 * on it. The last two views are the ones PdaContext maps with ToView.
 */
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Data.Queries.Views
{
    public class ViewQueries
    {
        /// <summary>
        /// Builds a new list on every call; each string holds one statement, with CRLF and tabs
        /// only for layout, so they run one after another in list order.
        /// ServiceOrderPlannedObjectsView pairs each service order with the active, non-deleted
        /// objects in its categories that belong to the same relation. For each such object it
        /// counts that order's results whose type and status pass the listed filters.
        /// </summary>
        public List<string> GetViewQueries()
        {
            // vwExtrahandelingenUitgevoerd keeps, per object and extra action, only the newest
            // approved checklist answer on an active object: ROW_NUMBER ranks by keuringsdatum
            // descending and RNum = 1 picks the first, so two approved results for one pair yield
            // a single row with the later date. AdditionalActionView lists each active object with
            // every extra action set for its category and soort. Its frequency and repeat flag
            // come first from a debtor-specific row matched on the relation's hoofdRelatieId, then
            // from the action itself, and otherwise fall back to 0.
            return new List<string>()
            {
                "DROP VIEW IF EXISTS vwExtrahandelingenUitgevoerd",
                "CREATE VIEW IF NOT EXISTS vwExtrahandelingenUitgevoerd\r\n" +
                "AS\r\n" +
                "SELECT * FROM (\r\n" +
                "SELECT\r\n" +
                "\tk.relatieId,\r\n" +
                "\tk.keuringsobjectid,\r\n" +
                "\tch.extrahandelingId,\r\n" +
                "\tkr.keuringsdatum as Uitgevoerd,\r\n" +
                "\tch.vraag,\r\n" +
                "\tch.antwoord,\r\n" +
                "\tROW_NUMBER() OVER (PARTITION BY kr.keuringsobjectid, ch.extrahandelingId  ORDER BY keuringsdatum DESC) AS RNum\r\n" +
                "FROM keuringsResultaatChecklist ch\t\r\n" +
                "LEFT JOIN keuringsResultaat kr on kr.keuringsresultaatid = ch.keuringsresultaatid\r\n" +
                "LEFT JOIN keuringsObject k on k.keuringsobjectid = kr.keuringsobjectid\r\n" +
                "WHERE ch.antwoord = ch.antwoordGoedgekeurd\r\n" +
                "\tAND NOT ch.extrahandelingId is null AND k.actief = 1 AND ch.antwoord = ch.AntwoordGoedgekeurd\r\n" +
                "\t) Result WHERE Result.RNum = 1",
                "DROP VIEW IF EXISTS AdditionalActionView",              
                 "CREATE VIEW IF NOT EXISTS AdditionalActionView\r\n" +
                 "AS\r\n" +
                 "SELECT \r\n" +
                 "\tko.keuringsObjectId AS KeuringsObjectId,\r\n" +
                 "\tko.nummmer AS ObjectNummer,\r\n" +
                 "\teh.id AS ExtraHandelingId,\r\n" +
                 "\tehu.Uitgevoerd AS Uitgevoerd,\r\n" +
                 "\tIFNULL(ko.keuringsFrequentie, 0) AS KeuringsFrequentie,\r\n" +
                 "\tIFNULL(ehdeb.ehFrequentie, IFNULL(eh.frequentie, 0)) AS EhFrequentie,\r\n" +
                 "\teh.omschrijving AS Omschrijving,\r\n" +
                 "\tIFNULL(eh.thirdLanguageDescription, eh.omschrijving) AS DerdeTaal,\r\n" +
                 "\tIFNULL(ko.bouwjaar, 1970) AS Bouwjaar,\r\n" +
                 "\tIFNULL(ehdeb.EhHerhalend, IFNULL(eh.Repeterend, 0)) AS Repeterend,\r\n" +
                 "\tko.relatieId AS RelatieId\r\n" +
                 "FROM\r\n" +
                 "\tkeuringsObject ko\r\n" +
                 "INNER JOIN keuringsCheckListExtraHandelingenPerSoortCategorie kcc ON kcc.categorieId = ko.categorieid AND kcc.soortId = ko.soortid\r\n" +
                 "INNER JOIN relatie r ON ko.relatieId = r.relatieId\r\n" +
                 "LEFT JOIN keuringsCheckListExtraHandelingen eh ON eh.id = kcc.extraHandelingId\r\n" +
                 "LEFT JOIN vwExtrahandelingenUitgevoerd ehu ON ehu.keuringsObjectid = ko.keuringsObjectId AND ehu.extrahandelingId = kcc.extraHandelingId\r\n" +
                 "LEFT OUTER JOIN keuringsCheckListExtraHandelingenDebiteur ehdeb ON ehdeb.ehDebiteurId = r.hoofdRelatieId AND ehdeb.ehId = eh.id\r\n" +
                 "WHERE ko.Actief = 1",
                 "DROP VIEW IF EXISTS ServiceOrderPlannedObjectsView", 
                 "CREATE VIEW IF NOT EXISTS ServiceOrderPlannedObjectsView\r\n" +
                 "AS\r\n" +
                 "SELECT \r\n" +
                 "\tso.ServiceOrderId,\r\n" +
                 "\tko.Categorieid AS CategorieId,\r\n" +
                 "\tsrt.Omschrijving AS Soort,\r\n" +
                 "\tIFNULL(srt.ThirdLanguageDescription, srt.Omschrijving) AS SoortDerdeTaal,\r\n" +
                 "\t(SELECT COUNT(kr.KeuringsResultaatId) FROM KeuringsResultaat kr WHERE kr.ServiceOrderId = so.ServiceOrderId AND \r\n" +
                 "\t(kr.KeuringsTypeId = 1 OR kr.KeuringsTypeId is null) AND\r\n" +
                 "\t(kr.StatusId IS NULL OR NOT kr.StatusId IN (30, 40, 41, 0)) AND\r\n" +
                 "\tkr.keuringsobjectid = ko.keuringsobjectid) AS AantalUitgevoerd\r\n" +
                 "FROM\r\n" +
                 "\tServiceOrder so\r\n" +
                 "JOIN \r\n" +
                 "\tServiceOrderKeuringsObjectCategorie sok ON so.ServiceOrderId = sok.ServiceOrderId\r\n" +
                 "JOIN KeuringsObject ko ON sok.KeuringsObjectCategorieId = ko.Categorieid AND ko.relatieId = so.relatieId\r\n" +
                 "JOIN StamtabelKeuringsObjectKenmerk srt ON ko.Soortid = srt.KenmerkId\r\n" +
                 "WHERE ko.deleted != 1 AND ko.actief = 1"
        };
        }
    }
}
