/*
 * Employee (Medewerker) data service with one extra call that fetches employees from the API.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    #region Generic services
    public interface IEmployeeService : IGenericDataService<Medewerker>
    {
        #region List<Employee>
        Task<List<Medewerker>> GetEmployeesFromApi();
        #endregion
    }
    #endregion
}
