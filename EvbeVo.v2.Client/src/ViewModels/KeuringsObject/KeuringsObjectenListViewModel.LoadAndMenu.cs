/*
 * Loads the lookup data and settings that the inspection-object list needs, then reselects the
 * previously selected object and opens its action menu. LoadAsync fills each cached list only when
 * it is null or empty and loads the current service order. On a first load it reloads the whole
 * list; otherwise it refreshes only the selected item. It then looks for the selection among
 * top-level objects, then among child objects, and calls Menu, ShowChildren and ScrollToItem. Menu
 * records the current object on StateManager and either opens the detail directly or builds an
 * action sheet. mMenuLock lets only one sheet be built and shown at a time.
 */
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Caliburn.Micro.Xamarin.Forms;
using Nito.AsyncEx;
using Plugin.Media.Abstractions;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectenListViewModel : CYSANOScreen
    {
        public async Task LoadAsync()
        {
            // Nothing on this screen can work without a service order, so the user is warned and
            // the page is popped before any data is fetched.
            if (StateManager.CurrentServiceOrder == null)
            {
                await UserDialogs.AlertAsync(AppResources.KeuringsObjectenListViewModel__Kan_serviceorder_niet_laden__scherm_wordt_nu_gesloten);
                await Navigator.PopAsync();
                return;
            }

            // Each lookup below is fetched only when its cache is null or empty, so later
            // activations reuse the earlier results.
            if (mVervolgAkties == null || mVervolgAkties?.Count <= 0)
                mVervolgAkties = await mRootTableInspectionNextAction.GetAllAsync();
            
            if (mInspectionStatuses == null || mInspectionStatuses?.Count <= 0)
                mInspectionStatuses = await mKeuzelijstService.GetAllAsync(x => x.GroepId == 1000);


            if (mObjectInvalidCharacters == null || !mObjectInvalidCharacters?.Any() == true)
            {
                var pdaInstelling = await mPdaSettingsService.GetSetting("configBlockInspectionsBasedOnCharacteristics");

                if (pdaInstelling != null)
                {
                    // The setting is a comma-separated list with each entry trimmed, so "a, b"
                    // gives ["a","b"]. A blank value gives an empty list, which makes the next
                    // activation query again. A missing setting leaves the field null.
                    mObjectInvalidCharacters = string.IsNullOrWhiteSpace(pdaInstelling.Value) ? new List<string>() : pdaInstelling.Value.Split(',').Select(x => x.Trim()).ToList();
                }
            }

            if (mValidationRules == null || !mValidationRules?.Any() == true)
                mValidationRules = await mValidationService.GetValidationRulesForType(typeof(Domain.Entities.KeuringsObject));

            if (mCurrentServiceorder == null)
                await LoadCurrentServiceOrder();

            // A full reload happens only while the list is empty and objects are not loaded on
            // search. Otherwise only the selected item is refreshed, so changes made on a detail
            // screen show up on return.
            if (!InspectionObjectSource.Any() && !mLoadObjectsOnSearch)
            {
                var showPlan = await mPdaSettingsService.GetSetting("configShowGroundPlan");
                // A missing setting or text that is not a boolean yields false.
                mShowGroundPlan = bool.TryParse(showPlan?.Value, out var bgrPlan) && bgrPlan;

                showPlan = await mPdaSettingsService.GetSetting("configOpenOrderWhenObjectsInspected");
                mOpenOrderWhenAllObjectsInspected = bool.TryParse(showPlan?.Value, out var bOpenOrderWhenAll) && bOpenOrderWhenAll;

                await ReloadAll();
            }
            else if (mSelectedItem != null)
            {
                await ReloadItem(mSelectedItem);
            }

            if (mSelectedItem != null)
            {
                var chi = InspectionObjectSource?.FirstOrDefault(i =>
                    i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.KeuringsObjectId);
                if (chi != null)
                {
                    // Returning to the list reopens the menu unless a history update or an
                    // explicit request suppressed it. Both flags are cleared, so the suppression
                    // lasts for one activation only.
                    if (!mHistoryUpdating && !mDoNotShowMenuOnActivate)
                        Menu(chi);

                    mHistoryUpdating = false;
                    mDoNotShowMenuOnActivate = false;

                    if (ShowChildObjects)
                        ShowChildren(chi);

                    ScrollToItem(chi);
                }
                else
                {
                    // A selection that is not top-level is looked up among the child objects. Its
                    // parent is found through Parentid, then reloaded and expanded so the child
                    // stays visible.
                    chi = InspectionChildObjectSource?.FirstOrDefault(i =>
                        i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.KeuringsObjectId);

                    if (chi != null)
                    {
                        var p = InspectionObjectSource?.FirstOrDefault(i =>
                            i.KeuringsObject.KeuringsObjectId == mSelectedItem.KeuringsObject.Parentid);

                        if (!mHistoryUpdating && !mDoNotShowMenuOnActivate)
                            Menu(chi);

                        mHistoryUpdating = false;
                        mDoNotShowMenuOnActivate = false;

                        if (p != null)
                        {
                            await ReloadItem(p);
                            ShowChildren(p);
                        }
                    }
                }
            }
        }

        #region Methods

        /// <summary>
        /// Being async void, this returns to the caller at the first await, and callers cannot wait
        /// for the sheet or its result.
        /// </summary>
        public async void Menu(KeuringsObjectListItem item)
        {
            // StateManager is updated before any check, so the current object and result are set
            // even when no menu is shown afterwards.
            StateManager.CurrentKeuringsObject = item.KeuringsObject?.KeuringsObjectId;
            StateManager.CurrentKeuringsResultaat = item.LastKeuringsResultaat?.KeuringsResultaatId;

            var hasValidationError = await mValidationService.HasValidationError(item.KeuringsObject, mValidationRules);
            var invalidCharacteristics = !CheckCharacteristics(item.KeuringsObject);

            // The first tap on an object opens its detail directly when CheckCharacteristics
            // passes or a validation error exists. A second tap on the same object falls through
            // to the menu. For example, if A is tapped twice, the first tap gives the detail and
            // the second gives the sheet.
            if ((mLastCheckedObjectId == null || mLastCheckedObjectId != StateManager.CurrentKeuringsObject) && (!invalidCharacteristics || hasValidationError))
            {
                mLastCheckedObjectId = StateManager.CurrentKeuringsObject;
                OpenDetail(item);
                return;
            }

            mLastCheckedObjectId = StateManager.CurrentKeuringsObject;

            // The check and the set happen under one lock, so a second call that arrives while a
            // sheet is pending returns without building another. Items without Categorieid never
            // get a menu.
            lock (mMenuLockObject)
            {
                if (mMenuLock || item?.KeuringsObject?.Categorieid == null)
                    return;

                mMenuLock = true;
            }

            // Example title: number 12, Soort "X", Type "Y", Bouwjaar 1998 give "12: X-Y" on the
            // first line and "1998 - " followed by Lokatiepad on the second.
            var sMenuTitle = item.KeuringsObject?.Nummmer + ": " + item.Soort + "-" + item.Type + "\r\n" + item.KeuringsObject?.Bouwjaar + " - " + item.KeuringsObject?.Lokatiepad;

            var actionSheetOption = new List<CustomActionSheetOption>
                { new CustomActionSheetOption(AppResources.DetailLabel, new Command(() =>
                {
                    OpenDetail(item);
                }), "fas-info-circle") };
            
            // Options beyond Detail are added only when CheckCharacteristics returns false and
            // HasValidationError is false. In every other case the sheet offers Detail alone.
            if (invalidCharacteristics && !hasValidationError)
            {
                var historyOption = new CustomActionSheetOption(AppResources.HistoryButton, new Command(() =>
                {
                    OpenHistory(item);
                }), "fas-history");

                // In view-only mode the sheet stops at Detail and History.
                if (ViewOnly)
                {
                    actionSheetOption.Add(historyOption);
                }
                else
                {
                    var addSubObjectOption = new CustomActionSheetOption(AppResources.NEW_SUB_OBJECT, new AsyncCommand(() => CreateNewChildAndOpen(item)), "far-plus-square");
                    var addObjectOption = new CustomActionSheetOption(AppResources.NEW_OBJECT, new AsyncCommand(() => CreateNewAndOpen(false, false)), "fas-plus");

                    // Plain objects, and any object while children are shown, get the inspection,
                    // action and history entries. A parent in the top-level view gets the
                    // add-sub-object entry in their place.
                    if (!item.IsParent || ShowChildObjects)
                    {
                        actionSheetOption.Add(new CustomActionSheetOption(item.LastKeuringsResultaat != null ? AppResources.LastInspectionResult : AppResources.KoLvDirectOK,
                            new AsyncCommand(() => NavigateView(item), null, Logger), "fas-check"));

                        actionSheetOption.Add(new CustomActionSheetOption(AppResources.ActionButton,
                            ReactiveCommand.CreateFromTask(() => NavigateView(item, true)), "fas-tasks"));

                        actionSheetOption.Add(historyOption);
                    }
                    else
                    {
                        actionSheetOption.Add(addSubObjectOption);
                    }

                    // A parent with no inspection result yet gets a direct OK for itself and all
                    // its sub-objects.
                    if (item.IsParent && item.LastKeuringsResultaat == null)
                    {
                        actionSheetOption.Add(new CustomActionSheetOption(AppResources.KoLvDirectOK + AppResources.KeuringsObjectenListViewModel___alles,
                            new AsyncCommand(() => DirectOkParentOfSubobjects(item)), "fas-check"));
                    }


                    // In the child view a new object is created as a sub-object of this item; in
                    // the top-level view it is a new independent object.
                    actionSheetOption.Add(ShowChildObjects ? addSubObjectOption : addObjectOption);

                    actionSheetOption.Add(mCopyActionOption);

                    actionSheetOption.Add(new CustomActionSheetOption(AppResources.DELETE_OBJECT, new AsyncCommand(() => DeleteInspectionObject(item)), "far-trash-alt"));

                    actionSheetOption.Add(mCopyBulk);

                    // The layout option appears only for non-child objects when the ground-plan
                    // setting is on. Its command also releases mMenuLock.
                    if (!item.IsChild && mShowGroundPlan)
                    {
                        actionSheetOption.Add(new CustomActionSheetOption(AppResources.LayoutLocationLabel, new Command(() =>
                        {
                            OpenLayout(item);

                            mMenuLock = false;
                        }), "fas-search-location"));
                    }
                }
            }


            // The finally block below clears mMenuLock once the sheet is shown; the chosen option
            // runs its own command.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
                    {
                        Title = sMenuTitle,
                        Options = actionSheetOption
                    });
                }
                catch (Exception e)
                {
                    // Failures while showing the sheet are only logged. The finally block still
                    // releases the lock, so later taps are not blocked.
                    Logger.WriteError(e);
                }
                finally
                {
                    lock (mMenuLockObject)
                    {
                        mMenuLock = false;
                    }
                }
            });
        }

        #endregion
    }
}
