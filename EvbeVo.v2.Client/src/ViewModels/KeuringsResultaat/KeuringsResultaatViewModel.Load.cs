/*
 * Loads everything the inspection-result screen needs, on a background task: PDA settings,
 * follow-up action and status lists, inspection types, the current inspection object, and the
 * current service order with its sub order. It then looks up the inspection result for the current
 * object and service order. When none exists and an inspection object is selected, it creates one
 * and records that with the activity tracker. With a result in hand it applies the follow-up
 * filter setting, selects the stored follow-up action, loads the checklist view model and sets the
 * status icon and colour. LoadCompleted and mLoadLock tell other code whether a load is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

using ReactiveUI;

using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using static EvbeVo.v2.Shared.Common.Constantes;

using Caliburn.Micro;


using Acr.UserDialogs;

using Microsoft.EntityFrameworkCore;

using NLog;

using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat
{
    using KeuringsType = EvbeVo.v2.Shared.Common.Constantes.KeuringsType;

    public partial class KeuringsResultaatViewModel : CYSANOScreen
    {
        /// <summary>
        /// Errors inside the body are logged and swallowed, so the returned task completes normally
        /// even when loading fails.
        /// </summary>
        public Task LoadAsync()
        {
            return Task.Run(async () =>
            {
                // Records whether this call set mLoadLock, so that the finally block releases only
                // a lock this call took.
                var ownsLoadLock = false;
                try
                {
                    // This guard makes a second LoadAsync call a no-op while one is running; it
                    // does not queue the call. Only the call that took it clears it again in the
                    // finally block, even after an exception or an early alert.
                    if (!mLoadLock)
                    {
                        mLoadLock = true;
                        ownsLoadLock = true;

                        // Stays false until one of the later assignments or the finally block
                        // marks the load as done.
                        LoadCompleted = false;
                        // One query fetches all three settings, and each is then picked by name. A
                        // setting that is absent gives null.
                        var pdaInstellingen = await mPdaSettingsService.GetAllAsync(
                            q => q.Setting == "configCreateDeliveryOrderOnNewDelivery"
                                 || q.Setting == "configAssignNextInspectionDate"
                                 || q.Setting == "configFilterVervolgActiesStatusNieuwGeleverd");
                        var createDeliveryOrder = pdaInstellingen.FirstOrDefault(q => q.Setting == "configCreateDeliveryOrderOnNewDelivery");
                        var assignNextInspectionDate = pdaInstellingen.FirstOrDefault(q => q.Setting == "configAssignNextInspectionDate");
                        var filterVervolgActiesStatusNieuwGeleverd = pdaInstellingen.FirstOrDefault(q => q.Setting == "configFilterVervolgActiesStatusNieuwGeleverd");
                        // bool.TryParse fails on null or on text other than true or false, in any
                        // case and with surrounding spaces allowed. So "True" enables the option,
                        // while "1" or a missing setting leaves it off.
                        ShowNextInspectionDate = bool.TryParse(assignNextInspectionDate?.Value,out var showNextInspectionDate) && showNextInspectionDate;
                        mCanCreateSubOrder = bool.TryParse(createDeliveryOrder?.Value, out var canCreateSubOrder) && canCreateSubOrder;
                        // Rows without a Volgorde sort as 0. Only rows with Tonen set and a
                        // description are kept. VervolgAktieList starts as a copy of this full
                        // list, and the unfiltered list stays available alongside it.
                        UnfilteredVervolgAktieList = await mRootTableNextInpsectionActionService.GetAllOrderByAsync(q => q.Volgorde ?? 0,
                                                                                                                    q => q.Tonen == true && q.Omschrijving != null);
                        VervolgAktieList = new ObservableCollection<StamtabelKeuringsResultaatVervolgAktie>(UnfilteredVervolgAktieList);

                        // Only active entries of the KeuringsResultaatStatus group are loaded,
                        // ordered by Sortering.
                        InspectionStatuses = await mKeuzelijstService.GetAllOrderByAsync(x => x.Sortering, q => q.GroepId == (short)KeuzeLijstGroep.KeuringsResultaatStatus
                                                                                                                && q.NietActief == false);

                        InspectionTypes = await mInspectionTypeService.GetAllAsync();

                        // Awaited before the lookup and creation below, both of which read
                        // mCurrentKeuringsobject.
                        await SetCurrentKeuringsObject();

                        // A single query returns the current service order together with orders
                        // whose mother is the current one. Of those child orders, only the first
                        // becomes mSubServiceOrder.
                        var currentSoResult = await mServiceOrderService.GetAllAsync(q => q.ServiceOrderId == StateManager.CurrentServiceOrder
                                                                                       || q.MoederServiceOrderId == StateManager.CurrentServiceOrder);

                        mCurrentServiceOrder = currentSoResult.FirstOrDefault(x => x.ServiceOrderId == StateManager.CurrentServiceOrder);
                        mSubServiceOrder = currentSoResult.FirstOrDefault(x => x.MoederServiceOrderId == StateManager.CurrentServiceOrder);
                        // When the current service order is not among the loaded results the flag
                        // is false. The flag is true
                        // only when its TypeBon equals this fixed type id, and it is passed on to
                        // CreateInspectionResult.
                        mIsExecuteProposal = mCurrentServiceOrder?.TypeBon == new Guid("68ADA61C-13F1-41EA-AB67-69040FC0B199");

                        // A missing service order id becomes Guid.Empty for both the lookup and
                        // the creation below.
                        var serviceOrderId = StateManager.CurrentServiceOrder ?? Guid.Empty;

                        // A result that was already assigned is kept. Otherwise it is loaded
                        // together with its KeuringsResultaatVervangenOnderdelen.
                        if (CurrentKeuringsResultaat == null)
                        {
                            CurrentKeuringsResultaat = await mInspectionResultService.GetAsync(ir =>
                                                                                    ir.KeuringsObjectId == mCurrentKeuringsobject.KeuringsObjectId
                                                                                    && ir.ServiceOrderId == serviceOrderId, i => i.KeuringsResultaatVervangenOnderdelen);
                        }

                        // A result is created only when the lookup found none and the state
                        // manager holds an inspection object.
                        if (CurrentKeuringsResultaat == null && StateManager.CurrentKeuringsObject != null)
                        {
                            // The loading indicator is hidden again after creation, or in the
                            // catch block if creation throws.
                            UserDialogs.ShowLoading(AppResources.KeuringsResultaatViewModel_Bezig_met_aanmaken___);
                            var inspectionType = await mInspectionResultService.DetermineInspectionType(mCurrentKeuringsobject.KeuringsObjectId, mCurrentServiceOrder?.TypeBon);
                            // A CurrentStatus of 0 is replaced by Goedgekeurd. The boolean after
                            // the inspection type is true for any status other than New.
                            var keuringsResultaat = await mInspectionResultService.CreateInspectionResult(DataService.Licentie,
                                                                                                             mCurrentKeuringsobject,
                                                                                                             DataService.CurrentEngineer,
                                                                                                             serviceOrderId,
                                                                                                             CurrentServiceman.StandaardMagazijnid,
                                                                                                             CurrentStatus == 0 ? KeuringsStatus.Goedgekeurd : CurrentStatus,
                                                                                                             false,
                                                                                                             DateTimeOffset.Now,
                                                                                                             inspectionType,
                                                                                                             CurrentStatus != KeuringsStatus.New,
                                                                                                             mIsExecuteProposal);

                            // Marks the result as created during this load. This skips the status
                            // snapshot below and allows the automatic page pop at the end.
                            mIsNewInspection = true;

                            if (CurrentStatus == KeuringsStatus.New)
                            {
                                // After the checklist has loaded, this makes the load run the
                                // checklist status handler once, unless the status is Delivered,
                                // NewDirect or DeliveredWithDefects.
                                mUpdateStatus = true;
                            }

                            CurrentKeuringsResultaat = keuringsResultaat;

                            // Raised after the new result exists, so that bindings read
                            // CurrentStatus again.
                            NotifyOfPropertyChange(() => CurrentStatus);
                            UserDialogs.HideLoading();

                            // Logs the creation with a UTC time, the new result's Id, and the
                            // related service order, relation and inspection object ids as
                            // strings. Any of these is null when not set.
                            Tracker.AddActivity(new ActivityItem(
                                                    ActivityType.KeuringsResultaat | ActivityType.Create, 
                                                    DateTimeOffset.UtcNow, 
                                                    CurrentKeuringsResultaat?.Id, 
                                                    new (RelatedObjectType, string)[]
                                                        {
                                                            (RelatedObjectType.ServiceOrder, StateManager.CurrentServiceOrder?.ToString()),
                                                            (RelatedObjectType.Relatie, StateManager.CurrentRelatie?.ToString()),
                                                            (RelatedObjectType.KeuringsObject, StateManager.CurrentKeuringsObject?.ToString()),
                                                        }
                            ));
                        }

                        // Neither found nor created: the user is alerted, the load is marked
                        // complete, and the remaining setup is skipped.
                        if (CurrentKeuringsResultaat == null)
                        {
                            await UserDialogs.AlertAsync(AppResources.KeuringsResultaatViewModel_Checklist_kan_niet_bepaalt_worden_);
                            LoadCompleted = true;
                        }
                        else
                        {
                            // Publishes the result id through the state manager for code outside
                            // this view model.
                            StateManager.CurrentKeuringsResultaat = CurrentKeuringsResultaat?.KeuringsResultaatId;

                            if (!string.IsNullOrWhiteSpace(filterVervolgActiesStatusNieuwGeleverd?.Value))
                            {
                                // The setting holds a JSON list of key/value pairs. Only keys that
                                // parse as a Guid are added; a pair with key "abc" adds nothing.
                                // The list is filled before FilterVervolgActies is called.
                                var dictionary = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(filterVervolgActiesStatusNieuwGeleverd.Value);

                                mOptionFilterVervolgActiesStatusNieuwGeleverdIds.AddRange(dictionary.Where(x => Guid.TryParse(x.Key, out _)).Select(x => new Guid(x.Key)));
                            }

                            // Falls back to an empty instance when no listed action matches the
                            // stored id, so SelectedVervolgActie is not left null.
                            SelectedVervolgActie = VervolgAktieList?.FirstOrDefault(x => x.VervolgAktieId == CurrentKeuringsResultaat?.VervolgAktieId) ?? new StamtabelKeuringsResultaatVervolgAktie();
                            FilterVervolgActies();

                            // Keeps the follow-up action id as it was at load time.
                            mOriginalVervolgActie = CurrentKeuringsResultaat?.VervolgAktieId;

                            if (CurrentKeuringsResultaat != null && CurrentKeuringsResultaat.KeuringsTypeId != null)
                            {
                                // The stored id is cast directly to the enum, without a range
                                // check.
                                CurrentKeuringsType = (KeuringsType)(CurrentKeuringsResultaat.KeuringsTypeId.Value);
                            }

                            // Must run after the result is set and before the status handler and
                            // the ChecklistDataSource check below, which both depend on the loaded
                            // checklist.
                            await KeuringsResultaatChecklistViewModel.LoadAsync();

                            if (mUpdateStatus && CurrentStatus != KeuringsStatus.Delivered && CurrentStatus != KeuringsStatus.NewDirect && CurrentStatus != KeuringsStatus.DeliveredWithDefects)
                            {
                                await KeuringsResultaatChecklistViewModel_ChecklistStatusChanged(null);
                            }

                            // For an existing result, the status is kept in mStatusWasAfgekeurd. A
                            // rejected result with no follow-up action and a non-empty checklist
                            // opens page index 1.
                            if (!mIsNewInspection)
                            {
                                mStatusWasAfgekeurd = CurrentKeuringsResultaat?.Status;

                                if (CurrentKeuringsResultaat?.StatusId == ((short)KeuringsStatus.Afgekeurd))
                                {
                                    if (CurrentKeuringsResultaat.VervolgAktieId == Constantes.VERVOLGAKTIE_GEEN && KeuringsResultaatChecklistViewModel.ChecklistDataSource.Count > 0)
                                    {
                                        CurrentPageIndex = 1;
                                    }
                                }
                            }

                            // Maps the current status to the colour and icon shown in the header.
                            var (displayColor, displayIcon) = InspectionResultStatics.ColorToDisplay(CurrentStatus);

                            StatusIconColor = displayColor;
                            StatusIcon = displayIcon;

                            LoadCompleted = true;

                            if (ConfigFile.KeuringDirectOKAltijdTonen == true && LoadCompleted)
                            {
                                // A freshly created inspection that ends up Goedgekeurd is popped
                                // off the navigation stack right away. This happens only when the
                                // config flag is set and the screen was not opened with a
                                // predetermined status.
                                if (mIsNewInspection && CurrentStatus == KeuringsStatus.Goedgekeurd && !FromPredeterminedStatus)
                                {
                                    _ = await Navigator.PopAsync();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the loading indicator is hidden; the user sees
                    // no alert.
                    Logger.WriteError(ex);
                    UserDialogs.HideLoading();
                }
                finally
                {
                    // A call that found the lock taken leaves both fields alone, so the running
                    // load keeps control of LoadCompleted.
                    if (ownsLoadLock)
                    {
                        LoadCompleted = true;
                        mLoadLock = false;
                    }
                }
            });
        }
    }
}
