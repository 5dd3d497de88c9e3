#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using EvbeVo.v2.Client.Extensions.Annotations;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro.Xamarin.Forms;
using DynamicData;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using ReactiveUI;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Command = Xamarin.Forms.Command;
using KeuringsType = EvbeVo.v2.Shared.Common.Constantes.KeuringsType;

namespace EvbeVo.v2.Client.ViewModels.KeuringsResultaat;

public partial class KeuringsResultaatViewModel : CYSANOScreen
{
    public Keuzelijst? SelectedInspectionStatus
    {
        // Falls back to the Voltooid entry when no status entry matches CurrentStatus, so the
        // picker shows Voltooid rather than nothing.
        get =>
            InspectionStatuses.FirstOrDefault(x =>
                x.LijstId != null && (KeuringsStatus)x.LijstId == CurrentStatus) ??
            InspectionStatuses.FirstOrDefault(x => x.LijstId != null && (KeuringsStatus)x.LijstId == KeuringsStatus.Voltooid);
        set
        {
            if (Equals(SelectedInspectionStatus, value))
            {
                return;
            }

            // value.LijstId is cast without a null check; the getter only ever hands out entries
            // whose LijstId is set.
            CurrentStatus = (KeuringsStatus)value.LijstId;
            // Changing the status changes which follow-up actions are allowed, so the list is
            // filtered again right after the status is set.
            FilterVervolgActies();
            RaisePropertyChanged(nameof(SelectedInspectionStatus));
        }
    }

    public Domain.Entities.KeuringsType? SelectedInspectionType
    {
        // Falls back to the type with Id 1 when no type matches the current one.
        get => InspectionTypes.FirstOrDefault(x => x.Id == (byte)CurrentKeuringsType) ??
               InspectionTypes.FirstOrDefault(x => x.Id == 1);
        set
        {
            if (Equals(SelectedInspectionType, value))
            {
                return;
            }

            CurrentKeuringsType = (KeuringsType)value.Id;
            RaisePropertyChanged(nameof(SelectedInspectionType));
        }
    }

    public Command ShowHints => new Command(() =>
    {
        UserDialogs.ActionSheet(mHintActionSheet);
    });
    public bool HintsVisible
    {
        get => iek;
        set
        {
            if (iek == value)
            {
                return;
            }

            iek = value;
            RaisePropertyChanged(nameof(HintsVisible));
        }
    }

    public string Opmerkingen
    {
        get => CurrentKeuringsResultaat?.Opmerkingen;
        set
        {
            if (string.Equals(Opmerkingen, value, StringComparison.Ordinal))
            {
                return;
            }

            if (CurrentKeuringsResultaat != null)
            {
                CurrentKeuringsResultaat.Opmerkingen = value;
            }

            RaisePropertyChanged(nameof(Opmerkingen));
        }
    }

    public StamtabelKeuringsResultaatVervolgAktie SelectedVervolgActie
    {
        set
        {
            if (Equals(mSelectedVervolgActie, value))
            {
                return;
            }
            // Set already raises the change, and the extra notification below raises it a second
            // time.
            this.Set(ref mSelectedVervolgActie, value);
            if (CurrentKeuringsResultaat != null)
            {
                // A null selection clears the follow-up action id on the result.
                CurrentKeuringsResultaat.VervolgAktieId = value?.VervolgAktieId;
            }
            RaisePropertyChanged(nameof(SelectedVervolgActie));
        }
        get => mSelectedVervolgActie;
    }

    public string DescriptionProperty
    {
        get
        {
            if (Globals.UseThirdLanguage)
            {
                return "ThirdLanguageDescription";
            }
            return nameof(Domain.Entities.StamtabelKeuringsResultaatVervolgAktie.Omschrijving);
        }
    }

    public KeuringsType CurrentKeuringsType
    {
        // The type read from the result is parsed from its numeric text; a missing result or a
        // number with no enum member falls back to Juryaudit.
        [UsedImplicitly]
        get => mCurrentKeuringsType ??
               (Enum.TryParse((CurrentKeuringsResultaat?.KeuringsTypeId ?? (byte)KeuringsType.Juryaudit).ToString(),
                   out KeuringsType currentStatus)
                   ? currentStatus
                   : KeuringsType.Juryaudit);
        set
        {
            if (CurrentKeuringsType == value)
            {
                return;
            }

            mCurrentKeuringsType = value;
            if (CurrentKeuringsResultaat != null)
            {
                CurrentKeuringsResultaat.KeuringsTypeId = (short)value;
            }

            RaisePropertyChanged(nameof(SelectedInspectionType));
            RaisePropertyChanged(nameof(CurrentKeuringsType));
        }
    }

    public KeuringsStatus CurrentStatus
    {
        // The stored status is parsed the same way; a missing result or an unknown number gives
        // Niet_Voltooid.
        get => mCurrentStatus ??
               (Enum.TryParse((CurrentKeuringsResultaat?.StatusId ?? (byte)KeuringsStatus.Niet_Voltooid).ToString(),
                   out KeuringsStatus currentStatus)
                   ? currentStatus
                   : KeuringsStatus.Niet_Voltooid);
        set
        {
            if (CurrentStatus == value)
            {
                return;
            }

            // Niet_Voltooid is never stored or written to the result, so the status cannot be
            // moved back to it here; change notifications still fire.
            if (value != KeuringsStatus.Niet_Voltooid)
            {
                mCurrentStatus = value;
                if (CurrentKeuringsResultaat != null)
                {
                    CurrentKeuringsResultaat.StatusId = (short)value;
                }

                (var colorCode, var icon) = InspectionResultStatics.ColorToDisplay(CurrentStatus);
                StatusIconColor = (Color)colorCode;

                StatusIcon = icon;
            }

            RaisePropertyChanged(nameof(SelectedInspectionStatus));
            RaisePropertyChanged(nameof(CurrentStatusText));
            RaisePropertyChanged(nameof(CurrentStatus));
        }
    }

    /// <summary>
    /// Prefers the list description for the status and falls back to the humanized enum name when
    /// the list is null or has no match.
    /// </summary>
    public string CurrentStatusText =>
        InspectionStatuses?.FirstOrDefault(x =>
            x.LijstId != null && (KeuringsStatus)x.LijstId == CurrentStatus)?.Omschrijving ??
        CurrentStatus.Humanize();

    public string NextInspectionDateEntry => CurrentKeuringsResultaat?.Volgendekeuringsdatum?.ToString("dd-MM-yyyy");

    private bool mPickerIsOpen
    {
        get => iel;
        set
        {
            if (iel == value)
            {
                return;
            }
            iel = value;
            RaisePropertyChanged(nameof(PickerIsOpen));
            RaisePropertyChanged(nameof(mPickerIsOpen));
        }
    }

    public bool PickerIsOpen
    {
        get => mPickerIsOpen; set
        {
            if (PickerIsOpen == value)
            {
                return;
            }
            mPickerIsOpen = value;
            NotifyOfPropertyChange();
        }
    }
    public event System.ComponentModel.PropertyChangingEventHandler? PropertyChanging;
    public DateTime NextInspectionDate
    {
        // Without a result the shown date is twelve months from now, for example 12 months from
        // today on each read, and it is never stored.
        get => CurrentKeuringsResultaat?.Volgendekeuringsdatum ?? DateTime.Now.AddMonths(12);
        set
        {
            if (DateTime.Equals(NextInspectionDate, value))
            {
                return;
            }

            // Without a result the date is not kept and no change is raised.
            if (CurrentKeuringsResultaat != null && CurrentKeuringsResultaat.Volgendekeuringsdatum != value)
            {
                CurrentKeuringsResultaat.Volgendekeuringsdatum = value;
                NotifyOfPropertyChange();
            }

        }
    }

    public bool ShowNextInspectionDate
    {
        get => mShowNextInspectionDate;
        set
        {
            if (mShowNextInspectionDate == value)
            {
                return;
            }
            mShowNextInspectionDate = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(InspectionDateFieldHeight));
        }
    }

    /// <summary>
    /// A height of 0 collapses the date field when it is hidden; 40 shows it.
    /// </summary>
    public int InspectionDateFieldHeight => ShowNextInspectionDate
        ? 40
        : 0;

    public Xamarin.Forms.Command<object> HoldingCommand
    {
        get => iem;
        set
        {
            if (Equals(iem, value))
            {
                return;
            }
            
            iem = value;
            RaisePropertyChanged(nameof(HoldingCommand));
        }
    }

    public Xamarin.Forms.Command TapCommand
    {
        get => ien;
        set
        {
            if (Equals(ien, value))
            {
                return;
            }

            ien = value;
            RaisePropertyChanged(nameof(TapCommand));
        }
    }

    public Xamarin.Forms.Command PickPhotoCommand
    {
        get => ieo;
        set
        {
            if (Equals(ieo, value))
            {
                return;
            }

            ieo = value;
            RaisePropertyChanged(nameof(PickPhotoCommand));
        }
    }

    public System.Windows.Input.ICommand ArticlesCommand { get; }
    public System.Windows.Input.ICommand AdviceArticlesCommand { get; }

    public Command MenuCommand => new Command(Menu);
    public Command NewBevindingCommand => new Command(AddBevinding);

    public System.Windows.Input.ICommand ConvertPartRequestToVervangenCommand
    {
        get => iep;
        set
        {
            if (Equals(iep, value))
            {
                return;
            }

            iep = value;
            RaisePropertyChanged(nameof(ConvertPartRequestToVervangenCommand));
        }
    }

    public System.Windows.Input.ICommand ConvertPartRequestToAdviceCommand
    {
        get => ieq;
        set
        {
            if (Equals(ieq, value))
            {
                return;
            }

            ieq = value;
            RaisePropertyChanged(nameof(ConvertPartRequestToAdviceCommand));
        }
    }

    public System.Windows.Input.ICommand PreviousAdviesOkCommand { get; }
    public System.Windows.Input.ICommand CurrentAdviesOkCommand { get; }

    public System.Windows.Input.ICommand AddAdditionalActionToCheckListCommand => new Command(async () =>
    {
        await LoadAdditionalActions();
    });

    public Command OpenDatePickerCommand
    {
        get => ier;
        set
        {
            if (Equals(ier, value))
            {
                return;
            }

            ier = value;
            RaisePropertyChanged(nameof(OpenDatePickerCommand));
        }
    }

    public Command PickerClosed
    {
        get => ies;
        set
        {
            if (Equals(ies, value))
            {
                return;
            }

            ies = value;
            RaisePropertyChanged(nameof(PickerClosed));
        }
    }

    public Command ResetDatePickerCommand
    {
        get => iet;
        set
        {
            if (Equals(iet, value))
            {
                return;
            }

            iet = value;
            RaisePropertyChanged(nameof(ResetDatePickerCommand));
        }
    }

    public Command SetNextInspectionDateCommand
    {
        get => ieu;
        set
        {
            if (Equals(ieu, value))
            {
                return;
            }

            ieu = value;
            RaisePropertyChanged(nameof(SetNextInspectionDateCommand));
        }
    }

    #region Private Properties
    public bool ArticleLock
    {
        get => mArticleLock;
        set
        {
            if (mArticleLock == value)
            {
                return;
            }

            // RaiseAndSetIfChanged notifies, and the line below notifies again.
            this.RaiseAndSetIfChanged(ref mArticleLock, value);
            RaisePropertyChanged(nameof(ArticleLock));
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Articles are only selectable while the status is not Voltooid; CurrentKeuringsobject must be
    /// set before this runs.
    /// </summary>
    private Task OpenArticles(bool voorAdvies = false, bool fromChecklist = false) =>
         Navigator.For<ArticlesViewModel>().WithoutSendingParametersModel()
            .WithParam(x => x.VoorAdvies, voorAdvies)
            .WithParam(x => x.IsFromChecklist, fromChecklist)
            .WithParam(x => x.IsTdm, CurrentKeuringsobject.Categorieid == GuidConstants.CategorieIdTdm)
            .WithParam(x => x.IsSoortIdPersonenauto, CurrentKeuringsobject.Categorieid == GuidConstants.CategorieIdPrivatePersonenAutoGuid)
            .WithParam(x => x.KeuringsResultaat, CurrentKeuringsResultaat)
            .WithParam(x => x.ArticlesSelectable, CurrentStatus != KeuringsStatus.Voltooid)
            .WithParam(x => x.KeuringsObject, CurrentKeuringsobject)
            .WithParam(x => x.SoortId, (Guid?)CurrentKeuringsobject.Soortid)
            .Navigate(true);

    private async Task Save()
    {
        try
        {
            IsBusy = true;
            // Status is recomputed from the checklist items on every save, so a status picked by
            // hand before saving is overwritten by what the checklist yields.
            CurrentStatus = InspectionResultStatics.GetInspectionStatus(KeuringsResultaatChecklistViewModel.ChecklistDataSource.Select(x => x.Item).ToList());
            // The parts check only runs when the recomputed status is Voltooid and ArticleLock is
            // set; every other case falls through to the plain save below.
            if (CurrentStatus == KeuringsStatus.Voltooid && ArticleLock)
            {
                var articles = new List<KeuringsResultaatArtikel>();
                if (DispenserLocalData.RepairNLData && Globals.UseRepairNl)
                {
                    // The odometer value is passed as a byte inside a one-element list, so
                    // Kilometerstand must have a value here or .Value throws before the service is
                    // called.
                    var repairNlTaskResult = await TorvirixBEService.GetAllRepairNlImportantParts(new List<string>() { CurrentKeuringsResultaat.Kenteken }, new List<byte>() { CurrentKeuringsResultaat.Kilometerstand.Value });
                    // A failed lookup aborts the save with the busy flag cleared, leaving the
                    // status as computed above rather than reverting it.
                    if (!repairNlTaskResult.Succeeded)
                    {
                        IsBusy = false;
                        UserDialogs.ShowErrorDialog(Text("error_validationerror"));
                        return;
                    }
                    else
                    {
                        if (repairNlTaskResult.Data.Count > 0)
                        {
                            articles = repairNlTaskResult.Data.Select(ModelData.CreateArticleResultFromRepairNlPart).ToList();
                        }
                        // When the lookup succeeds but yields no parts, the save is refused and
                        // the status is pushed back to Niet_Voltooid so the inspection cannot be
                        // stored as completed without parts.
                        if (!articles.Any())
                        {
                            UserDialogs.ShowErrorDialog(Text("error_validationerror"));
                            CurrentStatus = KeuringsStatus.Niet_Voltooid;
                            IsBusy = false;
                            return;
                        }
                    }
                }
                else
                {
                    // The service is only asked when at least one tread date is set (a max date
                    // equal to DateTime.MaxValue.Date counts as unset) or a licence was printed;
                    // otherwise no validation happens on this path.
                    if (CurrentKeuringsResultaat.Mintreadatdate != null || (CurrentKeuringsResultaat.Maxtreadatdate != null && CurrentKeuringsResultaat.Maxtreadatdate != DateTime.MaxValue.Date) || CurrentKeuringsResultaat.HaveLicensePrinted)
                    {
                        var result = await TorvirixBEService.ImportantPartsIsChanged(CurrentKeuringsResultaat.InspectionDate.Date, CurrentKeuringsResultaat.Mintreadatdate, CurrentKeuringsResultaat.Maxtreadatdate, CurrentKeuringsResultaat.HaveLicensePrinted);
                        // A true result closes the screen immediately without calling either save
                        // path below.
                        if (result.Data == true)
                        {
                            await TryClose();
                            return;
                        }
                        else
                        {
                            // This repeats the outer condition, so any non-true result here always
                            // ends in the validation error and the status reset to Niet_Voltooid.
                            if (CurrentKeuringsResultaat.Mintreadatdate != null || (CurrentKeuringsResultaat.Maxtreadatdate != null && CurrentKeuringsResultaat.Maxtreadatdate != DateTime.MaxValue.Date) || CurrentKeuringsResultaat.HaveLicensePrinted)
                            {
                                UserDialogs.ShowErrorDialog(Text("error_validationerror"));
                                CurrentStatus = KeuringsStatus.Niet_Voltooid;
                                IsBusy = false;
                                return;
                            }
                        }
                    }
                }

                // Checklist follow-up actions are appended as one delivered article each, on both
                // the RepairNL and the other path, after any parts fetched above.
                foreach (var article in DispenserLocalData.AdditionalActionToDo)
                {
                    // The free description takes the text after the last '/' only when the third
                    // language and MerkVerzamelaar are both on; the single '&' means both sides
                    // are always evaluated. Example: "A/B" gives "B".
                    articles.Add(new KeuringsResultaatArtikel
                    {
                        ArtikelOmschrijving = article.CheckListActie,
                        KeuringsResultaatArtikelId = Guid.NewGuid(),
                        KeuringsResultaatId = CurrentKeuringsResultaat.KeuringsResultaatId,
                        Aantal = 1,
                        MerkOnderdeel = "Repair NL Namens",
                        ArtikelOmschrijvingVrij = Globals.UseThirdLanguage && CurrentSettings.KeuringsResultaatOption.MerkVerzamelaar & article.CheckListActie.Contains("/") ? article.CheckListActie.Split('/').LastOrDefault() : string.Empty,
                        GeleverdArtikel = true
                    });
                }

                if (DispenserLocalData.RepairNLData && Globals.UseRepairNl)
                {
                    // The articles are projected into new instances carrying only description,
                    // quantity, brand and free text, so the ids and result id set above are not
                    // passed on.
                    await DataService.KeuringsResultaat.Save(CurrentKeuringsResultaat, articles.Select(y => new KeuringsResultaatArtikel
                    {
                        ArtikelOmschrijving = y.ArtikelOmschrijving,
                        Aantal = y.Aantal,
                        MerkOnderdeel = y.MerkOnderdeel,
                        ArtikelOmschrijvingVrij = y.ArtikelOmschrijvingVrij
                    }).ToList());

                }
                else
                {
                    var task = ImportantPartsService.AddImportantPartsToKeuringsResultaat(
                        CurrentKeuringsResultaat, articles.Select(y => new KeuringsResultaatArtikel
                        {
                            ArtikelOmschrijving = y.ArtikelOmschrijving,
                            Aantal = y.Aantal,
                            MerkOnderdeel = y.MerkOnderdeel,
                            ArtikelOmschrijvingVrij = y.ArtikelOmschrijvingVrij
                        }).ToList());
                    // Wait() blocks the calling thread until the parts are added; an exception
                    // from the task surfaces wrapped in an AggregateException and reaches the
                    // catch below.
                    task.Wait();
                }
            }
            else
            {
                await DataService.KeuringsResultaat.Save(CurrentKeuringsResultaat);
            }

            // The busy flag is cleared only after the screen has closed; on an exception it stays
            // set, because the catch only logs and rethrows.
            await TryClose();
            IsBusy = false;
        }
        catch (Exception e)
        {
            Logger.WriteError(e);
            throw;
        }
    }

    private void FilterVervolgActies()
    {
        try
        {
            // Filtering only applies for the TorvirixBE customization with a mandatory follow-up
            // action and a non-empty id list from LoadAsync; otherwise the full list loaded there
            // stays in place.
            if (CustomizationsService.IsTorvirixBE is false
                || FollowUpActionMandatory is false
                || mOptionFilterVervolgActiesStatusNieuwGeleverdIds.Any() is false)
            {
                return;
            }

            // With locked fields on a completed worklist item, the list is only rebuilt for
            // Voltooid, so other statuses keep whatever list is already shown.
            if (this.mLoadLock && CurrentStatus != KeuringsStatus.Voltooid)
            {
                return;
            }

            VervolgAktieList = new ObservableCollection<StamtabelKeuringsResultaatVervolgAktie>();
            // The previous choice is captured before the list is rebuilt so it can be reselected
            // by id afterwards.
            StamtabelKeuringsResultaatVervolgAktie oldVervolgActie = SelectedVervolgActie;

            if (CurrentStatus == KeuringsStatus.Voltooid)
            {
                //Op Voltooid filteren
                VervolgAktieList.AddRange(UnfilteredVervolgAktieList
                    .Where(x => mOptionFilterVervolgActiesStatusNieuwGeleverdIds.Contains(x.VervolgAktieId)));
            }
            else
            {
                //Terug naar default gedrag
                VervolgAktieList.AddRange(UnfilteredVervolgAktieList);
            }

            // The old selection is kept when its id is still in the new list; otherwise the first
            // entry is taken, or null when the list is empty.
            SelectedVervolgActie =
                VervolgAktieList.FirstOrDefault(x => x.VervolgAktieId == oldVervolgActie?.VervolgAktieId)
                ?? VervolgAktieList.FirstOrDefault();

            NotifyOfPropertyChange(nameof(VervolgAktieList));
            NotifyOfPropertyChange(nameof(SelectedVervolgActie));
        }
        catch (Exception e)
        {
            Logger.WriteError(e);
        }
    }

    #endregion

    private async Task ParentChildUpdateChecks()
    {
        await this.KeuringsResultaatChecklistViewModel.LoadAsync(false).ConfigureAwait(false);
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        StateManager.IsMenuEnabled = false;
        StateManager.OnIsMenuEnabledChanged();

        TapCommand = new Command(OnTapped);
        PickPhotoCommand = new Command(PickPhoto);
        await LoadAsync();
        await base.OnInitializeAsync(cancellationToken);
    }
    protected async override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        try
        {
            await SetCurrentKeuringsObject();
            await LoadBevindingen().ConfigureAwait(false);
            await LoadShoppingCart().ConfigureAwait(false);
            await LoadHints();
        }
        catch (Exception e)
        {
            Logger.WriteError(e);
        }
        await base.OnActivateAsync(cancellationToken);
    }
    private void PickPhoto()
    {
        Navigator.For<KeuringsResultaatBevindingenViewModel>()
            .WithParam(x => x.PickPhoto, true)
            .WithParam(x => x.CategorieId, mCurrentKeuringsobject?.Categorieid)
            .WithParam(x => x.SoortId, mCurrentKeuringsobject?.Soortid)
            .Navigate(true);
    }


    private void OnTapped()
    {
        Navigator.For<KeuringsObjectViewModel>().WithParam(q => q.DoDispose, false).Navigate(true);
    }

    private async Task LoadAsync()
    {
        await Awaiter.AwaitAsync(KeuringsResultaatChecklistViewModel.ChecklistStatusChanged, KeuringsResultaatChecklistViewModel_ChecklistStatusChanged);
        await Awaiter.AwaitAsync(KeuringsResultaatChecklistViewModel.ChecklistFinished, KeuringsResultaatChecklistViewModel_ChecklistFinished);
        // Fields are locked only when the setting asks for it and the worklist item is already
        // completed.
        this.mLoadLock = Settings.IsLockFields && CurrentInspection.Status == WorklistStatus.Voltooid;

        this.FollowUpActionMandatory = await DataService.Configurations.IsOptionsValueActive(ConfigOption.FollowUpActionMandatory, ConfigValue.One);
        if (CustomizationsService.IsTorvirixBE)
        {
            UnfilteredVervolgAktieList =
                await DataService.StamtabelKeuringsResultaatVervolgAktie.QueryAsync().ConfigureAwait(true);
            VervolgAktieList = UnfilteredVervolgAktieList.ToObservableCollection();
            CreateHintActionSheet(VervolgAktieList);

            // The follow-up filter is only built when this configuration pair exists; without it
            // the id list stays as it was and no filtering happens.
            var config = await DataService.Configurations.QueryAsync((x =>
                    x.Key == ConfigOption.KeuringsSoortenVoltooid.ToString() &&
                    x.Value == ConfigValue.VervolgActieNieuwGeleverd.ToString()))
                .ConfigureAwait(true);

            if (config.Any())
            {
                mOptionFilterVervolgActiesStatusNieuwGeleverdIds = new List<Guid>();

                var keuringsResultaatOption = DispenserLocalData.KeuringsResultaatOption;
                if (keuringsResultaatOption.KeuringsResultaatStatusKeuren)
                {
                    var keuringen =
                        await DataService.KeuringsSoortVervolgAktie.QueryAsync(x =>
                            x.KeuringsSoortId == new Guid(
                                "98a3e15c-656e-419c-b95d-fd7de52f27f7"));
                    var keuringen2 =
                        await DataService.KeuringsSoortVervolgAktie.QueryAsync(x =>
                            x.KeuringsSoortId == CurrentKeuringsobject.Soortid);
                    // Ids from the fixed type and from the object's own type are merged;
                    // duplicates are kept, which does not matter for the Contains check.
                    mOptionFilterVervolgActiesStatusNieuwGeleverdIds.AddRange(keuringen.Select(x => x.VervolgAktieId).Concat(keuringen2.Select(x => x.VervolgAktieId)));
                }

                if (keuringsResultaatOption.KeuringsResultaatStatusAdvies ||
                    keuringsResultaatOption.KeuringsResultaatStatusVervangen)
                {
                    var keuringen =
                        await DataService.KeuringsSoortVervolgAktie.QueryAsync(x =>
                            x.KeuringsSoortId == new Guid(
                                "e4decb6d-5acb-4621-8018-cdc5c2c4fbe3"));
                    var keuringen2 =
                        await DataService.KeuringsSoortVervolgAktie.QueryAsync(x =>
                            x.KeuringsSoortId == CurrentKeuringsobject.Soortid);
                    mOptionFilterVervolgActiesStatusNieuwGeleverdIds.AddRange(keuringen.Select(x => x.VervolgAktieId).Concat(keuringen2.Select(x => x.VervolgAktieId)));
                }

                FilterVervolgActies();
            }
        }
    }

    private async Task SetCurrentKeuringsObject()
    {
        if (CurrentKeuringsResultaat != null)
        {
            // Soort and Categorie are loaded separately and attached, so later code can read them
            // from the object without another query.
            mCurrentKeuringsobject = await DataService.KeuringsObject.GetByIdAsync(CurrentKeuringsResultaat.KeuringsObjectId);
            mCurrentKeuringsobject.Soort = await DataService.Soort.GetByIdAsync(CurrentKeuringsResultaat.Keuringsobject.Soortid);
            mCurrentKeuringsobject.Categorie = await DataService.Categorie.GetByIdAsync(CurrentKeuringsResultaat.Keuringsobject.Categorieid);
            // Categorieid is taken from the loaded category, so a missing category throws here.
            mCurrentKeuringsobject.Categorieid = mCurrentKeuringsobject.Categorie.Id;
            CurrentKeuringsResultaat.Keuringsobject = mCurrentKeuringsobject;
            KeuringsResultaatChecklistViewModel.KeuringsObject = this.CurrentKeuringsResultaat.Keuringsobject;
            this.KeuringsResultaatChecklistViewModel.IsEnabled = this.CurrentInspection.Status != WorklistStatus.Voltooid;
            KeuringsResultaatChecklistViewModel.CurrentKeuringsResultaat = this.CurrentKeuringsResultaat;
            // The checklist is given the object and result before it loads, since it reads both.
            await KeuringsResultaatChecklistViewModel.LoadAsync().ConfigureAwait(false);

            if (CustomizationsService.IsOBNOVIAMobile
                && CurrentKeuringsResultaatId != null)
            {
                await KeuringsResultaatChecklistViewModel
                    .LoadKeuringsObjectVraagOpmerkingToCustomOptionsAsync(CurrentKeuringsResultaatId.Value)
                    .ConfigureAwait(false);
            }
        }
    }


    private async Task LoadShoppingCart()
    {
        if (CurrentKeuringsResultaat == null)
        {
            return;
        }

        // Copied results get their delivered articles first, before the cart is looked up or
        // created.
        await LoadLatestGeleverdeArticlesForNewCopiedKeuringsResultaatAsync();

        if (CurrentKeuringsResultaat.ShoppingCart == null)
        {
            CurrentKeuringsResultaat.ShoppingCart =
                await DataService.ShoppingCart.QueryFirstOrDefaultAsync(x =>
                    x.KeuringsResultaatId == CurrentKeuringsResultaat.KeuringsResultaatId);

            // A result without a stored cart gets a new one for the current user and plate, saved
            // at once so the articles query below has a cart id.
            if (CurrentKeuringsResultaat.ShoppingCart == null)
            {
                CurrentKeuringsResultaat.ShoppingCart = new ShoppingCart()
                {
                    KeuringsResultaatId = CurrentKeuringsResultaat.KeuringsResultaatId,
                    Gebruiker = DispenserLocalData.CurrentUser.LoginNaam,
                    LicensePlate = CurrentKeuringsResultaat.Kenteken
                };
                await DataService.ShoppingCart.SaveAsync(CurrentKeuringsResultaat.ShoppingCart).ConfigureAwait(false);
            }

            CurrentKeuringsResultaat.ShoppingCart.ShoppingCartArticles =
                await DataService.ShoppingCartArticle.QueryAsync(x =>
                    x.ShoppingCartId == CurrentKeuringsResultaat.ShoppingCart.Id);
        }

        // A handler is added on each activation, so returning to the screen adds it again to the
        // same collection.
        CurrentKeuringsResultaat.ShoppingCart.ShoppingCartArticles.CollectionChanged += (s, e) =>
        {
            CurrentKeuringsResultaat.ShoppingCart.NotifyMissingArticlesChanged();
            if (e.NewItems != null)
            {
                foreach (ShoppingCartArticle item in e.NewItems)
                {
                    item.ShoppingCart = CurrentKeuringsResultaat.ShoppingCart;
                    item.ArtikelOmschrijvingVrij = item.Omschrijving;
                    // The entered description moves to the free text field and the description is
                    // replaced by the matched article's translated type, or null without a match.
                    item.Omschrijving = item.MatchingArticle?.TypeOnderdeelTranslation;
                }

                // Removed items are only detached inside this branch, so they stay attached when a
                // change carries no new items.
                if (e.OldItems != null)
                {
                    foreach (ShoppingCartArticle item in e.OldItems)
                    {
                        item.ShoppingCart = null;
                    }
                }

                RaisePropertyChanged(nameof(CurrentKeuringsResultaat.ShoppingCart.ShoppingCartArticles.Count));
            }
        };
    }

    private async Task KeuringsResultaatChecklistViewModel_ChecklistStatusChanged(
        KeuringsResultaatCheckList? sender)
    {
        CurrentStatus = InspectionResultStatics.GetInspectionStatus(this.KeuringsResultaatChecklistViewModel.ChecklistDataSource.Select(x => x.Item).ToList());
        // An Advies status moves the view to the second page.
        if (CurrentStatus == KeuringsStatus.Advies)
        {
            CurrentPageIndex = 1;
        }

        (var colorCode, var icon) = InspectionResultStatics.ColorToDisplay(CurrentStatus);
        StatusIconColor = (Color)colorCode;

        StatusIcon = icon;
        ActiesNaarOpmerkingVeld();

        // Article selection opens only for a real action other than "Geen", and only when the
        // device setting makes article selection mandatory.
        if (!string.IsNullOrWhiteSpace(sender?.Actie)
            && sender.Actie != "Geen")
        {
            if (DataService.PDAInstellingenGebruikerDevice[SettingPropertyName.ArtikelSelectieverplicht])
            {
                await OpenArticles(false, true);
            }
        }
    }
}
