/*
 * Backs the edit screen for one inspection object with bindable selection and layout properties,
 * validation rules and commands that are all wired in the constructor. Activation reloads the
 * object data every time, but resets the tab and scroll and runs the full init only when the state
 * manager points at a different object than the one last loaded. It also reads two PDA settings
 * that size parts of the view. Closing runs an optional duplicate-number alert, then validation,
 * then a save, and for a new object updates service-order categories and the object list screen.
 * Deactivation drops the scanner subscription and the current service-order session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.ViewModels.Shared;
using EvbeVo.v2.Shared.Common;
using Caliburn.Micro.Xamarin.Forms;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using DynamicData.Kernel;
using NodaTime;
using NLog;
using Nito.AsyncEx;
using Rg.Plugins.Popup;
using Syncfusion.SfTreeView.XForms;
using Syncfusion.Data.Extensions;
using Syncfusion.Data;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ReactiveUI;

namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public partial class KeuringsObjectViewModel : CYSANOValidatingScreen, IIsSingleton
    {
        private ObservableCollection<Keuzelijst> _pictogramKeuzeLijstItems;
        private ObservableCollection<Keuzelijst> _qualityCodeKeuzelijstItems;
        private ObservableCollection<ParentObjectListItem> _parentObjectList;
        private ParentObjectListItem _selectedParentObjectListItem;
        private Keuzelijst _accu;
        private Keuzelijst _lamp;
        private Keuzelijst _picto;
        private Keuzelijst _qualityCode;
        private bool _overrideError;
        private bool _viewOnly;
        private int _tabIndex;
        private bool _resetScroll;
        private bool _showTypeScanning;

        /// <summary>
        /// Setting the same instance does nothing; any other instance raises PropertyChanged,
        /// because ObservableCollection compares by reference even when the items match.
        /// </summary>
        public ObservableCollection<Keuzelijst> PictogramKeuzeLijstItems
        {
            get => _pictogramKeuzeLijstItems;
            set
            {
                if (Equals(_pictogramKeuzeLijstItems, value))
                {
                    return;
                }

                _pictogramKeuzeLijstItems = value;
                OnPropertyChanged(nameof(PictogramKeuzeLijstItems));
            }
        }

        public ObservableCollection<Keuzelijst> QualityCodeKeuzelijstItems
        {
            get => _qualityCodeKeuzelijstItems;
            set
            {
                if (Equals(_qualityCodeKeuzelijstItems, value))
                {
                    return;
                }

                _qualityCodeKeuzelijstItems = value;
                OnPropertyChanged(nameof(QualityCodeKeuzelijstItems));
            }
        }

        public ObservableCollection<ParentObjectListItem> ParentObjectList
        {
            get => _parentObjectList;
            set
            {
                if (Equals(_parentObjectList, value))
                {
                    return;
                }

                _parentObjectList = value;
                OnPropertyChanged(nameof(ParentObjectList));
            }
        }

        /// <summary>
        /// ParentKoDescription has no backing field and is derived from this selection, so the
        /// setter raises it as well; without that the displayed parent text would go stale.
        /// </summary>
        public ParentObjectListItem SelectedParentObjectListItem
        {
            get => _selectedParentObjectListItem;
            set
            {
                if (Equals(_selectedParentObjectListItem, value))
                {
                    return;
                }

                _selectedParentObjectListItem = value;
                OnPropertyChanged(nameof(ParentKoDescription));
                OnPropertyChanged(nameof(SelectedParentObjectListItem));
            }
        }

        /// <summary>
        /// For a selected item with Nummer "12" and Omschrijving "Pomp" this yields "12: Pomp";
        /// with no selection it falls back to the localized no-parent text.
        /// </summary>
        public string ParentKoDescription => SelectedParentObjectListItem != null
            ? SelectedParentObjectListItem.Nummer + ": " +
              SelectedParentObjectListItem.Omschrijving
            : AppResources.NoParentObject;

        /// <summary>
        /// The change hook runs before the notification, so bindings refreshed by the Accu
        /// notification already see whatever the hook updated; an equal value skips both.
        /// </summary>
        public Keuzelijst Accu
        {
            get => _accu;
            set
            {
                if (Equals(_accu, value))
                {
                    return;
                }

                _accu = value;
                OnAccuChanged();
                OnPropertyChanged(nameof(Accu));
            }
        }

        /// <summary>
        /// Same order as Accu: OnLampChanged runs first, then Lamp is announced.
        /// </summary>
        public Keuzelijst Lamp
        {
            get => _lamp;
            set
            {
                if (Equals(_lamp, value))
                {
                    return;
                }

                _lamp = value;
                OnLampChanged();
                OnPropertyChanged(nameof(Lamp));
            }
        }

        /// <summary>
        /// Same order as Accu: OnPictoChanged runs first, then Picto is announced.
        /// </summary>
        public Keuzelijst Picto
        {
            get => _picto;
            set
            {
                if (Equals(_picto, value))
                {
                    return;
                }

                _picto = value;
                OnPictoChanged();
                OnPropertyChanged(nameof(Picto));
            }
        }

        /// <summary>
        /// Same order as Accu: OnQualityCodeChanged runs first, then QualityCode is announced.
        /// </summary>
        public Keuzelijst QualityCode
        {
            get => _qualityCode;
            set
            {
                if (Equals(_qualityCode, value))
                {
                    return;
                }

                _qualityCode = value;
                OnQualityCodeChanged();
                OnPropertyChanged(nameof(QualityCode));
            }
        }

        /// <summary>
        /// While true, CanCloseAsync saves and returns true without validating and without the
        /// new-object steps; DeleteAndGoBack sets it before navigating back.
        /// </summary>
        public bool OverrideError
        {
            get => _overrideError;
            set
            {
                if (_overrideError == value)
                {
                    return;
                }

                _overrideError = value;
                OnPropertyChanged(nameof(OverrideError));
            }
        }

        public bool ViewOnly
        {
            get => _viewOnly;
            set
            {
                if (_viewOnly == value)
                {
                    return;
                }

                _viewOnly = value;
                OnPropertyChanged(nameof(ViewOnly));
            }
        }

        /// <summary>
        /// Read straight from the customization service on each get and never announced, so the
        /// view sees the value current when it binds.
        /// </summary>
        public bool LocationAsText => CustomizationsService.IsTorvirixBE;

        public int TabIndex
        {
            get => _tabIndex;
            set
            {
                if (_tabIndex == value)
                {
                    return;
                }

                _tabIndex = value;
                OnPropertyChanged(nameof(TabIndex));
            }
        }

        /// <summary>
        /// OnActivateAsync sets this true when a different object is loaded and back to false at
        /// the end of the same activation, giving the view a short pulse.
        /// </summary>
        public bool ResetScroll
        {
            get => _resetScroll;
            set
            {
                if (_resetScroll == value)
                {
                    return;
                }

                _resetScroll = value;
                OnPropertyChanged(nameof(ResetScroll));
            }
        }

        /// <summary>
        /// Filled on each activation from the configScanArticleForCharacteristics setting.
        /// </summary>
        public bool ShowTypeScanning
        {
            get => _showTypeScanning;
            set
            {
                if (_showTypeScanning == value)
                {
                    return;
                }

                _showTypeScanning = value;
                OnPropertyChanged(nameof(ShowTypeScanning));
            }
        }
        
        /// <summary>
        /// The six services behind the ?? throw guards must be non-null or construction fails with
        /// ArgumentNullException; scanner, file helper and NFC reader are stored as passed.
        /// </summary>
        public KeuringsObjectViewModel(
            IScanner scanner,
            IFileHelper filehelper,
            IGenericDataService<StamtabelKeuringsObjectKenmerk> stamtabelKeuringsObjectKenmerkService,
            INfcReader nfcReader,
            IPdaSettingsService pdaSettingsService,
            IServiceOrderService serviceOrderService,
            IInspectionObjectService inspectionObjectService,
            IValidationService validationService,
            IArticleService articleService)
        {
            _filehelper = filehelper;
            _scanner = scanner;
            mNfcReader = nfcReader;
            mStamtabelKeuringsObjectKenmerkService = stamtabelKeuringsObjectKenmerkService ?? throw new ArgumentNullException(nameof(stamtabelKeuringsObjectKenmerkService));
            mPdaSettingsService = pdaSettingsService ?? throw new ArgumentNullException(nameof(pdaSettingsService));
            mServiceOrderService = serviceOrderService ?? throw new ArgumentNullException(nameof(serviceOrderService));
            mInspectionObjectService = inspectionObjectService ?? throw new ArgumentNullException(nameof(inspectionObjectService));
            mValidationService = validationService ?? throw new ArgumentNullException(nameof(validationService));
            mArticleService = articleService ?? throw new ArgumentNullException(nameof(articleService)); ;
            _disposable = new CompositeDisposable();
            // Each Condition describes the error case: the rule fails when its lambda returns
            // true, so a null selection or a selection without Id is reported as empty.
            AddValidationRule(() => SelectedCategorie)
                .Condition(() => SelectedCategorie == null || SelectedCategorie.Id == null)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       AppResources.CategoryLabel));
            AddValidationRule(() => SelectedSoort)
                .Condition(() => SelectedSoort == null || SelectedSoort.Id == null)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       AppResources.KindLabel));
            AddValidationRule(() => SelectedMerk)
                .Condition(() => SelectedMerk == null || SelectedMerk.Id == null)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       AppResources.BrandLabel));
            AddValidationRule(() => SelectedType)
                .Condition(() => SelectedType == null || SelectedType.Id == null)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       AppResources.TypeLabel));
            // Null, zero and negative frequencies all count as empty.
            AddValidationRule(() => KeuringsFrequentie)
                .Condition(() => KeuringsFrequentie ==
                                 null || KeuringsFrequentie <= 0)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       "KeuringsFrequentie"));
            AddValidationRule(() => Bouwjaar)
                .Condition(() => Bouwjaar ==
                                 null || Bouwjaar <= 0)
                .Message(string.Format(AppResources.XMayNotBeEmpty,
                                       "Bouwjaar"));
            // Both bounds fail, so 1900 and 2100 are rejected and 1901 to 2099 pass; for a null
            // Bouwjaar both comparisons are false, so this rule passes and the previous rule
            // reports it.
            AddValidationRule(() => Bouwjaar)
                .Condition(() => (int?) Bouwjaar <= 1900 ||
                                 (int?) Bouwjaar >= 2100)
                .Message(AppResources.BouwjaarBetween1900And2100);
            // Fails only for a number longer than 25 characters; a null object or null number
            // passes this rule.
            AddValidationRule(() => CurrentKeuringsObject)
                .Condition(() => CurrentKeuringsObject != null &&
                                 CurrentKeuringsObject.Nummmer !=
                                 null && CurrentKeuringsObject.Nummmer.Length >
                                 25)
                .Message(AppResources
                             .KeuringsObjectViewModel__Nummer_te_lang_maximaal_25_tekens);
            // Fails when the chosen parent's ItemId equals the current object's own id, so an
            // object cannot be its own parent.
            AddValidationRule(() => CurrentKeuringsObject)
                .Condition(() => SelectedParentObjectListItem != null &&
                                 CurrentKeuringsObject != null &&
                                 SelectedParentObjectListItem.ItemId ==
                                 CurrentKeuringsObject.KeuringsObjectId)
                .Message("_Moederobject mag niet gelijk zijn zijn aan huidige object");
            // The parameter must be an exact CurrentTextBoxSelected member name; Enum.Parse throws
            // on any other text.
            ChangeScanTarget = new Command<string>((q) =>
            {
                CurrentTextBox = (CurrentTextBoxSelected)Enum.Parse(typeof(CurrentTextBoxSelected), q);
            });

            // Loads the current service order by the id in StateManager and passes it to the map
            // screen as ShowSingleServiceOrder before navigating.
            OpenMapViewCommand = new AsyncCommand(async () => await Navigator.For<ServiceOrderMapViewModel>()
                                                      .WithParam(x => x.ShowSingleServiceOrder,
                                                                 await DataService
                                                                     .Get<Domain
                                                                         .Entities
                                                                         .ServiceOrder>(
                                                                          StateManager
                                                                              .CurrentServiceOrder))
                                                      .Navigate());
            // Photo and PickPhoto share one method and differ only in the flag passed; both
            // commands receive the Logger.
            PhotoCommand = new AsyncCommand(() => Photo(false), (Func<bool>)null, Logger);
            PickPhotoCommand = new AsyncCommand(() => Photo(true), (Func<bool>)null, Logger);
            ScanCommand = new Command(Scan);
            // The string parameter must name a Constantes.KenmerkSelectionStep member, parsed the
            // same way as ChangeScanTarget.
            OpenKenmerkCommand =
                new Command<string>(async (q) => await OpenKenmerk((Constantes.KenmerkSelectionStep)Enum.Parse(typeof(Constantes.KenmerkSelectionStep),
                                                                                                               q)));
            OpenLocatieCommand = new Command(OpenLocatie);
            // The string parameter is ignored; the reload always passes true.
            ParentListReloadCommand = new Command<string>(async (q) => await LoadParentObjectList(true));
            // Opening toggles the picker, while PickerClosed only clears it, so a close event on
            // an already closed picker changes nothing.
            OpenDatePickerCommand = new Command(() =>
            {
                PickerIsOpen = !PickerIsOpen;
            });
            SetEndOfLifePropertyCommand = new Command(() =>
            {
                SetEndOfLife(EindeLevensduur);
            });

            PickerClosed = new Command(() =>
            {
                if (PickerIsOpen)
                {
                    PickerIsOpen = false;
                }
            });

            // Subscribed once here rather than on activation, and OnDeactivateAsync does not
            // unsubscribe it.
            mNfcReader.NfcTagReadEvent += OnNfcTagRead;

            // Clears AfschijvingsJaar only when an object is loaded, but always announces
            // EindeLevensduurEntry so the view rereads it.
            ResetDatePickerCommand = new Command(() =>
            {
                if (CurrentKeuringsObject != null)
                {
                    CurrentKeuringsObject.AfschijvingsJaar = null;
                }
                NotifyOfPropertyChange("EindeLevensduurEntry");
            });

            // Starts empty so bindings have a collection before any data is loaded.
            AccuKeuzeLijstItems = new ObservableCollection<Keuzelijst>();
        }

        /// <summary>
        /// Returning to the same object skips InitData and keeps the tab and scroll position; only
        /// a change of StateManager.CurrentKeuringsObject triggers the full init.
        /// </summary>
        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (LoadedKeuringsObject != StateManager.CurrentKeuringsObject)
            {
                LoadedKeuringsObject = StateManager.CurrentKeuringsObject;
                ResetScroll = true;
                TabIndex = 0;
                NotifyOfPropertyChange(() => ResetScroll);
                NotifyOfPropertyChange(() => TabIndex);
                // Compares the licence holder number with one fixed Guid and stores the result in
                // mIsAnsul before InitData runs.
                mIsAnsul = DataService.Licentie.LicentiehouderNummer == Guid.Parse(  "1ce1080b-5c1b-ea11-80bf-00155d011605");
                await InitData();
            }

            // Back from the characteristic picker or the map the object carries new ids or a photo;
            // this also subscribes the scanner again.
            await LoadKeuringsObjectData();

            // A missing setting or text that is not a boolean makes TryParse fail, so the row is
            // hidden; "True" or "true" shows it at height 40.
            if (bool.TryParse((await mPdaSettingsService.GetSetting("configShowAmountOfInspectionObject"))
                              ?.Value, out bool showObjectAmount) && showObjectAmount)
            {
                //make visible
                ObjectAmountHeight = 40;
            }
            else
            {
                //make invisible
                ObjectAmountHeight = 0;
            }

            // Same parsing as above: only a stored value that parses to true enables type
            // scanning.
            var enableTypeScan = await mPdaSettingsService.GetSetting("configScanArticleForCharacteristics");
            ShowTypeScanning = bool.TryParse(enableTypeScan?.Value, out bool enable) && enable; 

            // Only the enabled case sets a height; when disabled, TypeDescriptionHeight keeps
            // whatever value it already had.
            if (ShowTypeScanning)
            {
                TypeDescriptionHeight = 60;
                NotifyOfPropertyChange("TypeDescriptionHeight");
            }

            // Cleared before the base activation completes, so the reset requested above fires
            // once per object change.
            ResetScroll = false;
            await base.OnActivateAsync(cancellationToken);
        }

        /// <summary>
        /// Steps run in a fixed order: duplicate-number alert, override shortcut, validation, save,
        /// then new-object bookkeeping; only the last path and the override return true.
        /// </summary>
        public async override Task<bool> CanCloseAsync(CancellationToken cancellationToken)
        {
            // Only "0000" under the IsTorvirixBE customization triggers the duplicate-number check;
            // the alert is informational and does not stop closing.
            var torvirixAndNumber = !string.IsNullOrWhiteSpace(CurrentKeuringsObject?.Nummmer) && CustomizationsService.IsTorvirixBE && CurrentKeuringsObject.Nummmer == "0000";
            // The query is skipped unless the IsTorvirixBE number condition holds, because &&
            // short-circuits before AnyAsync.
            var numberExist = torvirixAndNumber && await mInspectionObjectService.AnyAsync(q => q.Nummmer == CurrentKeuringsObject.Nummmer);
            if (numberExist)
            {
                UserDialogs.Alert(AppResources.NumberLabel + " " + AppResources.KeuringsObjectKenmerkenConductorViewModel__Bestaat_al?.ToLower());
            }
            
            // Used after DeleteAndGoBack, which has already deleted the object, so validation is
            // bypassed.
            if (OverrideError)
            {
                await Save();
                return true;
            }

            // A non-empty ErrorMessage after validation blocks closing silently, with no dialog.
            Validate();

            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return false;
            }

            // Closing is refused at once; the confirm dialog's answer is handed to
            // DeleteAndGoBack, which deletes and navigates back only on a true result. The dialog
            // handle is kept in _disposable.
            if (HasError)
            {
                _disposable.Add(UserDialogs.Confirm(new Acr.UserDialogs.ConfirmConfig
                {
                    Message = Error + "\r\n" + AppResources.NotCompleteCancel,
                    OnAction = async (e) => { await DeleteAndGoBack(e); }
                }));
                return false;
            }

            // Saving comes first so the category check and the list screen work with the stored
            // object.
            await Save();
            if (IsNew)
            {
                // With no current service order the check receives Guid.Empty, but the null test
                // after it stops any categories from being added.
                if (await mInspectionObjectService.IsMissingServiceOrderCategories(CurrentKeuringsObject, StateManager.CurrentServiceOrder ?? Guid.Empty) && StateManager.CurrentServiceOrder != null)
                {
                    await mServiceOrderService.AddMissingCategoriesToServiceOrder(CurrentKeuringsObject, StateManager.CurrentServiceOrder.Value);
                }

                // Picks the most recent KeuringsObjectenListViewModel on the navigation stack;
                // when none is there, the list bookkeeping is skipped.
                var inspectionObjectListViewModel = Navigator.ListStack().OfType<KeuringsObjectenListViewModel>().LastOrDefault();

                if (inspectionObjectListViewModel != null)
                {
                    await inspectionObjectListViewModel.AddNewInspectionObject(CurrentKeuringsObject);
                    // A child object refreshes its parent's row, otherwise the new object's own
                    // row is refreshed; then it becomes the selected item.
                    if (CurrentKeuringsObject.Parentid != null)
                    {
                        await inspectionObjectListViewModel.ReloadItem(CurrentKeuringsObject.Parentid.Value);
                    }
                    else
                    {
                        await inspectionObjectListViewModel.ReloadItem(CurrentKeuringsObject.KeuringsObjectId);
                    }

                    inspectionObjectListViewModel.SetSelectedItem(CurrentKeuringsObject);
                }
            }
            return true;
        }

        /// <summary>
        /// true deletes the current object and leaves the screen; false keeps the screen open so the
        /// user can keep editing (HasError and Error follow the validation rules).
        /// </summary>
        public async Task DeleteAndGoBack(bool cancel)
        {
            // False does nothing here, leaving the screen open.
            if (cancel)
            {
                await mInspectionObjectService.DeleteAsync(CurrentKeuringsObject);
                // GoBackAsync asks CanCloseAsync again; OverrideError lets it close without asking
                // (Save stores nothing while HasError).
                OverrideError = true;
                await Navigator.GoBackAsync();
            }
        }

        /// <summary>
        /// Disposing the scanner subscription stops scans while another screen is shown, and the
        /// next activation subscribes again; the current service-order session is cleared on every
        /// deactivation, not only on close.
        /// </summary>
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            _scannerDisposable?.Dispose();
            CurrentServiceOrderSession = null;
            return base.OnDeactivateAsync(close, cancellationToken);
        }

    }
}
