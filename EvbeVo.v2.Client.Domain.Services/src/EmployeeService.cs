/*
 * Serves Medewerker data through the generic base service and fetches inspection engineers
 * directly from the API through the mobile service client.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class EmployeeService: GenericDataService<Medewerker>, IEmployeeService
    {
        private readonly IPdaMobileServiceClient mMobileServiceClient;
        
        public EmployeeService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker)
        {
            mMobileServiceClient = mobileServiceClient;
        }

        /// <summary>
        /// Returns the client's task without awaiting it, so any failure reaches the caller only
        /// when the caller awaits.
        /// </summary>
        public Task<List<Medewerker>> GetEmployeesFromApi()
        {
           return mMobileServiceClient.GetApiAsync<List<Medewerker>>("Employee/GetInspectionEngineers");
        }
    }
}
