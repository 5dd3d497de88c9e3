/*
 * Opens the inspection result view for a tapped object-list item, or expands a parent item into
 * its children when child objects are hidden. An optional action sheet lets the user choose a
 * starting status first. Objects whose extra handlings show a negative difference or
 * multi-frequency are sent through the history view before the result view opens.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Caliburn.Micro.Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Joins;
using System.Threading.Tasks;
using EvbeVo.v2.Shared.Common;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Splat;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
   
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        
        async Task NavigateView(KeuringsObjectListItem item, bool askStatus = false)
        {
            // With children hidden, a parent item only expands, so a parent never opens a result
            // here.
            if (!ShowChildObjects)
                if (item.IsParent)
                {
                    ShowChildren(item);
                    return;
                }
            mDoNotShowMenuOnActivate = true;
            var helper = Navigator.For<KeuringsResultaatViewModel>()
                .WithParam(y => y.CurrentKeuringsResultaat, item.LastKeuringsResultaat)
                .WithParam(c => c.ViewOnly, ViewOnly);
            // Used unchanged when no status is asked for.
            var status = Constantes.KeuringsStatus.NietVerwerkt;
            if (askStatus)
            {
                // Only active statuses are offered, ordered by Sortering, each labelled in the
                // third language or by Omschrijving, matching the setting.
                var result = await UserDialogs.ActionSheetAsync(AppResources.StatusLabel, AppResources.CANCEL, null, 
                    buttons: mInspectionStatuses.Where(x=> !x.NietActief.Value).OrderBy(x=>x.Sortering).Select(q=> !Globals.UseThirdLanguage ? q.Omschrijving : q.ThirdLanguageDescription).ToArray());
                if (result == AppResources.CANCEL)
                    return;

                // The tapped label is matched back against the same field it was shown from; with
                // duplicate labels the first status wins.
                var statusItem = Globals.UseThirdLanguage ? mInspectionStatuses.FirstOrDefault(x => x.ThirdLanguageDescription == result) : mInspectionStatuses.FirstOrDefault(x => x.Omschrijving == result);
                // A label with no matching status, or one without a LijstId, ends the method
                // without navigating.
                if (statusItem?.LijstId == null)
                    return;
                status = (Constantes.KeuringsStatus)statusItem.LijstId.Value;
                helper.WithParam(x => x.FromPredeterminedStatus, true);
            }
            helper.WithParam(y => y.CurrentStatus, status);
            if (item.LastKeuringsResultaat == null && status != Constantes.KeuringsStatus.Niet_aangetroffen && status != Constantes.KeuringsStatus.Afgekeurde_samenvoeging && status != Constantes.KeuringsStatus.Samengevoegd)
            {
                // With no current object the lookup uses Guid.Empty.
                if (ExtraHandelingVanObject.List(DataService, this.StateManager.CurrentKeuringsObject ?? Guid.Empty).Any(x => (x.Verschil != null && x.Verschil < 0) || x.MultiFrequency))
                {
                    // The prepared navigation is handed to the history view instead of running
                    // here.
                    OpenHistory(item, afterHistoryCommand: helper);
                    return;
                }
            }
            helper.Navigate();
        }
        

       
    }
}
