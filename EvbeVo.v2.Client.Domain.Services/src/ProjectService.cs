/*
 * Gets the projects that are not marked completed, read through the inherited generic data
 * service.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class ProjectService : GenericDataService<ProjectMain>, IProjectService
    {
        public ProjectService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker)
        {
        }

        public Task<List<ProjectMain>> GetProjects()
        {
            // The filter is a predicate handed to the inherited GetAllAsync.
            return GetAllAsync(p => p.Completed == false);
        }
    }
}
