/*
 * Looks up PDA settings by name through the inherited generic data service, and decides whether a
 * permission list grants a given permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using EvbeVo.v2.Client.Shared.Common;

namespace EvbeVo.v2.Client.Domain.Services
{
    public class PdaSettingsService : GenericDataService<PdaInstellingen>, IPdaSettingsService
    {
        public PdaSettingsService(IPdaMobileServiceClient mobileServiceClient, IActivityTracker activityTracker) : base(mobileServiceClient, activityTracker)
        {
        }


        public async Task<PdaInstellingen> GetSetting(string settingName)
        {
            return await GetAsync(pdaSetting => pdaSetting.Setting == settingName);
        }

        public bool AllowedToAccess(List<PdaPermissionProperty> pdaPermissions, PdaPermissionsEnum pdaPermissionsEnum)
        {
            if (pdaPermissions == null)
                return false;

            // The match is on the enum's integer value, and if several entries share that Id, only
            // the first one counts.
            var getProperty = pdaPermissions.FirstOrDefault(x => x.Id == (int)pdaPermissionsEnum);
            // A permission missing from the list denies access, just as a null list does.
            return getProperty != null && getProperty.Value;
        }

    }
}
