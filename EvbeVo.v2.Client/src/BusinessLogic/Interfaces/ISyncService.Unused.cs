/*
 * Declares the sync contract: a push of selected tables, optionally push-only, returning a (bool,
 * string) pair, and a sync of one Arbeidstijd record.
 */
using EvbeVo.v2.Client.BusinessLogic.DataSync;
using EvbeVo.v2.Client.Domain.Entities;
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface ISyncService
    {
        Task<(bool, string)> PushAsync(List<UpdatedTableDefinition> tablesToUpdate = null, bool pushOnly = false);

        Task SyncArbeidstijdAsync(Arbeidstijd arbeidstijd);
    }
}
