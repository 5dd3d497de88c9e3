/*
 * Declares the contract for PdaInstellingen records. It offers a synchronous permission check
 * against a list of PdaPermissionProperty entries and an asynchronous lookup of one setting by
 * name.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Shared.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
    public interface IPdaSettingsService : IGenericDataService<PdaInstellingen>
    {
        bool AllowedToAccess(List<PdaPermissionProperty> pdaPermissions, PdaPermissionsEnum pdaPermissionsEnum);

        Task<PdaInstellingen> GetSetting(string settingName);
    }
}
