/*
 * Lets the user pick a repair status from an action sheet and stores the choice as a predicate
 * over list items in ActiveStateFilter. Statuses come from the repair state service with a "none"
 * entry prepended, and the chosen description is mapped back to its id. With a service-order
 * filter active, both tests are combined; otherwise the status is paired with the current service
 * order's relation id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Client.Extensions;
using Acr.UserDialogs;
using Syncfusion.Data.Extensions;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        private async Task InitSortenAsync()
        {
            // Only positive ids are fetched, so the inserted id 0 cannot clash; a null result
            // becomes an empty list.
            var sorts = (await mRepairstateService.GetAllAsync(x => x.ReparatieStatusId > 0)) ?? new List<ReparatieStatus>();
            sorts.Insert(0, new ReparatieStatus { ReparatieStatusId = 0, Omschrijving = AppResources.None });

            var result = await UserDialogs.ActionSheetAsync(AppResources.ActionButton + " - filter", AppResources.CANCEL, string.Empty, null, sorts.Select(x => x.Omschrijving).ToArray());

            var statusFilter = result;
            // Cancel, an unknown text or the "none" entry leave ActiveStateFilter unchanged.
            if (string.IsNullOrWhiteSpace(statusFilter) == true || sorts.Any(x => x.Omschrijving == statusFilter) == false || statusFilter == AppResources.None)
            {
                return;
            }

            UserDialogs.ShowLoading(AppResources.LoadingFilter);
            // Matching is by description, so with duplicate descriptions the first wins.
            var stateToShow = sorts.FirstOrDefault(x => x.Omschrijving == statusFilter)?.ReparatieStatusId;

            Expression<Func<KeuringsObjectListItem, bool>> filter;
            if (ServiceOrderFilterActive)
            {
                // The combined filter calls compiled delegates instead of holding their expression
                // bodies.
                Func<KeuringsObjectListItem, bool> compiledExpression = ((Expression<Func<KeuringsObjectListItem, bool>>)(x => x.KeuringsObject.ReparatieStatusId == stateToShow)).Compile();
                Func<KeuringsObjectListItem, bool> compiledServiceOrderExpression = ServiceOrderFilterExpression.Compile();
                filter = (x => compiledExpression(x) && compiledServiceOrderExpression(x));
            }
            else
            {
                filter = (x => (x.KeuringsObject.ReparatieStatusId == stateToShow) &&
                                          (x.KeuringsObject.RelatieId == mCurrentServiceorder.RelatieId));
            }

            UserDialogs.HideLoading();
            ActiveStateFilter = filter;
        }
    }
}
