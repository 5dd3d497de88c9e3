/*
 * Pulls the current user's work shifts and work shift activities that started within the last
 * three days into their local sync tables, running both pulls at once and awaiting both. The
 * filters use the client, employee id and cancellation token held on SyncService.
 * UpdatedTableDefinition pairs a table name with a timestamp.
 */
#nullable enable

using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync;

public partial class SyncService : ISyncService
{
    [DebuggerStepThrough]
    public async Task SyncWorkShiftActivityAndWorkShiftTable()
    {
        var WorkShiftactivityTask = SyncWorkShiftActivityTable();
        var WorkshiftTask = SyncWorkShiftTable();
        // WhenAll finishes only after both pulls have ended, so one failing pull does not cut the
        // other short.
        await Task.WhenAll(WorkShiftactivityTask, WorkshiftTask);
    }

    async Task SyncWorkShiftActivityTable()
    {
        // The cutoff is taken from the local clock at call time and is strict: called on the 10th
        // at 09:00, only activities starting after the 7th at 09:00 are pulled.
        var query = Client.GetSyncTable<WorkShiftActivity>().Where(x => x.MainMechanicId == UserConfig.MedewerkerGuid && x.StartTime > DateTime.Now.AddDays(-3));
        await Client.GetSyncTable<WorkShiftActivity>().SyncTableAsync(query, mCancellationToken);
    }

    async Task SyncWorkShiftTable()
    {
        var query = Client.GetSyncTable<WorkShift>().Where(x => x.UserId == UserConfig.MedewerkerGuid && x.StartTime > DateTime.Now.AddDays(-3));
        await Client.GetSyncTable<WorkShift>().SyncTableAsync(query, mCancellationToken);
    }
}

public class UpdatedTableDefinition
{
    public string? Name { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
}
