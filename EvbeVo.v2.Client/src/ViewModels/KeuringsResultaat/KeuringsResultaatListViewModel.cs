/*
 * Shows the inspection-result history of the current inspection object, along with its parts
 * requests grouped by day and its additional actions. LoadAsync reads the object id from
 * StateManager, loads results newest first, resolves their display texts and adds parts-request
 * advice lines to the matching history entries. Selecting a history entry opens an action sheet to
 * view, copy, fetch photos for or delete that result. Selecting an additional action opens a
 * year/month popup: saving attaches the action to an existing or new result, and deleting removes
 * the object's last such action. SkipHistoryCommand closes popups or the page and then runs
 * AfterHistoryCommand; it also sets mDirectClose, so any later LoadAsync pops the page instead of
 * reloading.
 */
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Generic;
using static EvbeVo.v2.Shared.Common.Constantes;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfNumericUpDown.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.Domain.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.QrCode;
using Newtonsoft.Json;
using NLog;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using Plugin.Media.Abstractions;
using Exception = System.Exception;
using Rg.Plugins.Popup.Pages;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat {
    using ServiceOrder = global::EvbeVo.v2.Client.Domain.Entities.ServiceOrder;
    using KeuringsResultaat = EvbeVo.v2.Client.Domain.Entities.KeuringsResultaat;
    using KeuringsObject = EvbeVo.v2.Client.Domain.Entities.KeuringsObject;

    /// <summary>
    /// Screen for the result list, where most actions run as async void handlers started by
    /// bindings, commands or property setters.
    /// </summary>
    public class KeuringsResultaatListViewModel : CYSANOScreen {
        /// <summary>
        /// One action-sheet config is reused for every selection; its Options are replaced each
        /// time. Cancelling clears the result selection both here and in StateManager.
        /// </summary>
        readonly TALNOFENActionSheetConfig mTalnofenActionSheetConfig;
        readonly IInspectionObjectService mInspectionObjectService;
        readonly IGenericDataService<KeuringsResultaatVervangenOnderdeel> mReplacedPartService;
        readonly IGenericDataService<PartsRequest> mPartsRequestService;
        readonly IGenericDataService<KeuringsResultaatBevindingen> mInspectionResultActionService;
        readonly IInspectionResultService mInspectionResultService;
        readonly IChecklistService mChecklistService;
        readonly IAdditionalActionService mAdditionalActionService;
        /// <summary>
        /// Entity loaded by LoadAsync and later used by the copy and the popup's build-year check,
        /// so it is null until the first load has run.
        /// </summary>
        KeuringsObject mCurrentKeuringsobject;
        /// <summary>
        /// Makes SkipHistoryCommand act at most once, because nothing in this class sets it back to
        /// false.
        /// </summary>
        bool mSkipHistoryCommandBlock;
        /// <summary>
        /// Set by SkipHistoryCommand; after that, LoadAsync pops the page instead of loading data.
        /// </summary>
        bool mDirectClose;
        private List<KeuringsResultaat> mKeuringsResultaten;
        private AsyncObservableCollection<KeuringsResultaatHistoryObject> mKeuringsResultaatHistory;
        private AsyncObservableCollection<ExtraHandelingVanObject> mExtraHandelingVanObjects;
        private AsyncObservableCollection<GroupedListViewItems<PartRequestHistoryObject>> mPartRequestHistory;
        /// <summary>
        /// A non-null value opens the edit popup for that additional action, and the popup handler
        /// puts it back to null once the popup has disappeared.
        /// </summary>
        private ExtraHandelingVanObject? mSelectedExtraHandeling;
        private KeuringsResultaatHistoryObject mCurrentKeuringsResultaat;
        private int mCurrentPageIndex;
        private bool mUpdatingHistory;
        /// <summary>
        /// Navigation target run by SkipHistoryCommand after closing; with no target the command
        /// still sets both flags but navigates nowhere.
        /// </summary>
        private NavigateHelper<KeuringsResultaatViewModel> mAfterHistoryCommand;
        private ICommand mSkipHistoryCommand;
        /// <summary>
        /// When true, neither selection handler opens anything, and the detail page receives the
        /// same flag.
        /// </summary>
        private bool mViewOnly;

        public KeuringsResultaatListViewModel(
            IInspectionObjectService inspectionObjectService,
            IInspectionResultService inspectionResultService,
            IChecklistService checklistService,
            IAdditionalActionService additionalActionService,
            IGenericDataService<KeuringsResultaatVervangenOnderdeel> replacedPartService,
            IGenericDataService<PartsRequest> partsRequestService,
            IGenericDataService<KeuringsResultaatBevindingen> inspectionResultActionService) {
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentNullException(nameof(inspectionObjectService));
            mInspectionResultService = inspectionResultService ?? throw new ArgumentNullException(nameof(inspectionResultService));
            mChecklistService = checklistService ?? throw new ArgumentNullException(nameof(checklistService));
            mAdditionalActionService = additionalActionService ?? throw new ArgumentNullException(nameof(additionalActionService));
            mReplacedPartService = replacedPartService ?? throw new ArgumentNullException(nameof(replacedPartService));
            mPartsRequestService = partsRequestService ?? throw new ArgumentNullException(nameof(partsRequestService));
            mInspectionResultActionService = inspectionResultActionService ?? throw new ArgumentNullException(nameof(inspectionResultActionService));

            // Sets its flags before the null check, so even a call without AfterHistoryCommand
            // blocks later calls and makes the next LoadAsync close the page.
            SkipHistoryCommand = new Command(async () => {
                if (mSkipHistoryCommandBlock) return;
                mSkipHistoryCommandBlock = true;
                mDirectClose = true;
                if (AfterHistoryCommand != null) {
                    // Pops open popups when there are any, and otherwise pops the current page.
                    if (PopupNavigation.PopupStack.Count > 0) {
                        await PopupNavigation.PopAllAsync(animate: true);
                    } else {
                        await Navigator.PopAsync();
                    }
                    // Closes this screen before navigating on, so CloseAsync stores the current
                    // object as PreviousKeuringsObject first.
                    await CloseAsync();
                    AfterHistoryCommand?.Navigate(animated: true);
                }
            });
            // Both collections are created here because LoadAsync clears them rather than
            // replacing them.
            PartRequestHistory = new AsyncObservableCollection<GroupedListViewItems<PartRequestHistoryObject>>();
            KeuringsResultaatHistory = new AsyncObservableCollection<KeuringsResultaatHistoryObject>();
            mTalnofenActionSheetConfig = new TALNOFENActionSheetConfig {
                Title = AppResources.MenuButton,
                OnCancel = new Command(() => {
                    // Clearing the selection through the property runs
                    // OnCurrentKeuringsResultaatChanged with null, which returns at once, so no
                    // new sheet opens.
                    StateManager.CurrentKeuringsResultaat = null;
                    CurrentKeuringsResultaat = null;
                })
            };
        }

        /// <summary>
        /// All setters below skip the change notification when Equals reports the value as
        /// unchanged.
        /// </summary>
        public List<KeuringsResultaat> KeuringsResultaten {
            get => mKeuringsResultaten;
            set {
                if (Equals(mKeuringsResultaten, value)) return;
                mKeuringsResultaten = value;
                OnPropertyChanged(nameof(KeuringsResultaten));
            }
        }

        public AsyncObservableCollection<KeuringsResultaatHistoryObject> KeuringsResultaatHistory {
            get => mKeuringsResultaatHistory;
            set {
                if (Equals(mKeuringsResultaatHistory, value)) return;
                mKeuringsResultaatHistory = value;
                OnPropertyChanged(nameof(KeuringsResultaatHistory));
            }
        }

        public AsyncObservableCollection<ExtraHandelingVanObject> ExtraHandelingVanObjects {
            get => mExtraHandelingVanObjects;
            set {
                if (Equals(mExtraHandelingVanObjects, value)) return;
                mExtraHandelingVanObjects = value;
                OnPropertyChanged(nameof(ExtraHandelingVanObjects));
            }
        }

        public AsyncObservableCollection<GroupedListViewItems<PartRequestHistoryObject>> PartRequestHistory {
            get => mPartRequestHistory;
            set {
                if (Equals(mPartRequestHistory, value)) return;
                mPartRequestHistory = value;
                OnPropertyChanged(nameof(PartRequestHistory));
            }
        }

        public ExtraHandelingVanObject? SelectedExtraHandeling {
            get => mSelectedExtraHandeling;
            set {
                if (Equals(mSelectedExtraHandeling, value)) return;
                mSelectedExtraHandeling = value; 
                // The handler runs before PropertyChanged fires; since it is async void, the
                // notification follows as soon as the handler reaches its first await.
                OnSelectedExtraHandelingChanged();
                OnPropertyChanged(nameof(SelectedExtraHandeling));
            }
        }

        public KeuringsResultaatHistoryObject CurrentKeuringsResultaat {
            get => mCurrentKeuringsResultaat;
            set {
                if (Equals(mCurrentKeuringsResultaat, value)) return;
                mCurrentKeuringsResultaat = value;
                // The action sheet opens synchronously inside this setter, before listeners are
                // notified.
                OnCurrentKeuringsResultaatChanged();
                OnPropertyChanged(nameof(CurrentKeuringsResultaat));
            }
        }

        /// <summary>
        /// LoadAsync sets this to 0 and back to force a notification after every reload.
        /// </summary>
        public int CurrentPageIndex {
            get => mCurrentPageIndex;
            set {
                if (mCurrentPageIndex == value) return;
                mCurrentPageIndex = value;
                OnPropertyChanged(nameof(CurrentPageIndex));
            }
        }

        /// <summary>
        /// When true, saving or deleting an additional action while no action has a negative
        /// Verschil asks the user whether to move on.
        /// </summary>
        public bool UpdatingHistory {
            get => mUpdatingHistory;
            set {
                if (mUpdatingHistory == value) return;
                mUpdatingHistory = value;
                OnPropertyChanged(nameof(UpdatingHistory));
            }
        }

        public NavigateHelper<KeuringsResultaatViewModel> AfterHistoryCommand {
            get => mAfterHistoryCommand;
            set {
                if (Equals(mAfterHistoryCommand, value)) return;
                mAfterHistoryCommand = value;
                OnPropertyChanged(nameof(AfterHistoryCommand));
            }
        }

        public ICommand SkipHistoryCommand {
            get => mSkipHistoryCommand;
            set {
                if (Equals(mSkipHistoryCommand, value)) return;
                mSkipHistoryCommand = value;
                OnPropertyChanged(nameof(SkipHistoryCommand));
            }
        }

        public override string Title => AppResources.KeuringsResultaatListViewModel__Keuringsresultaat_list;

        public bool ViewOnly {
            get => mViewOnly;
            set {
                if (mViewOnly == value) return;
                mViewOnly = value;
                OnPropertyChanged(nameof(ViewOnly));
            }
        }
        #region Implementation

        /// <summary>
        /// Also called after a delete and from both popup commands. Errors end in the catch and are
        /// only logged, which can leave the lists partly filled.
        /// </summary>
        public async Task LoadAsync() {
            try {
                var currentKeuringsObject = StateManager.CurrentKeuringsObject;
                // Als de currentkeuringsobject leeg is moet de vorige ingevuld worden, dit is een opening, in principe altijd ingevuld, maar voor de zekerheid
                if (currentKeuringsObject == null) {
                    StateManager.CurrentKeuringsObject = StateManager.PreviousKeuringsObject;
                }
                // A flagged screen only pops itself and returns after a short delay, without
                // loading anything.
                if (mDirectClose) {
                    await Navigator.PopAsync(true);
                    await Task.Delay(100);
                    return;
                }
                // Both history lists are cleared first, so a repeated load does not add
                // duplicates; KeuringsResultaten is replaced as a whole further down.
                KeuringsResultaatHistory.Clear();
                PartRequestHistory.Clear();

                mCurrentKeuringsobject = await DataService.Get<KeuringsObject>(StateManager.CurrentKeuringsObject);

                #region Bouw de lijsten 
                // Started on the thread pool before the results query, so both run at the same
                // time; the task is awaited only when ExtraHandelingVanObjects is set. Guid.Empty
                // is used when no object id is set.
                var extraHandelingList = Task.Run(() => ExtraHandelingVanObject.List(DataService, StateManager.CurrentKeuringsObject ?? Guid.Empty));
                // Sorted by Keuringsdatum descending, so the first match in later lookups is the
                // most recent result.
                KeuringsResultaten = await DataService.GetOrderedListDecending<KeuringsResultaat, DateTime?>(x => x.KeuringsObjectId == mCurrentKeuringsobject.KeuringsObjectId, x => x.Keuringsdatum);
                // Only results with a VervolgAktieId get a history entry, but every result stays
                // in KeuringsResultaten for the action sheet and the popup lookups.
                foreach (var item in KeuringsResultaten.Where(c => c.VervolgAktieId.HasValue)) {
                    var keuringsResultaatVervolgAktie = await DataService.Get<StamtabelKeuringsResultaatVervolgAktie>(item.VervolgAktieId);
                    // A follow-up action described as "Geen", or one that is not found, leaves
                    // Vervolgaktie unchanged.
                    if (keuringsResultaatVervolgAktie != null && keuringsResultaatVervolgAktie.Omschrijving != "Geen")
                        item.Vervolgaktie = !Globals.UseThirdLanguage ? keuringsResultaatVervolgAktie.Omschrijving : keuringsResultaatVervolgAktie.ThirdLanguageDescription;
                    if (Globals.UseThirdLanguage) {
                        // Looks up the choice-list entry in group 1000 whose LijstId equals
                        // StatusId, and falls back to Omschrijving when there is no third-language
                        // text. Status becomes null when no entry is found.
                        var kStatus = await DataService.Get<Keuzelijst>(x => x.GroepId == 1000 && x.LijstId == item.StatusId);
                        item.Status = kStatus?.ThirdLanguageDescription ?? kStatus?.Omschrijving;
                    }
                    KeuringsResultaatHistory.Add(new KeuringsResultaatHistoryObject(item));
                }
                ExtraHandelingVanObjects = new AsyncObservableCollection<ExtraHandelingVanObject>(await extraHandelingList);
                await Task.Yield();
                // Parts requests are filtered by the object id and do not depend on the history
                // filter above.
                var partsRequests = await DataService.GetList<PartsRequest>(x => x.KoId == StateManager.CurrentKeuringsObject);
                foreach (var part in partsRequests) {

                    var artikel = await DataService.Get<StamtabelArtikelen>(part.ArtikelId);
                    var artStr = !Globals.UseThirdLanguage ? artikel?.Omschrijving : artikel?.ThirdLanguageDescription;
                    // Tuple of short date text, article number, localized description, quantity
                    // text and article id, added to the group for its date.
                    var sender = (part.Datum.ToShortDateString(), part.ArtNummer, artStr, part.ArtAantal?.ToString(), part.ArtikelId);
                    // Groups by the short date string, so requests made on the same day share one
                    // group. Groups appear in the order in which their first request is read.
                    if (PartRequestHistory.All(c => c.Key != sender.Item1)) {
                        PartRequestHistory.Add(new GroupedListViewItems<PartRequestHistoryObject>(sender.Item1));
                    }
                    PartRequestHistory.First(c => c.Key == sender.Item1).Add(sender);
                    // True when some history entry has the request's KrId. For example, a request
                    // with quantity 2 adds the line "2x" plus its description to that entry's
                    // advice; a null quantity gives just "x" before the description.
                    if (!KeuringsResultaatHistory.All(c => c.KeuringsResultaatId != part.KrId)) {
                        var item = KeuringsResultaatHistory.First(c => c.KeuringsResultaatId == part.KrId);
                        item.AdviesList.Add($"{part.ArtAantal}x {artStr}");
                        item.AdviesArtikelen = string.Join(Environment.NewLine, item.AdviesList);
                        // Change is raised for the whole collection property after each advice
                        // update.
                        NotifyOfPropertyChange(() => KeuringsResultaatHistory);
                    }
                }
                #endregion
                // Toggles the index to 0 and back to raise two notifications, for example 2 to 0
                // to 2. When the index is already 0, both assignments are equal and nothing fires.
                await Task.Run(() => {
                    var indx = CurrentPageIndex;
                    CurrentPageIndex = 0;
                    CurrentPageIndex = indx;
                });

            } catch (Exception ex) {
                Logger.WriteError(ex);
            }
        }

        #endregion
        [UsedImplicitly]
        public void OnCurrentKeuringsResultaatChanged() {
            // A null selection, as set by the sheet's OnCancel, returns here, so clearing never
            // reopens the sheet.
            if (CurrentKeuringsResultaat == null) return;
            if (ViewOnly) return;

            // Matching is by id against KeuringsResultaten, so the history entry must come from
            // the same load as that list.
            var sel = KeuringsResultaten.FirstOrDefault(c => c.KeuringsResultaatId == CurrentKeuringsResultaat.KeuringsResultaatId);
            if (sel == null) return;
            StateManager.CurrentKeuringsResultaat = sel.KeuringsResultaatId;

            var actionList = new List<CustomActionSheetOption> {
                new CustomActionSheetOption(AppResources.DetailLabel, new Command(() => {
                    OpenDetail(sel);
                }),"fas-info-circle"),
                new CustomActionSheetOption("Kopieer keuring", new Command(() => {
                    // CopyAsync is async void, so the command returns before the confirmation is
                    // answered.
                    CopyAsync(sel);
                }),"far-copy"),
                new CustomActionSheetOption(AppResources.FetchInspectionPhotos, new Command(() => {
                    FetchInspectionPhotos(sel);
                }),"fas-image")
            };
            // Deleting is offered only for results tied to the current service order or to no
            // service order at all.
            if (sel.ServiceOrderId == StateManager.CurrentServiceOrder || sel.ServiceOrderId == Guid.Empty) {
                actionList.Add(new CustomActionSheetOption("Verwijder keuring", new Command(() => {
                    Delete(sel);
                }),"far-trash-alt"));
            }
            mTalnofenActionSheetConfig.Options = actionList;
            UserDialogs.ActionSheet(mTalnofenActionSheetConfig);
        }

        void FetchInspectionPhotos(KeuringsResultaat inspectionResult) {
            Navigator.For<KeuringsResultaatGalleryViewModel>().WithParam(x => x.KeuringsResultaatId, inspectionResult.KeuringsResultaatId).Navigate();
        }

        public void OpenDetail(KeuringsResultaat ko) {
            Navigator.For<KeuringsResultaatViewModel>().WithParam(x => x.CurrentKeuringsResultaat, ko).WithParam(x => x.DoDispose, false).WithParam(x => x.ViewOnly, ViewOnly).Navigate();
        }


        public async void Delete(KeuringsResultaat kr) {
            try {
                if (kr == null) {
                    await UserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                    return;
                } else {
                    var deleteConfirmConfig = new ConfirmConfig {
                        Message = AppResources.CONFIRM_DELETE,
                        Title = string.Empty,
                        OkText = AppResources.DeleteButton,
                        CancelText = AppResources.CANCEL
                    };
                    if (!await UserDialogs.ConfirmAsync(deleteConfirmConfig)) return;
                    UserDialogs.ShowLoading(AppResources.KeuringsResultaatListViewModel__DELETING);
                    // Dependent records (replaced parts, parts requests, checklist, findings) are
                    // deleted before the result itself, and the lists are reloaded afterwards.
                    await mReplacedPartService.DeleteAsync(x => x.KeuringsResultaatId == kr.KeuringsResultaatId);
                    await mPartsRequestService.DeleteAsync(x => x.KrId == kr.KeuringsResultaatId);
                    await mChecklistService.DeleteAsync(x => x.KeuringsResultaatId == kr.KeuringsResultaatId);
                    await mInspectionResultActionService.DeleteAsync(x => x.KeuringsResultaatId == kr.KeuringsResultaatId);
                    await mInspectionResultService.DeleteAsync(x => x.KeuringsResultaatId == kr.KeuringsResultaatId);
                    await LoadAsync();
                }
            } catch (Exception ex) {
                Logger.WriteError(ex);
            } finally {
                // HideLoading runs on every path, including the early returns where no loading
                // indicator was shown.
                UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Confirms, then copies the result onto the last loaded object and the current service
        /// order, and opens the copy as editable.
        /// </summary>
        public async void CopyAsync (KeuringsResultaat krToCopy) {
            if (krToCopy == null) {
                await UserDialogs.AlertAsync(AppResources.NOTHING_SELECTED);
                return;
            } else {
                var deleteConfirmConfig = new ConfirmConfig {
                    Message = AppResources.ConfirmGeneric,
                    Title = "Kopieer keuringsresultaat",
                    OkText = AppResources.OK,
                    CancelText = AppResources.CANCEL
                };
                if (!await UserDialogs.ConfirmAsync(deleteConfirmConfig)) return;
                    var item = await mInspectionResultService.Copy(krToCopy, mCurrentKeuringsobject, StateManager.CurrentServiceOrder);
                Navigator.For<KeuringsResultaatViewModel>().WithParam(x => x.CurrentKeuringsResultaat, item).WithParam(x => x.DoDispose, false).WithParam(x => x.ViewOnly, false).Navigate();

            } 
        }

        [UsedImplicitly]
        public async void OnSelectedExtraHandelingChanged () {
            if (SelectedExtraHandeling == null) return;
            if (ViewOnly) return;
            StackLayout stackLayout;
            var ehvoI = SelectedExtraHandeling.Value;

            stackLayout = new StackLayout {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White
            };

            // The labels bind to Omschrijving and Bouwjaar through the BindingContext set below.
            Functions.MakeDisplayLabel(new Binding("Omschrijving"), stackLayout);
            Functions.MakeDisplayLabel(new Binding("Bouwjaar"), stackLayout);
            // Uses the earlier of the planned year and the current year, so a planned year in the
            // future becomes the current year and stays within the picker's Maximum.
            var year = DateTime.Now.Year > ehvoI.UitvoerenOp.Year ? ehvoI.UitvoerenOp.Year : DateTime.Now.Year;
            var ehjPicker = new SfNumericUpDown {
                Value = year,
                EnableGroupSeparator = false,
                MaximumDecimalDigits = 0,
                Minimum = 1900,
                Maximum = DateTime.Now.Year,
                SpinButtonAlignment = SpinButtonAlignment.Both,
                TextAlignment = TextAlignment.Center,
                IsEnabled = true
            };
            stackLayout.Children.Add(ehjPicker);
            SfNumericUpDown ehmPicker = null;
            // Only actions with a frequency below 12 get a month picker; otherwise the save uses
            // month 1.
            if (ehvoI.EhFrequentie < 12) {
                ehmPicker = new SfNumericUpDown {
                    Value = ehvoI.UitvoerenOp.Month,
                    EnableGroupSeparator = false,
                    MaximumDecimalDigits = 0,
                    Minimum = 1,
                    Maximum = 12,
                    SpinButtonAlignment = SpinButtonAlignment.Both,
                    TextAlignment = TextAlignment.Center,
                    IsEnabled = true
                };
                stackLayout.Children.Add(ehmPicker);
            }
            stackLayout.BindingContext = ehvoI;
            // Signaled when the popup page disappears, which lets this handler continue after the
            // popup's await.
            var amrse = new AsyncManualResetEvent();
            var popupPageViewModel = new PopupPageViewModel(stackLayout) {
                OkButtonCommand = new AsyncCommand(async () => {
                    // An empty year picker counts as 1950 and a missing month picker as 1.
                    var year = Convert.ToInt32(ehjPicker.Value ?? 1950);
                    var year2 = Convert.ToInt32(ehmPicker?.Value ?? 1);
                    // A year before the object's build year is rejected and the popup stays open.
                    if (year < mCurrentKeuringsobject.Bouwjaar) {
                        await UserDialogs.AlertAsync(AppResources.ActionYearLowerThenBuildYear);
                        return;
                    }
                    var planningDates = await DataService.GetList<ServiceOrder, DateTime?>(q => q.ServiceOrderId == StateManager.CurrentServiceOrder, t => t.Planmaand);
                    var datePlanning = planningDates.FirstOrDefault();
                    // For actions with a frequency of 12 or more, choosing the year of the service
                    // order's Planmaand asks for confirmation first.
                    if (datePlanning is { Year: var datumPlanningJaar } && year == datumPlanningJaar && ehvoI.EhFrequentie >= 12) {
                        var doContinue = await UserDialogs.ConfirmAsync(AppResources.KeuringsResultaatListViewModel_OnSelectedExtraHandelingChanged_, null, AppResources.Yes, AppResources.No);
                        if (!doContinue) return;
                    }

                    // Reuses the newest result in the chosen year when the frequency is 12 or
                    // more, and otherwise one in the chosen year and month. For example, frequency
                    // 6 with month 3 matches a result dated March of that year.
                    var kr = KeuringsResultaten.FirstOrDefault(q => (ehvoI.EhFrequentie >= 12 && q.Keuringsdatum?.Year == year) ||
                                                                    (q.Keuringsdatum?.Year == year && q.Keuringsdatum?.Month == year2));
                    // With no match, a new started normal inspection is created, dated the first
                    // day of the chosen month.
                    var krId = kr?.KeuringsResultaatId ?? (await mInspectionResultService.CreateInspectionResult(DataService.Licentie, mCurrentKeuringsobject, DataService.CurrentEngineer, Guid.Empty, CurrentServiceman.StandaardMagazijnid, KeuringsStatus.Begonnen, true, new DateTime(year, year2, 1), EvbeVo.v2.Shared.Common.Constantes.KeuringsType.NormaleKeuring, false, false)).KeuringsResultaatId;

                    await mChecklistService.CreateAdditionalActionAsync(ehvoI.EhId, krId, false, true);
                    await LoadAsync();
                    if (PopupNavigation.PopupStack.Count > 0) {
                        await PopupNavigation.PopAllAsync(animate: true);
                    }

                    // When no additional action has a negative Verschil and UpdatingHistory is
                    // set, the user may go on through SkipHistoryCommand.
                    if (!ExtraHandelingVanObjects.Any(x => x.Verschil < 0) && UpdatingHistory) {
                        var doGo = await UserDialogs.ConfirmAsync(AppResources.KrLvOpenKrNaEhUpdate);
                        if (doGo) {
                            SkipHistoryCommand?.Execute(null);
                        }
                    }
                }),
                CancelButtonCommand = new AsyncCommand(async () => {
                    // The cancel button is labeled as delete. An action without a Uitgevoerd date
                    // is not deleted, and the flow simply moves on through SkipHistoryCommand.
                    if (!ehvoI.Uitgevoerd.HasValue) {
                        SkipHistoryCommand?.Execute(null);
                        return;
                    }
                    if (!await UserDialogs.ConfirmAsync(AppResources.CONFIRM_DELETE)) {
                        SkipHistoryCommand?.Execute(null);
                        return;
                    }

                    // Deletion happens only when a relation is set and that relation has service
                    // orders; without a relation the list just reloads.
                    if (StateManager.CurrentRelatie.HasValue) {
                        var serviceOrders = await DataService.GetList<ServiceOrder>(x => x.RelatieId == StateManager.CurrentRelatie);
                        if (serviceOrders == null || !serviceOrders.Any()) {
                            SkipHistoryCommand?.Execute(null);
                            return;
                        }
                        // A false result means nothing was deleted, which the user is told.
                        if (!await mAdditionalActionService.DeleteLastAdditionalActionFromObject(KeuringsResultaten, serviceOrders, ehvoI.EhId)) {
                            await UserDialogs.AlertAsync(AppResources.LabelCannotDeleteAA);
                        }
                    }
                    await LoadAsync();
                    if (!ExtraHandelingVanObjects.Any(x => x.Verschil < 0) && UpdatingHistory) {
                        var doGo = await UserDialogs.ConfirmAsync(AppResources.KrLvOpenKrNaEhUpdate);
                        if (doGo) {
                            // Here the screen closes itself instead of running SkipHistoryCommand.
                            await CloseAsync();
                            return;
                        }
                    }
                    if (PopupNavigation.PopupStack.Count > 0) {
                        await PopupNavigation.PopAllAsync(animate: true);
                    }
                }),
                OkText = AppResources.SaveButton,
                CancelText = AppResources.DeleteButton
            };

            try {
                var eventHandler = new EventHandler((s, e) => {
                    amrse.Set();
                });
                // The popup is pushed only when the resolved page is a PopupPage; its Disappearing
                // event releases the wait below.
                if (Navigator.GetPageForViewModel<PopupPageViewModel>(popupPageViewModel) is PopupPage page) {
                    page.Disappearing += eventHandler;
                    await PopupNavigation.PushAsync(page);
                }
                await amrse.WaitAsync();
                // Putting this back to null runs the handler again, which returns at once on the
                // null check.
                SelectedExtraHandeling = null;
            } finally {
                // The popup view model is disposed whether the wait finished or threw.
                popupPageViewModel.Dispose();
            }
        }

        #region Overrides

        /// <summary>
        /// Data is loaded before base activation, on every activation, so a flagged screen closes
        /// as soon as it becomes active.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken) {
            await LoadAsync();
            await base.OnActivateAsync(cancellationToken);
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        #endregion

        public override async Task CloseAsync() {
            // Saved so that LoadAsync can restore it when the current object is empty on the next
            // opening.
            StateManager.PreviousKeuringsObject = StateManager.CurrentKeuringsObject;
            await base.CloseAsync();
        }

        #endregion
    }
}
