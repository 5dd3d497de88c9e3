/*
 * Pulls server data into the local offline store for the current engineer. Table history is read
 * from the remote table, and local appointments that were reassigned away from this engineer are
 * deleted. Annotation icons are synced as one table. A service order's annotation maps are pulled
 * first, and each map's annotations follow, because the annotation pulls are driven by the maps
 * now stored locally.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Shared.Common;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// Database van de Externe webservice ophalen en deleten.
        /// </summary>
        private async Task SyncTableHistoryAsync(DateTime? overrideFromDate = null)
        {
            // Without an override, the window starts three days before the last sync, so the
            // history window overlaps the earlier sync run.
            var dt = overrideFromDate ?? UserConfig.LastSyncDateTime.DateTime.AddDays(-3);
            // Keeps only updates that moved an appointment's medewerkerId from the current
            // engineer to someone else.
            var logs = await Client.GetTable<TableHistory>().Where(b => b.ActionType == "UPDATE" && b.ActionDateTime > dt && b.TableName == "afspraak" && b.Property == "medewerkerId" && 
            b.OldValue == mCurrentEngineer.MedewerkerId.ToString() && b.NewValue != mCurrentEngineer.MedewerkerId.ToString()).ToListAsync();
            // Key1 carries the appointment id, and doubling single quotes keeps it inside the SQL
            // literal.
            foreach (var log in logs.Select(a => a.Key1))
                Store.ExecuteQuery("DELETE FROM afspraak WHERE AfspraakId = '" + log?.Replace("'", "''") + "'");
        }

        private async Task SyncAnnotationIconsAsync()
        {
            try
            {
                var annotationIconsTable = Client.GetSyncTable<AnnotationIcons>();
                // Errors are logged and swallowed, so a failed icon pull does not stop the caller.
                await annotationIconsTable.SyncTableAsync(annotationIconsTable.Where(x => x.KenmerkId != Guid.Empty), mCancellationToken);
            }
            catch(Exception ex)
            {
                mLogger.WriteError(ex);
            }
        }

        private async Task SyncAnnotationMapsAsync(ServiceOrder serviceOrder)
        {
            var annotationMapTables = Client.GetSyncTable<AnnotationMaps>();
            var annotationsTable = Client.GetSyncTable<Annotations>();
            await annotationMapTables.SyncTableAsync(annotationMapTables.Where(x => x.RelatieId == serviceOrder.RelatieId), mCancellationToken, serviceOrder.Id);
            // Reads the maps back from the local store after the pull, so the loop includes newly
            // pulled maps.
            var annotationmaps = await annotationMapTables.Where(x => x.RelatieId == serviceOrder.RelatieId).ToListAsync();
            foreach (var annotationMap in annotationmaps)
            {
                // Runs one pull per map, each scoped to its own map id.
                await annotationsTable.SyncTableAsync(annotationsTable.Where(x => x.AnnotationMapId == annotationMap.AnnotationMapId), mCancellationToken, annotationMap.AnnotationMapId.ToString());
            }
        }
    }
}
