/*
 * Declares the contract for ProjectMain records, adding a parameterless asynchronous GetProjects
 * to IGenericDataService<ProjectMain>.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IProjectService : IGenericDataService<ProjectMain>
    {
        Task<List<ProjectMain>> GetProjects();
    }
}
