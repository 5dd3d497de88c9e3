/*
 * Builds the list of extra handling actions due for one inspection object, and removes the latest
 * recorded execution of such an action. GetList runs a raw SQLite query under the mobile service
 * client's collision lock and maps each row through CreateItem. It then computes each action's
 * next due date from the build year or from the last approved execution, and sorts by that date.
 * DeleteLastAdditionalActionFromObject queries checklist rows through the injected checklist
 * service and deletes the one with the newest inspection date.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Shared.Common.Models;
using Microsoft.EntityFrameworkCore;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class AdditionalActionService : IAdditionalActionService
    {
        /// <summary>
        /// Used only by the delete path, to query and remove checklist rows.
        /// </summary>
        private readonly IInspectionResultChecklistService mInspectionResultChecklistService;
        /// <summary>
        /// Provides the collision lock that GetList takes around its database read.
        /// </summary>
        private readonly IPdaMobileServiceClient mMobileServiceClient;

        /// <summary>
        /// Returns one row per extra action linked to the object's category and kind; string.Format
        /// puts the object Guid into both {0} slots. A debtor row matching the object's relation or
        /// its head relation overrides frequency and repeat flag through IFNULL, and if both match,
        /// the action appears once per matching debtor row. uitgevoerdIn is the newest
        /// keuringsdatum, read as Unix seconds, among checklist answers equal to the approved
        /// answer, or null when there is none. Rows without an action id are filtered out, so an
        /// object with no linked actions gives an empty list.
        /// </summary>
        private const string cAdditionalActionQuery =
            "\r\nSELECT\r\n" +
            "datetime(uitvoerdatum, 'unixepoch') as uitgevoerdIn\r\n" +
            ", IFNULL(keuringsCheckListExtraHandelingenDebiteur.ehFrequentie, frequentie) as EHfrequentie\r\n" +
            ", keuringsFrequentie as ObjectFrequentie\r\n" +
            ", IFNULL(keuringsCheckListExtraHandelingenDebiteur.ehHerhalend, keuringsCheckListExtraHandelingen.repeterend) as repeterend\r\n" +
            ", keuringsCheckListExtraHandelingen.omschrijving as omschrijving\r\n" +
            ", keuringsCheckListExtraHandelingen.Id as extraHandelingId\r\n" +
            ", keuringsObject.Bouwjaar as Bouwjaar\r\n" +
            ", keuringsObject.KeuringsObjectId as KeuringsObjectId\r\n" +
            "FROM  keuringsObject \r\n" +
            "LEFT OUTER JOIN keuringsCheckListExtraHandelingenPerSoortCategorie  ON\r\n" +
            "\t\t  keuringsObject.categorieid = keuringsCheckListExtraHandelingenPerSoortCategorie.categorieId AND\r\n" +
            "\t\t  keuringsObject.soortid = keuringsCheckListExtraHandelingenPerSoortCategorie.soortId\r\n" +
            "LEFT OUTER JOIN keuringsCheckListExtraHandelingen ON\r\n" +
            "      keuringsCheckListExtraHandelingen.id = keuringsCheckListExtraHandelingenPerSoortCategorie.extraHandelingId\r\n" +
            "      AND keuringsCheckListExtraHandelingen.Id IS NOT NULL\r\n" +
            "LEFT OUTER JOIN Relatie ON keuringsobject.relatieId = Relatie.relatieId\r\n" +
            "LEFT OUTER JOIN keuringsCheckListExtraHandelingenDebiteur ON \r\n" +
            "\tkeuringsCheckListExtraHandelingen.id = keuringsCheckListExtraHandelingenDebiteur.ehId\r\n" +
            "\tAND (Relatie.relatieId = keuringsCheckListExtraHandelingenDebiteur.ehDebiteurId \r\n" +
            "\t\tOR Relatie.hoofdRelatieId = keuringsCheckListExtraHandelingenDebiteur.ehDebiteurId)\r\n" +
            "LEFT OUTER JOIN\r\n" +
            "        (\r\n" +
            "            SELECT MAX(keuringsdatum) as uitvoerdatum,\r\n" +
            "             keuringsResultaatCheckList.extraHandelingId,\r\n" +
            "             keuringsResultaat.keuringsObjectId\r\n" +
            "            FROM keuringsResultaat\r\n" +
            "\t\t\tLEFT OUTER JOIN keuringsResultaatCheckList\r\n" +
            "\t\t\t\tON \r\n" +
            "\t\t\t\t\tkeuringsResultaatCheckList.extraHandelingId IS NOT NULL \r\n" +
            "\t\t\t\t\tAND (keuringsResultaatCheckList.antwoordGoedgekeurd = keuringsResultaatCheckList.antwoord)\r\n" +
            "\t\t\t\t\tAND keuringsResultaat.keuringsResultaatId = keuringsResultaatCheckList.keuringsResultaatId \r\n" +
            "\t\t\tWHERE keuringsObjectId = '{0}'\r\n" +
            "            GROUP BY keuringsResultaatCheckList.extraHandelingId, keuringsResultaat.keuringsObjectId\r\n" +
            "\t\t) T2 ON keuringsCheckListExtraHandelingen.Id = T2.extraHandelingId AND T2.keuringsObjectId = keuringsObject.keuringsObjectId\r\n" +
            "WHERE \r\n" +
            "\tkeuringsObject.keuringsObjectId = '{0}'\r\n" +
            "    AND keuringsCheckListExtraHandelingen.Id IS NOT NULL\r\n";

        public AdditionalActionService(IInspectionResultChecklistService inspectionResultChecklistService,
            IPdaMobileServiceClient pdaMobileServiceClient)
        {
            mInspectionResultChecklistService = inspectionResultChecklistService;
            mMobileServiceClient = pdaMobileServiceClient;
        }

        public async Task<List<AdditionalAction>> GetList(System.Guid inspectionObjectId)
        {
            var resultList = new List<AdditionalAction>();

            // The connection, command and reader all live inside the lock; rows are collected into
            // resultList, and due dates are computed only after the lock is released.
            await mMobileServiceClient.CollisionLock.ExecuteLocked(async () =>
           {
               using (var context = new PdaContext(false))
               {
                   using (var command = context.Database.GetDbConnection().CreateCommand())
                   {
                       command.CommandText = string.Format(cAdditionalActionQuery, inspectionObjectId);
                       // The command is created on the raw connection, so that connection must be
                       // opened explicitly before ExecuteReaderAsync.
                       context.Database.OpenConnection();
                       using (var result = await command.ExecuteReaderAsync())
                       {
                           while (await result.ReadAsync())
                           {
                               resultList.Add(CreateItem(result));
                           }
                           return;
                       }
                   }
               }
           });

            // Each item is changed in place and returned, then the list is ordered by UitvoerenOp
            // ascending, so the earliest due action comes first.
            return resultList.Select(eh =>
            {
                if (!eh.Repeterend)
                {
                    // A one-off action is due a fixed number of months after 1 January of the
                    // build year; for example, Bouwjaar 2010 with EhFrequentie 60 gives
                    // 2015-01-01. A Bouwjaar outside 1 to 9999 makes the DateTime constructor
                    // throw.
                    eh.UitvoerenOp = new System.DateTime(eh.Bouwjaar, 1, 1).AddMonths(eh.EhFrequentie);
                    return eh;
                }

                if (eh.Repeterend)
                {
                    if (eh.Uitgevoerd.HasValue)
                    {
                        // When more than one interval has passed since the last execution, the due
                        // date moves forward by whole intervals. For example, a month difference
                        // of 30 with EhFrequentie 12 gives mod 2, so UitvoerenOp is Uitgevoerd
                        // plus 24 months, and MultiFrequency is set because more than one interval
                        // was missed. A zero frequency skips this branch, which also keeps the
                        // division from dividing by zero.
                        if (eh.EhFrequentie > 0 && System.DateTime.Now.MonthDifference(eh.Uitgevoerd.Value) > eh.EhFrequentie)
                        {
                            var mod = System.DateTime.Now.MonthDifference(eh.Uitgevoerd.Value) / eh.EhFrequentie;
                            eh.UitvoerenOp = eh.Uitgevoerd.Value.AddMonths(mod * eh.EhFrequentie);

                            if (mod > 1)
                                eh.MultiFrequency = true;
                        }
                        else
                        {
                            // Within one interval, or with frequency zero, the next execution is
                            // one interval after the last one.
                            eh.UitvoerenOp = eh.Uitgevoerd.Value.AddMonths(eh.EhFrequentie);
                        }

                        return eh;
                    }
                }

                // Reached only by repeating actions that have never been executed; the same
                // interval stepping is applied from 1 January of the build year instead of from
                // the last execution.
                if (eh.EhFrequentie > 0 && System.DateTime.Now.MonthDifference(new System.DateTime(eh.Bouwjaar, 1, 1)) > eh.EhFrequentie)
                {
                    var mod = System.DateTime.Now.MonthDifference(new System.DateTime(eh.Bouwjaar, 1, 1)) / eh.EhFrequentie;
                    eh.UitvoerenOp = new System.DateTime(eh.Bouwjaar, 1, 1).AddMonths(mod * eh.EhFrequentie);

                    if (mod > 1)
                        eh.MultiFrequency = true;
                }
                else
                {
                    eh.UitvoerenOp = new System.DateTime(eh.Bouwjaar, 1, 1).AddMonths(eh.EhFrequentie);
                }
                return eh;
            }).OrderBy(x => x.UitvoerenOp)
                .ToList();
        }

        private AdditionalAction CreateItem(DbDataReader reader)
        {
            var result = new AdditionalAction();

            // Each column is copied only when it is not DBNull, so absent values keep the entity's
            // defaults. For example, an action with no approved execution keeps Uitgevoerd empty,
            // which sends it down the build-year path in GetList.
            if (reader["uitgevoerdIn"] != System.DBNull.Value)
                result.Uitgevoerd = System.Convert.ToDateTime(reader["uitgevoerdIn"]);

            if (reader["ObjectFrequentie"] != System.DBNull.Value)
                result.ObjectFrequentie = System.Convert.ToInt32(reader["ObjectFrequentie"]);

            if (reader["EHfrequentie"] != System.DBNull.Value)
                result.EhFrequentie = System.Convert.ToInt32(reader["EHfrequentie"]);

            if (reader["repeterend"] != System.DBNull.Value)
                result.Repeterend = System.Convert.ToBoolean(reader["repeterend"]);

            if (reader["omschrijving"] != System.DBNull.Value)
                result.Omschrijving = reader["omschrijving"].ToString();

            // Ids are parsed from their string form; text that is not a valid Guid becomes
            // Guid.Empty rather than throwing.
            if (reader["extraHandelingId"] != System.DBNull.Value)
                result.EhId = System.Guid.TryParse(reader["extraHandelingId"].ToString(), out System.Guid extraHandelingId) ? extraHandelingId : System.Guid.Empty;

            if (reader["KeuringsObjectId"] != System.DBNull.Value)
                result.KeuringsObjectId = System.Guid.TryParse(reader["KeuringsObjectId"].ToString(), out System.Guid keuringsObjectId) ? keuringsObjectId : System.Guid.Empty;

            if (reader["Bouwjaar"] != System.DBNull.Value)
                result.Bouwjaar = System.Convert.ToInt32(reader["Bouwjaar"]);

            result.CheckListId = null;

            return result;
        }

        /// <summary>
        /// Returns true only when a checklist row was found and DeleteAsync was awaited; an empty
        /// inspectionResults list returns false before any query runs.
        /// </summary>
        public async Task<bool> DeleteLastAdditionalActionFromObject(List<KeuringsResultaat> inspectionResults, List<ServiceOrder> serviceOrders, System.Guid additionalActionId)
        {
            if (!inspectionResults.Any())
                return false;

            var inspectionResultIds = inspectionResults.Select(x => x.KeuringsResultaatId).ToList();
            var serviceOrderIds = serviceOrders.Select(x => x.ServiceOrderId).ToList();

            // Matches checklist rows of the given inspection results that record this extra
            // action. The row's inspection result must either have no service order (null or
            // Guid.Empty) or belong to one of the passed service orders. Including
            // InspectionResult is needed for this service order filter and for the date ordering
            // below.
            var checklistItems = await mInspectionResultChecklistService.GetAllAsync(includes: x => x.InspectionResult,
                predicate: x => inspectionResultIds.Contains(x.KeuringsResultaatId)
                && x.ExtraHandelingId == additionalActionId
                && ((x.InspectionResult.ServiceOrderId == null || x.InspectionResult.ServiceOrderId == System.Guid.Empty)
                    || (x.InspectionResult.ServiceOrderId != null && x.InspectionResult.ServiceOrderId != System.Guid.Empty && serviceOrderIds.Contains(x.InspectionResult.ServiceOrderId.Value))));

            // Descending order makes FirstOrDefault pick the latest inspection date. Items whose
            // inspection or date is null sort last.
            var last = checklistItems
                .OrderByDescending(x => x.InspectionResult?.Keuringsdatum).FirstOrDefault();

            if (last is null)
                return false;

            // Only the single newest row is removed; older executions of the same action stay in
            // place.
            await mInspectionResultChecklistService.DeleteAsync(last.Id);
            return true;
        }

    }
}
