/*
 * Removes local records that the server reports as deleted, and builds a filtered pull query for
 * article data. CleanupStaleDataAsync pages through server DELETE history since a cutoff and
 * deletes each matching local row by its mapped key column. SyncKeuringsObjects purges inspection
 * objects from the local sync table. GetArticleData uses the first local license to decide whether
 * any article query is built. All three rely on the client, store and tables of the wider
 * SyncService.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;
using Caliburn.Micro;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync;

public partial class SyncService
{
	private async Task SyncKeuringsObjects(IEnumerable<KeuringsObject> inspectionObjectsToRemove)
	{
        var dataService = IoC.Get<IDataService>();

		foreach (var inspectionObject in inspectionObjectsToRemove)
		{
            // An object is purged only when the data service no longer has one with the same
            // KeuringsObjectId.
            if(await dataService.Any<KeuringsObject>(c => c.KeuringsObjectId == inspectionObject.KeuringsObjectId))
                continue;

			await mInspectionObjectTable.PurgeAsync(x => x.KeuringsObjectId == inspectionObject.KeuringsObjectId,
				default,
				((PdaEntity)inspectionObject).Id);
		}
    }

    public async Task<(bool, string)> CleanupStaleDataAsync(DateTime? overrideFromDate = null)
    {
        try
        {
            // By default the cutoff is three days before the last sync.
            var dt = overrideFromDate ?? UserConfig.LastSyncDateTime.DateTime.AddDays(-3);
            var tableKeys = Constantes.DeletionTableMapping.Select(x => x.Key).ToList();
            var rows = new List<TableHistory>();
            var takeRows = 999;
            // Pages of 999 are read with Skip set to the rows already collected. The limit then
            // becomes the server's total count. For example, a total of 2500 gives pages of 999,
            // 999 and 502, and the loop stops at 2500.
            while (rows.Count < takeRows)
            {
                var query = Client.GetTable<TableHistory>()
                    .Where(b => b.ActionType == "DELETE"
                                && b.ActionDateTime > dt
                                && tableKeys.Contains(b.TableName))
                    .IncludeTotalCount()
                    .Skip(rows.Count)
                    .Take(999);
                var result = await query.ToEnumerableAsync();
                // An empty page ends the loop even when fewer rows than the total count have
                // arrived.
                if (!result.Any())
                {
                    break;
                }
                
                var qresult = (IQueryResultEnumerable<TableHistory>)result;
                rows.AddRange(result);
                takeRows = (int)qresult.TotalCount;
            }

            // Only rows whose table is in the mapping are kept, so the mapping lookup below finds
            // its key.
            var filtered = rows
                .Where(x => Constantes.DeletionTableMapping.ContainsKey(x.TableName))
                .ToList();
            var totalRecords = filtered.Count;
            var deletedRecords = 0;
            foreach (var row in filtered)
            {
                try
                {
                    // Single quotes in Key1 are doubled so the value stays inside the SQL literal.
                    // A null Key1 gives an empty literal.
                    var cmd = $"DELETE FROM {row.TableName} WHERE {Constantes.DeletionTableMapping[row.TableName]} = '{row.Key1?.Replace("'", "''")}'";
                    Store.ExecuteQuery(cmd);
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and the loop moves on to the next row.
                    mLogger.WriteError(ex);
                }
                finally
                {
                    deletedRecords++;
                }
            }
            return (deletedRecords == totalRecords, $"_Deleted {deletedRecords} stale records");
        }
        catch (Exception ex)
        {
            // Any failure while querying or filtering alerts the user and is logged, and the
            // method then returns false.
            await mUserDialogService.AlertAsync("Something went wrong" + Environment.NewLine + ex.Message);
            mLogger.WriteError(ex);
            return (false, "an error occurred.");
        }
    }

    #region SPECIAL PULL CONFIGURATIONS

    #region Optional Child Entities

    private async Task<IMobileServiceTableQuery<StamtabelArtikelen>> GetArticleData(
		IMobileServiceSyncTable<StamtabelArtikelen> syncTable)
	{
		var licenses = await Client.GetSyncTable<Licentie>()
			.Take(1).ToListAsync();

		// When there is no local license, the empty Guid is used, which does not match the
		// compared value.
		var currentLicenseNr = licenses?.FirstOrDefault()?.LicentiehouderNummer ?? Guid.Empty;
		var newDalnotecLicenseNr = new Guid("1CE1080B-5C1B-EA11-80BF-00155D011605");

		if (currentLicenseNr == newDalnotecLicenseNr)
		{
            IMobileServiceTableQuery<StamtabelArtikelen> articleQuery;
            // Engineers whose number starts with "760" get articles with Statcode 9. All other
            // engineers get articles with Statcode 1 or null.
            if (mCurrentEngineer.Nummer.ToUpper().StartsWith("760"))
            {
                articleQuery = syncTable.Where(x => x.Statcode == 9 &&
				    x.Historie != true &&
				    x.Tonen);
            }
            else
            {
			    articleQuery = syncTable.Where(x => (x.Statcode == 1 || x.Statcode == null) &&
				    x.Historie != true &&
				    x.Tonen);
            }

            // For a database that already holds data, only articles updated after the newest local
            // UpdatedAt are pulled.
            if (!NewDatabase)
            {
                var lastUpdated = (await syncTable.OrderByDescending(x => x.UpdatedAt)
                    .Take(1).ToEnumerableAsync()).LastOrDefault();
                if (lastUpdated != null)
                {
                    articleQuery = articleQuery.Where(x => x.UpdatedAt > lastUpdated.UpdatedAt);
                }
            }

            return articleQuery;
        }
		// Null is returned for every other license.
		return null;
	}	
	#endregion

	#endregion SPECIAL PULL CONFIGURATIONS
}
