/*
 * Data service for task rows that lists them by key and stamps the change time before each update.
 */
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.Interfaces;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    public class TaskService : GenericDataService<task>, ITaskService
    {
        public TaskService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker) { }

        public Task<List<task>> GetTasks(Guid projectId)
        {
            // Filters on the task's Key, so every task stored under the given project id is
            // returned.
            return GetAllAsync(t => t.Key == projectId);
        }

        public Task UpdateTask(task task)
        {
            // The update time is overwritten with the local time and offset, replacing any value
            // the caller set.
            task.UpdatedAt = DateTimeOffset.Now;

            return UpdateAsync(task);
        }
    }
}
