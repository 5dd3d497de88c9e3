/*
 * Copies the selected inspection object in bulk and deletes inspection objects from the list.
 * BulkCopy fills a popup view model with the object's serial number, a count of 1 and a status
 * choice. It shows the popup and waits on an AsyncAutoResetEvent until the OK or Cancel command
 * has run CopyBulkForObject and set the event. CopyBulkForObject either confirms, creates the
 * copies through the inspection object service, reloads the list and closes the popup, or only
 * closes it. DeleteInspectionObject removes one item from the store and from the visible lists
 * once it has no results or children and the user agrees.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using static EvbeVo.v2.Shared.Common.Constantes;
using EvbeVo.v2.Shared.Common.Models;
using Nito.AsyncEx;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        public async Task BulkCopy()
        {
            // Lets BulkCopy suspend until one of the popup's commands has run CopyBulkForObject
            // and set it.
            var tlock = new AsyncAutoResetEvent();

            if (this.StateManager.CurrentKeuringsObject is null)
            {
                await this.UserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            }

            //get all statusses
            var statusList = await this.DataService.GetList<Keuzelijst>(x => x.GroepId == 1000 && x.NietActief != true);
            // Each entry's LijstId is written as text and parsed into KeuringsStatus, so LijstId 3
            // gives "3" and then (KeuringsStatus)3; a null LijstId becomes 0.
            var statusCollection = statusList.Select(x => new KeyValuePair<KeuringsStatus, string?>((KeuringsStatus)Enum.Parse(typeof(KeuringsStatus), $"{x.LijstId!.GetValueOrDefault()}"), x.Omschrijving)).ToList();
            // Blank with the text "Geen" is appended so no status can be picked; the popup also
            // starts with it as KrStatus.
            statusCollection.Add(new KeyValuePair<KeuringsStatus, string?>(KeuringsStatus.Blank, "Geen"));

            //get currently selected object
            var inspectionObject = await mInspectionObjectService.GetByIdAsync(StateManager.CurrentKeuringsObject!.Value);

            // The two local command functions below capture this context and pass it to
            // CopyBulkForObject.
            KeuringsObjectBulkCopyViewModel context = new KeuringsObjectBulkCopyViewModel()
            {
                SerialNumber = inspectionObject.Nummmer,
                Count = 1,
                KrStatus = new KeyValuePair<KeuringsStatus, string?>(KeuringsStatus.Blank, "Geen"),
                KrDataSource = statusCollection.Select(b => (object)b).ToObservableCollection()
            };

            //create popuppageviewmodel
            using PopupPageViewModel popupPageViewModel = new PopupPageViewModel
            {
                ContentViewModel = context,
                OkButtonCommand = new AsyncCommand(OnOkButtonCommand, null, Logger),
                CancelButtonCommand = new AsyncCommand(OnCancelButtonCommand, null, Logger)
            };

            // The popup page is resolved from its view model through the navigator; the as-cast
            // yields null when the page is not a PopupPage.
            var popupPage = Navigator.GetPageForViewModel(popupPageViewModel, null) as Rg.Plugins.Popup.Pages.PopupPage;
            await PopupNavigation.PushAsync(popupPage, true);

            // Suspends here until OnOkButtonCommand or OnCancelButtonCommand sets tlock;
            // popupPageViewModel is disposed only when the method ends after this point.
            await tlock.WaitAsync();

            // Runs after the popup step: with a current service order, categories reported missing
            // for the object are added to that service order.
            if(StateManager.CurrentServiceOrder != null && await mInspectionObjectService.IsMissingServiceOrderCategories(inspectionObject, (Guid)StateManager.CurrentServiceOrder))
            {
                await mServiceOrderService.AddMissingCategoriesToServiceOrder(inspectionObject, (Guid)StateManager.CurrentServiceOrder);
            }

            //ok, now handle the popup's result
            async Task OnOkButtonCommand()
            {
                // OK passes reload true, which asks for confirmation and creates the copies.
                await CopyBulkForObject(context, true);
                tlock.Set();
            };

            async Task OnCancelButtonCommand()
            {
                // Cancel passes reload false, which only closes the popup.
                await CopyBulkForObject(context, false);
                tlock.Set();
            };
        }

        public async Task CopyBulkForObject(KeuringsObjectBulkCopyViewModel context, bool reload)
        {
            var tlock = new AsyncAutoResetEvent(false);

            // Kept as a delegate so the reload flag below chooses between it and closePopup.
            Func<Task> copyObjects = async () =>
            {
                // The message shows the requested count; answering No does nothing further, so the
                // popup is not popped on that path.
                if (await UserDialogs.ConfirmAsync(string.Format(AppResources.KeuringsObjectenListViewModel__Weet_u_zeker_dat_u__0__objecten_wilt_aanmaken_, context.Count), null, AppResources.Yes, AppResources.No))
                {
                    using (var progress = UserDialogs.Progress(AppResources.CreatingObjects, cancelText: null))
                    {
                        // Absent selection values are sent as Guid.Empty; UpdateUserDialog is
                        // handed over as an int event handler together with the progress dialog.
                        await mInspectionObjectService.CopyBulkAsync(DataService.Licentie,
                                                                     StateManager.CurrentKeuringsObject ?? Guid.Empty,
                                                                     StateManager.CurrentServiceOrder ?? Guid.Empty,
                                                                     StateManager.CurrentRelatie ?? Guid.Empty,
                                                                     DataService.CurrentEngineer,
                                                                     DataService.CurrentEngineer?.StandaardMagazijnid,
                                                                     context.Count, context.SerialNumber, context.OnBasisOfChecklist, context.KrStatus.Key, new EventHandler<int>(UpdateUserDialog), progress);
                        progress.Hide();
                    }

                    // The full list is reloaded after the copies exist so they appear in it.
                    UserDialogs.ShowLoading(AppResources.KeuringsObjectenListViewModel__Is_Reloading_list);
                    await ReloadAll();

                    // When children are shown and the child list holds the selected item's parent,
                    // that parent's top-level entry is passed to ShowChildren so its children are
                    // displayed again.
                    if (ShowChildObjects && InspectionChildObjectSource.Any(i => i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.Parentid))
                    {
                        ShowChildren(InspectionObjectSource.First(i => i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.Parentid));
                    }

                    UserDialogs.HideLoading();
                    // After a confirmed copy the popup is popped, then the content view model is
                    // deactivated and closed.
                    await PopupNavigation.PopAsync(animate: true);
                    await ((Caliburn.Micro.IDeactivate)context).DeactivateAsync(true);
                    await context.TryCloseAsync();
                    context = null;
                    tlock.Set();
                }
            };

            // Closes the popup in the same order as after a copy, without creating anything.
            Func<Task> closePopup = async () =>
            {
                await PopupNavigation.PopAsync(animate: true);
                await ((Caliburn.Micro.IDeactivate)context).DeactivateAsync(true);
                await context.TryCloseAsync();
                context = null;
                tlock.Set();
            };

            if (reload)
            {
                await copyObjects();
            }
            else
            {
                await closePopup();
            }
        }

        public async Task DeleteInspectionObject(KeuringsObjectListItem item)
        {
            if (item.KeuringsObject is null)
            {
                await this.UserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            }

            //check if object has any inspection results
            if (await this.mInspectionResultService.AnyAsync(i => i.KeuringsObjectId == item.KeuringsObject.KeuringsObjectId))
            {
                // An object with inspection results is refused before any confirmation is asked.
                await this.UserDialogs.AlertAsync(AppResources.InspectionObjectCannotBeRemovedCauseItHasInspectionResults);
                return;
            }

            //check if object has childs
            if (await mInspectionObjectService.AnyAsync( i=>i.Parentid == item.KeuringsObject.KeuringsObjectId))
            {
                // An object that is the parent of other objects is refused as well.
                await this.UserDialogs.AlertAsync(AppResources.InspectionObjectCannotBeRemovedCauseItHasChildObjects);
                return;
            }

            ConfirmConfig confirmConfig = new ConfirmConfig()
            {
                Message = AppResources.CONFIRM_DELETE,
                Title = "",
                OkText = AppResources.DeleteButton,
                CancelText = AppResources.CANCEL
            };

            if (!await this.UserDialogs.ConfirmAsync(confirmConfig))
            {
                return;
            }

            //delete
            int result = 0;
            // Any exception from DeleteAsync becomes result 1, which shows DeletionFailed and
            // leaves the lists unchanged.
            try
            {
                await this.mInspectionObjectService.DeleteAsync(item.KeuringsObject.Id);
            }
            catch
            {
                result = 1;
            }

            if (result == 1)
            {
                await this.UserDialogs.AlertAsync(AppResources.DeletionFailed);
                return;
            }

            //remove from list
            if (!item.IsChild)
            {
                // A removed top-level item also hides the child panel.
                this.InspectionObjectSource.Remove(item);
                this.ShowChildObjects = false;

            }
            else
            {
                // A child is removed from the child list and from its parent's
                // SubInspectionObjects, then the parent reloads; with no parent found, the await
                // falls back to a completed task.
                this.InspectionChildObjectSource.Remove(item);

                KeuringsObjectListItem? Parentitem = this.InspectionObjectSource.FirstOrDefault(i => i.KeuringsObject != null && i.KeuringsObject.KeuringsObjectId == item.KeuringsObject?.Parentid);
                Parentitem?.SubInspectionObjects.Remove(item);

                await (Parentitem?.ReloadAsync() ?? Task.CompletedTask);

            }

            // Both the current and the previous selection are cleared, since the deleted object
            // may have been either.
            StateManager.CurrentKeuringsObject = null;
            StateManager.PreviousKeuringsObject = null;

        }
    }
}
