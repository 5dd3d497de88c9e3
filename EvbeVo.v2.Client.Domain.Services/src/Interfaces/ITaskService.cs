/*
 * Declares the contract for task records. It adds listing by projectId and an UpdateTask call with
 * no result to IGenericDataService<task>.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface ITaskService : IGenericDataService<task>
    {
        Task<List<task>> GetTasks(Guid projectId);

        Task UpdateTask(task task);
    }
}
