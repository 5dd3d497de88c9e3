/*
 * Saves the current KeuringsResultaat with its status, then updates the related keuringsobject and
 * service order, and, when a keuringsobject is selected, runs the parent/child checks and records
 * an activity. SetCurrentKeuringsObject loads the keuringsobject named by StateManager into
 * mCurrentKeuringsobject and builds ObjectDescription from it. SaveBevindingAsync dereferences
 * mCurrentKeuringsobject whenever StateManager holds a keuringsobject id, so the object must be
 * loaded first.
 */
#nullable enable
using System;
using System.Linq;
using System.Threading.Tasks;

using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    using KeuringsObject = global::EvbeVo.v2.Client.Domain.Entities.KeuringsObject;
    using ServiceOrder = global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        private async Task SaveBevindingAsync()
        {
            KeuringsStatus currentStatus = CurrentStatus;
            // The status enum is stored as a short id next to its display text.
            CurrentKeuringsResultaat.StatusId = (short)currentStatus;
            CurrentKeuringsResultaat.Status = CurrentStatusText;
            if (CustomizationsService.IsTorvirixBE)
            {
                // For the IsTorvirixBE customization only, ChangeHash is computed over an array
                // snapshot of the replacement shopping cart items.
                CurrentKeuringsResultaat.ChangeHash = CurrentKeuringsResultaat.CreateHash(VervangenShoppingCartViewModel.ShoppingCart.ToArray());
            }

            await mInspectionResultService.UpdateAsync(CurrentKeuringsResultaat);

            if (StateManager.CurrentKeuringsObject.HasValue)
            {
                // Local time with offset is used here, while the activity below uses UTC.
                mCurrentKeuringsobject!.UpdatedAt = DateTimeOffset.Now;
                await mInspectionObjectService.UpdateAsync(mCurrentKeuringsobject);
            }

            if (StateManager.CurrentServiceOrder.HasValue)
            {
                // The order is fetched by the Guid's string form and passed back to UpdateAsync
                // without being modified in this method.
                ServiceOrder serviceOrder = await mServiceOrderService.GetByIdAsync(StateManager.CurrentServiceOrder.ToString());
                await mServiceOrderService.UpdateAsync(serviceOrder);
            }

            // Without a keuringsobject, the parent/child checks, the CurrentStatus notification
            // and the activity record are all skipped.
            if (!StateManager.CurrentKeuringsObject.HasValue)
            {
                return;
            }

            await ParentChildUpdateChecks();
            NotifyOfPropertyChange(() => CurrentStatus);
            // Activity flags are combined with bitwise OR, and each related id is passed as a
            // string or null when unset.
            Tracker.AddActivity(new ActivityItem(ActivityType.KeuringsResultaat | ActivityType.Update, DateTimeOffset.UtcNow, CurrentKeuringsResultaat.Id, (RelatedObjectType.ServiceOrder, StateManager.CurrentServiceOrder?.ToString()), (RelatedObjectType.Relatie, StateManager.CurrentRelatie?.ToString()), (RelatedObjectType.KeuringsObject, StateManager.CurrentKeuringsObject?.ToString())));
        }

        private async Task SetCurrentKeuringsObject()
        {
            try
            {
                // ObjectKind and ObjectType are loaded with the object because both feed the
                // description below.
                KeuringsObject keuringsObject = await mInspectionObjectService.GetAsync(x => (Guid?)x.KeuringsObjectId == StateManager.CurrentKeuringsObject, i => i.ObjectKind, i => i.ObjectType);
                mCurrentKeuringsobject = keuringsObject;
                StamtabelKeuringsObjectKenmerk? stamtabelKeuringsObjectKenmerk = mCurrentKeuringsobject?.ObjectType;
                StamtabelKeuringsObjectKenmerk? stamtabelKeuringsObjectKenmerk2 = mCurrentKeuringsobject?.ObjectKind;
                // The third-language setting swaps only the kind text; the type always uses
                // Omschrijving. With Nummmer "A1" and Bouwjaar 2005 the result reads "A1 - kind -
                // type - (2005)", and missing parts appear as empty text.
                if (!Globals.UseThirdLanguage)
                {
                    ObjectDescription = $"{mCurrentKeuringsobject?.Nummmer} - {stamtabelKeuringsObjectKenmerk2?.Omschrijving} - {stamtabelKeuringsObjectKenmerk?.Omschrijving} - ({mCurrentKeuringsobject?.Bouwjaar})";
                }
                else
                {
                    ObjectDescription = $"{mCurrentKeuringsobject?.Nummmer} - {stamtabelKeuringsObjectKenmerk2?.ThirdLanguageDescription} - {stamtabelKeuringsObjectKenmerk?.Omschrijving} - ({mCurrentKeuringsobject?.Bouwjaar})";
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown; if GetAsync throws,
                // mCurrentKeuringsobject and ObjectDescription keep their earlier values.
                Logger.WriteError(exception, "SetCurrentKeuringsObject");
            }
        }
    }
}
