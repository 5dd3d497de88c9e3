/*
 * Backs the inspection result screen with bindable properties and commands, most of which read and
 * write straight through to CurrentKeuringsResultaat. The status and inspection type keep their
 * own backing fields (mCurrentStatus, mCurrentKeuringsType), which override the entity's values
 * once set. A status can arrive from the status picker (SelectedInspectionStatus) or from the
 * checklist handler at the bottom of the file. Both paths go through CurrentStatus, which updates
 * the entity, the status icon and the related notifications, and the picker path then refilters
 * the follow-up actions. Initialization creates the tap and photo commands before LoadAsync runs,
 * and each activation refreshes the object, findings, shopping carts and hints in sequence.
 */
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
using EvbeVo.v2.Client.ViewModels.Article;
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
    private bool mHintsVisible;
    private bool mIsPickerOpen;
    private Xamarin.Forms.Command<object> mHoldingCommand;
    private Xamarin.Forms.Command mTapCommand;
    private Xamarin.Forms.Command mPickPhotoCommand;
    private System.Windows.Input.ICommand mConvertPartRequestToVervangenCommand;
    private System.Windows.Input.ICommand mConvertPartRequestToAdviceCommand;
    private Command mOpenDatePickerCommand;
    private Command mPickerClosed;
    private Command mResetDatePickerCommand;
    private Command mSetNextInspectionDateCommand;

    /// <summary>
    /// Finds the status entry whose LijstId, cast to KeuringsStatus, equals CurrentStatus, and
    /// falls back to the Voltooid entry. It returns null if neither is in InspectionStatuses.
    /// </summary>
    public Keuzelijst? SelectedInspectionStatus
    {
        get =>
            InspectionStatuses.FirstOrDefault(x =>
                x.LijstId != null && (KeuringsStatus)x.LijstId == CurrentStatus) ??
            InspectionStatuses.FirstOrDefault(x => x.LijstId != null && (KeuringsStatus)x.LijstId == KeuringsStatus.Voltooid);
        set
        {
            // A picker emptied as its page is unbound on closing writes null back: nothing to select.
            if (value == null || Equals(SelectedInspectionStatus, value))
            {
                return;
            }

            // CurrentStatus is assigned before FilterVervolgActies, so the filter already sees the
            // newly chosen status.
            CurrentStatus = (KeuringsStatus)value.LijstId;
            FilterVervolgActies();
            NotifyOfPropertyChange(nameof(SelectedInspectionStatus));
        }
    }

    /// <summary>
    /// Matches the type entry whose Id equals CurrentKeuringsType as a byte, and otherwise falls
    /// back to the entry with Id 1.
    /// </summary>
    public Domain.Entities.KeuringsType? SelectedInspectionType
    {
        get => InspectionTypes.FirstOrDefault(x => x.Id == (byte)CurrentKeuringsType) ??
               InspectionTypes.FirstOrDefault(x => x.Id == 1);
        set
        {
            // A picker emptied as its page is unbound on closing writes null back: nothing to select.
            if (value == null || Equals(SelectedInspectionType, value))
            {
                return;
            }

            CurrentKeuringsType = (KeuringsType)value.Id;
            NotifyOfPropertyChange(nameof(SelectedInspectionType));
        }
    }

    /// <summary>
    /// A new Command is built on every read; it shows whatever action sheet mHintActionSheet holds
    /// at the time it runs.
    /// </summary>
    public Command ShowHints => new Command(() =>
    {
        UserDialogs.ActionSheet(mHintActionSheet);
    });
    public bool HintsVisible
    {
        get => mHintsVisible;
        set
        {
            if (mHintsVisible == value)
            {
                return;
            }

            mHintsVisible = value;
            NotifyOfPropertyChange(nameof(HintsVisible));
        }
    }

    /// <summary>
    /// Reads and writes the entity's remark. Without a current result the getter returns null and a
    /// written value is dropped, although the change is still announced.
    /// </summary>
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

            NotifyOfPropertyChange(nameof(Opmerkingen));
        }
    }

    /// <summary>
    /// Mirrors the choice onto the entity's VervolgAktieId, so setting null also clears the id
    /// stored on the result.
    /// </summary>
    public StamtabelKeuringsResultaatVervolgAktie SelectedVervolgActie
    {
        set
        {
            if (Equals(mSelectedVervolgActie, value))
            {
                return;
            }
            this.Set(ref mSelectedVervolgActie, value);
            if (CurrentKeuringsResultaat != null)
            {
                CurrentKeuringsResultaat.VervolgAktieId = value?.VervolgAktieId;
            }
            NotifyOfPropertyChange(nameof(SelectedVervolgActie));
        }
        get => mSelectedVervolgActie;
    }

    /// <summary>
    /// Gives the name of the entity property to bind descriptions to: the third-language field when
    /// Globals.UseThirdLanguage is set, otherwise Omschrijving.
    /// </summary>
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

    /// <summary>
    /// The backing field wins once it is set. Before that, the entity's KeuringsTypeId is turned
    /// into a string and parsed, and Juryaudit is used when there is no result. Enum.TryParse
    /// accepts numeric strings even when no member has that value, so an id of 3 becomes
    /// (KeuringsType)3.
    /// </summary>
    public KeuringsType CurrentKeuringsType
    {
        [UsedImplicitly]
        get => mCurrentKeuringsType ??
               (Enum.TryParse((CurrentKeuringsResultaat?.KeuringsTypeId ?? (byte)KeuringsType.Juryaudit).ToString(),
                   out KeuringsType currentStatus)
                   ? currentStatus
                   : KeuringsType.Juryaudit);
        // The comparison runs against the computed getter, so writing the type the entity already
        // holds does nothing and leaves the backing field unset.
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

            NotifyOfPropertyChange(nameof(SelectedInspectionType));
            NotifyOfPropertyChange(nameof(CurrentKeuringsType));
        }
    }

    /// <summary>
    /// Works like CurrentKeuringsType: mCurrentStatus takes precedence, then the parsed entity
    /// StatusId, and Niet_Voltooid is the default when there is no result.
    /// </summary>
    public KeuringsStatus CurrentStatus
    {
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

            // Niet_Voltooid is never stored, neither in the field nor on the entity, and the icon
            // is left as it is, yet the notifications below still fire. If the status is Advies
            // and Niet_Voltooid is written, CurrentStatus still reads Advies afterwards.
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

            NotifyOfPropertyChange(nameof(SelectedInspectionStatus));
            NotifyOfPropertyChange(nameof(CurrentStatusText));
            NotifyOfPropertyChange(nameof(CurrentStatus));
        }
    }

    /// <summary>
    /// Uses the list description for the current status. When the list is null or has no match, it
    /// uses Humanizer's readable form of the enum member instead of the raw underscore name.
    /// </summary>
    public string CurrentStatusText =>
        InspectionStatuses?.FirstOrDefault(x =>
            x.LijstId != null && (KeuringsStatus)x.LijstId == CurrentStatus)?.Omschrijving ??
        CurrentStatus.Humanize();

    /// <summary>
    /// Formatted as day-month-year, for example 05-03-2025. It is null when there is no result or
    /// no next date.
    /// </summary>
    public string NextInspectionDateEntry => CurrentKeuringsResultaat?.Volgendekeuringsdatum?.ToString("dd-MM-yyyy");

    /// <summary>
    /// Private wrapper around mIsPickerOpen that also raises PickerIsOpen, so the public property's
    /// binding refreshes whichever of the two setters is used.
    /// </summary>
    private bool mPickerIsOpen
    {
        get => mIsPickerOpen;
        set
        {
            if (mIsPickerOpen == value)
            {
                return;
            }
            mIsPickerOpen = value;
            NotifyOfPropertyChange(nameof(PickerIsOpen));
            NotifyOfPropertyChange(nameof(mPickerIsOpen));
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
    /// <summary>
    /// Shows one year from the current moment when no next date is stored. The setter writes only
    /// to an existing result, so without one the value is dropped and no notification is raised.
    /// </summary>
    public DateTime NextInspectionDate
    {
        get => CurrentKeuringsResultaat?.Volgendekeuringsdatum ?? DateTime.Now.AddMonths(12);
        set
        {
            if (DateTime.Equals(NextInspectionDate, value))
            {
                return;
            }

            if (CurrentKeuringsResultaat != null && CurrentKeuringsResultaat.Volgendekeuringsdatum != value)
            {
                CurrentKeuringsResultaat.Volgendekeuringsdatum = value;
                NotifyOfPropertyChange();
            }

        }
    }

    /// <summary>
    /// Also raises InspectionDateFieldHeight, because that height is derived from this flag: 40
    /// while shown and 0 to collapse the row.
    /// </summary>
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

    public int InspectionDateFieldHeight => ShowNextInspectionDate
        ? 40
        : 0;

    /// <summary>
    /// Like the other settable commands below, this raises a change only when a different instance
    /// is assigned, so bindings pick up replaced commands.
    /// </summary>
    public Xamarin.Forms.Command<object> HoldingCommand
    {
        get => mHoldingCommand;
        set
        {
            if (Equals(mHoldingCommand, value))
            {
                return;
            }
            
            mHoldingCommand = value;
            NotifyOfPropertyChange(nameof(HoldingCommand));
        }
    }

    /// <summary>
    /// Assigned in OnInitializeAsync to open the object screen.
    /// </summary>
    public Xamarin.Forms.Command TapCommand
    {
        get => mTapCommand;
        set
        {
            if (Equals(mTapCommand, value))
            {
                return;
            }

            mTapCommand = value;
            NotifyOfPropertyChange(nameof(TapCommand));
        }
    }

    public Xamarin.Forms.Command PickPhotoCommand
    {
        get => mPickPhotoCommand;
        set
        {
            if (Equals(mPickPhotoCommand, value))
            {
                return;
            }

            mPickPhotoCommand = value;
            NotifyOfPropertyChange(nameof(PickPhotoCommand));
        }
    }

    /// <summary>
    /// These get-only commands can be assigned only during construction.
    /// </summary>
    public System.Windows.Input.ICommand ArticlesCommand { get; }
    public System.Windows.Input.ICommand AdviceArticlesCommand { get; }

    /// <summary>
    /// Both properties build a new Command on every read.
    /// </summary>
    public Command MenuCommand => new Command(Menu);
    public Command NewBevindingCommand => new Command(AddBevinding);

    public System.Windows.Input.ICommand ConvertPartRequestToVervangenCommand
    {
        get => mConvertPartRequestToVervangenCommand;
        set
        {
            if (Equals(mConvertPartRequestToVervangenCommand, value))
            {
                return;
            }

            mConvertPartRequestToVervangenCommand = value;
            NotifyOfPropertyChange(nameof(ConvertPartRequestToVervangenCommand));
        }
    }

    public System.Windows.Input.ICommand ConvertPartRequestToAdviceCommand
    {
        get => mConvertPartRequestToAdviceCommand;
        set
        {
            if (Equals(mConvertPartRequestToAdviceCommand, value))
            {
                return;
            }

            mConvertPartRequestToAdviceCommand = value;
            NotifyOfPropertyChange(nameof(ConvertPartRequestToAdviceCommand));
        }
    }

    public System.Windows.Input.ICommand PreviousAdviesOkCommand { get; }
    public System.Windows.Input.ICommand CurrentAdviesOkCommand { get; }

    /// <summary>
    /// Awaits LoadAdditionalActions inside the command's lambda, and a fresh command is created on
    /// every read.
    /// </summary>
    public System.Windows.Input.ICommand AddAdditionalActionToCheckListCommand => new Command(async () =>
    {
        await LoadAdditionalActions();
    });

    public Command OpenDatePickerCommand
    {
        get => mOpenDatePickerCommand;
        set
        {
            if (Equals(mOpenDatePickerCommand, value))
            {
                return;
            }

            mOpenDatePickerCommand = value;
            NotifyOfPropertyChange(nameof(OpenDatePickerCommand));
        }
    }

    public Command PickerClosed
    {
        get => mPickerClosed;
        set
        {
            if (Equals(mPickerClosed, value))
            {
                return;
            }

            mPickerClosed = value;
            NotifyOfPropertyChange(nameof(PickerClosed));
        }
    }

    public Command ResetDatePickerCommand
    {
        get => mResetDatePickerCommand;
        set
        {
            if (Equals(mResetDatePickerCommand, value))
            {
                return;
            }

            mResetDatePickerCommand = value;
            NotifyOfPropertyChange(nameof(ResetDatePickerCommand));
        }
    }

    public Command SetNextInspectionDateCommand
    {
        get => mSetNextInspectionDateCommand;
        set
        {
            if (Equals(mSetNextInspectionDateCommand, value))
            {
                return;
            }

            mSetNextInspectionDateCommand = value;
            NotifyOfPropertyChange(nameof(SetNextInspectionDateCommand));
        }
    }

    #region Private Properties
    /// <summary>
    /// RaiseAndSetIfChanged stores the value and raises ReactiveUI's notification; the explicit
    /// NotifyOfPropertyChange then also raises Caliburn's notification for the same name.
    /// </summary>
    public bool ArticleLock
    {
        get => mArticleLock;
        set
        {
            if (mArticleLock == value)
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref mArticleLock, value);
            NotifyOfPropertyChange(nameof(ArticleLock));
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Opens the article screen for the current result; voorAdvies opens it for the advice articles.
    /// </summary>
    private Task OpenArticles(bool voorAdvies = false, bool fromChecklist = false) =>
         Navigator.For<ArtikelenViewModel>()
            .WithParam(x => x.AdviesArtikelen, voorAdvies)
            .Navigate(true);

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

            // While mLoadLock is set, only a Voltooid status rebuilds the list, and any other
            // status keeps the list as loaded.
            if (this.mLoadLock && CurrentStatus != KeuringsStatus.Voltooid)
            {
                return;
            }

            // A new collection instance replaces the old one rather than being cleared in place,
            // which is why VervolgAktieList is announced at the end.
            VervolgAktieList = new ObservableCollection<StamtabelKeuringsResultaatVervolgAktie>();
            // The selection is captured before the rebuild because the filtered list may no longer
            // contain it.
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

            // Keeps the previous choice when its id survives the filter, otherwise takes the first
            // item. For example, with allowed ids {2, 5} and a previous choice of 3, the selection
            // becomes the first allowed item in unfiltered order. An empty list gives null, which
            // also clears the entity's VervolgAktieId.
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

    /// <summary>
    /// Reloads the checklist child view model. Because of ConfigureAwait(false), the continuation
    /// may not run on the UI thread.
    /// </summary>
    private async Task ParentChildUpdateChecks()
    {
        await this.KeuringsResultaatChecklistViewModel.LoadAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Disables the menu and raises its change event first. The tap and photo commands are then
    /// created before LoadAsync, so they exist when the loaded data is bound, and base
    /// initialization runs last.
    /// </summary>
    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
        StateManager.IsMenuEnabled = false;
        StateManager.OnIsMenuEnabledChanged();

        TapCommand = new Command(OnTapped);
        PickPhotoCommand = new Command(PickPhoto);
        await LoadAsync();
        await base.OnInitializeAsync(cancellationToken);
    }
    /// <summary>
    /// The steps run in order. An exception in any step is logged and skips the remaining steps,
    /// but base activation still runs. After ConfigureAwait(false), the later steps may continue
    /// off the UI thread.
    /// </summary>
    protected async override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        try
        {
            await SetCurrentKeuringsObject();
            await LoadBevindingen().ConfigureAwait(false);
            await LoadShoppingCarts().ConfigureAwait(false);
            await FetchHintsAsync();
        }
        catch (Exception e)
        {
            Logger.WriteError(e);
        }
        await base.OnActivateAsync(cancellationToken);
    }
    /// <summary>
    /// Opens the findings screen in photo mode, passing the current object's category and kind ids,
    /// which are null when no object is set.
    /// </summary>
    private void PickPhoto()
    {
        Navigator.For<KeuringsResultaatBevindingenViewModel>()
            .WithParam(x => x.PickPhoto, true)
            .WithParam(x => x.CategorieId, mCurrentKeuringsobject?.Categorieid)
            .WithParam(x => x.SoortId, mCurrentKeuringsobject?.Soortid)
            .Navigate(true);
    }


    /// <summary>
    /// Opens the object screen with DoDispose set to false.
    /// </summary>
    private void OnTapped()
    {
        Navigator.For<KeuringsObjectViewModel>().WithParam(q => q.DoDispose, false).Navigate(true);
    }

    /// <summary>
    /// Raised when a checklist item changes. It derives the status from every checklist item,
    /// recolours the header, and copies the actions into the remarks field.
    /// </summary>
    private async Task KeuringsResultaatChecklistViewModel_ChecklistStatusChanged(
        KeuringsResultaatCheckList? sender)
    {
        // The assignment goes through the CurrentStatus setter, so a derived Niet_Voltooid is not
        // stored there.
        CurrentStatus = InspectionResultStatics.GetInspectionStatus(this.KeuringsResultaatChecklistViewModel.ChecklistDataSource.Select(x => x.Item).ToList());
        if (CurrentStatus == KeuringsStatus.Advies)
        {
            // An Advies outcome moves the screen to page index 1.
            CurrentPageIndex = 1;
        }

        (var colorCode, var icon) = InspectionResultStatics.ColorToDisplay(CurrentStatus);
        StatusIconColor = (Color)colorCode;

        StatusIcon = icon;
        ActiesNaarOpmerkingVeld();

        // Only a real action, meaning one that is non-blank and not "Geen", can trigger article
        // selection.
        if (!string.IsNullOrWhiteSpace(sender?.Actie)
            && sender.Actie != "Geen")
        {
            // The pattern is true only when the user-device setting holds the boolean true; a
            // missing or non-boolean value skips opening the articles.
            if (DataService.PDAInstellingenGebruikerDevice.GetValueOrDefault(SettingPropertyName.ArtikelSelectieverplicht) is true)
            {
                await OpenArticles(false, true);
            }
        }
    }
}
