/*
 * Drives a project detail page with tabs, where the current employee views and manages the hours
 * logged on one project. Hours are loaded from the work shift service into an observable list that
 * the page binds to. The inspection address relation and the contact person are fetched only when
 * a tab other than the hours tab is selected. Adding and editing both open a popup around
 * ProjectMainAddWorkShiftActivityViewModel: its OK command validates, calls the service, updates
 * the list and pops all popups, while the calling method waits on a reset event that the popup's
 * Disappearing handler sets. Tapping an entry offers edit and delete only while CanEdit allows it
 * against the last sync date, and deletion goes through a confirm dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Documentbeheer;
using EvbeVo.v2.Client.ViewModels.Generic;
using EvbeVo.v2.Client.ViewModels.Shared.Tasks;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using DynamicData;
using Nito.AsyncEx;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.TabView.SelectionChangedEventArgs;

namespace EvbeVo.v2.Client.ViewModels.Project
{
    public class ProjectMainViewModel : CYSANOScreen
    {
        private readonly IWorkShiftService mWorkShiftService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private readonly IGenericDataService<ContactPersoon> mContactPersoonService;
        /// <summary>
        /// Used only to delete a single entry by Id; creating, saving and listing hours all go
        /// through mWorkShiftService.
        /// </summary>
        private readonly IGenericDataService<WorkShiftActivity> mWorkShiftActivityPersoonService;
        private ICommand workShiftActivityTappedCommand;
        private ICommand tabViewSelectionChangedCommand;

        private bool _isWorkShiftActivityEmpty;
        private bool _validationError;
        /// <summary>
        /// Handle of the open delete confirmation, so a second delete request closes the previous
        /// dialog before a new one is shown.
        /// </summary>
        private IDisposable deleteConfirmDisposable;
        private ProjectMain project;
        /// <summary>
        /// Both of these stay null until TabViewSelectionChanged fetches them; null means not
        /// loaded yet, so the fetch is repeated only while the value is still null.
        /// </summary>
        private Relatie inspectieAddress;
        private ContactPersoon contactPersoon;
        
        public ProjectMainViewModel(IWorkShiftService workShiftService, IGenericDataService<Relatie> relationService, IGenericDataService<ContactPersoon> contactPersoonService, IGenericDataService<WorkShiftActivity> workShiftActivityPersoonService)
        {
            // Only the work shift service is null-checked; the other three services are stored as
            // passed in.
            mWorkShiftService = workShiftService ?? throw new ArgumentException(nameof(workShiftService)); ;
            mRelationService = relationService;
            mContactPersoonService = contactPersoonService;
            mWorkShiftActivityPersoonService = workShiftActivityPersoonService;

            // Created once, behind a get-only property, so the list view's binding keeps the same
            // instance; every later change mutates this collection in place.
            WorkShiftActivitySource = new ObservableCollection<WorkshiftActivityListModel>();

            // The view binds these to the Syncfusion tab view's selection event and the list
            // view's item tap event.
            TabViewSelectionChangedCommand = new Command<SelectionChangedEventArgs>(TabViewSelectionChanged);
            WorkShiftActivityTappedCommand = new Command<ItemTappedEventArgs>(WorkShiftActivityTapped);
        }

        public ICommand WorkShiftActivityTappedCommand
        {
            get => workShiftActivityTappedCommand;
            set
            {
                if (Equals(workShiftActivityTappedCommand, value)) return;
                workShiftActivityTappedCommand = value;
                OnPropertyChanged(nameof(WorkShiftActivityTappedCommand));
            }
        }

        /// <summary>
        /// Each read of these properties builds a new command object rather than returning a cached
        /// one.
        /// </summary>
        public ICommand CloseCommand => new AsyncCommand(async () => { await Navigator.GoBackAsync(); }, null, Logger);

        public ICommand AddWorkShiftActivityCommand => new AsyncCommand(AddWorkShiftActivity, null, Logger);

        public ICommand MenuCommand => new Command(async () => { await ShowMenu(); });

        public ICommand TabViewSelectionChangedCommand
        {
            get => tabViewSelectionChangedCommand;
            set
            {
                if (Equals(tabViewSelectionChangedCommand, value)) return;
                tabViewSelectionChangedCommand = value;
                OnPropertyChanged(nameof(TabViewSelectionChangedCommand));
            }
        }


        public int ProjectMainDefaultView
        {
            get
            {
                // Default view for this ViewModel will be 1. Second TabView
                return 1;
            }
        }

        /// <summary>
        /// Drives the page's empty-list state; refresh and the tab handler set it from the loaded
        /// entries, and a successful add or edit sets it to false.
        /// </summary>
        public bool IsWorkShiftActivityEmpty
        {
            get { return _isWorkShiftActivityEmpty; }
            set
            {
                if (_isWorkShiftActivityEmpty == value) return;
                _isWorkShiftActivityEmpty = value;
                OnPropertyChanged(nameof(IsWorkShiftActivityEmpty));
            }
        }

        public override bool AllowSyncForce => true;

        public override string Title => "Project details";

        public ProjectMain Project
        {
            get => project;
            set
            {
                if (Equals(project, value)) return;
                project = value;
                OnPropertyChanged(nameof(Project));
            }
        }

        public Relatie InspectieAddress
        {
            get => inspectieAddress;
            set
            {
                if (Equals(inspectieAddress, value)) return;
                inspectieAddress = value;
                OnPropertyChanged(nameof(InspectieAddress));
            }
        }

        public ContactPersoon ContactPersoon
        {
            get => contactPersoon;
            set
            {
                if (Equals(contactPersoon, value)) return;
                contactPersoon = value;
                OnPropertyChanged(nameof(ContactPersoon));
            }
        }

        public ObservableCollection<WorkshiftActivityListModel> WorkShiftActivitySource { get; }

        public bool ValidationError
        {
            get { return _validationError; }
            set
            {
                if (_validationError == value) return;
                _validationError = value;
                OnPropertyChanged(nameof(ValidationError));
            }
        }


        /// <summary>
        /// Shows the popup for a new entry and completes only after the popup has disappeared,
        /// whether by OK or cancel.
        /// </summary>
        public async Task AddWorkShiftActivity()
        {
            // The popup view model gets a separate list copied from the current entries, not the
            // bound collection itself.
            var projectMainAddWorkShiftActivityViewModel = new ProjectMainAddWorkShiftActivityViewModel(WorkShiftActivitySource.ToList());
            // The popup view model is created with new, so its injectable properties are filled in
            // through the container afterwards.
            IoC.BuildUp(projectMainAddWorkShiftActivityViewModel);

            projectMainAddWorkShiftActivityViewModel.SetDateAndTime();

            // Set by the popup's Disappearing handler below, which lets this method await the user
            // closing the popup.
            var popupSlotClearedTask = new AsyncManualResetEvent();

            var modalConfiguration = new PopupPageViewModel(projectMainAddWorkShiftActivityViewModel)
            {
                OkButtonCommand = new AsyncCommand(async () =>
                {
                    // Invalid input keeps the popup open; ValidationError on the popup view model
                    // decides whether anything is saved.
                    projectMainAddWorkShiftActivityViewModel.Validate();

                    if (projectMainAddWorkShiftActivityViewModel.ValidationError == false)
                    {
                        // Start and stop are the chosen day at midnight plus a time-of-day span,
                        // e.g. a date at 00:00 plus StartTime 08:30 gives that day at 08:30, and
                        // plus StopTime 12:00 gives 12:00 the same day.
                        WorkShiftActivity addedWSA =
                            await mWorkShiftService.CreateWorkShiftActivity(Project.Id, CurrentServiceman.MedewerkerId,
                                projectMainAddWorkShiftActivityViewModel.Date.Date +
                                projectMainAddWorkShiftActivityViewModel.StartTime,
                                projectMainAddWorkShiftActivityViewModel.Date.Date +
                                projectMainAddWorkShiftActivityViewModel.StopTime);

                        // The new entry is appended at the end; RefreshWorldShiftActivities
                        // rebuilds the list newest-first when the page next appears.
                        WorkShiftActivitySource.Add(new WorkshiftActivityListModel(addedWSA));

                        if (PopupNavigation.PopupStack.Count > 0)
                        {
                            // Closing the popups fires Disappearing, which releases the wait at
                            // the end of the method.
                            await PopupNavigation.PopAllAsync(true);
                            IsWorkShiftActivityEmpty = false;
                        }
                    }
                }, null, Logger),
                DisplayName = "",
                CancelText = AppResources.CANCEL,
                OkText = AppResources.OK
            };

            // The popup configuration is disposed once the wait below completes, after the popup
            // has closed.
            using (modalConfiguration)
            {
                // Resolves the page for the popup view model through the navigator; only a
                // PopupPage is pushed.
                if (Navigator.GetPageForViewModel(modalConfiguration, null) is PopupPage modalView)
                {

                    // Subscribed before pushing, so the event is set even if the popup closes
                    // quickly.
                    modalView.Disappearing += (s, e) => { popupSlotClearedTask.Set(); };

                    await PopupNavigation.PushAsync(modalView);
                }

                await popupSlotClearedTask.WaitAsync();
            }
        }

        /// <summary>
        /// Reloads the current employee's hours on this project; the page calls it each time it
        /// appears.
        /// </summary>
        public async Task RefreshWorldShiftActivities()
        {
            // Without a project there is no Id to query, so the list is left unchanged.
            if (Project == null)
                return;

            List<WorkShiftActivity> oList = await mWorkShiftService.GetProjectWorkShiftActivities(Project.Id, CurrentServiceman.MedewerkerId);
            // The list is cleared and refilled rather than merged, so entries deleted elsewhere
            // disappear too.
            WorkShiftActivitySource.Clear();
            // Sorted newest start first: entries starting at 09:00 and 14:00 on the same day are
            // listed 14:00, then 09:00.
            oList.OrderByDescending(w => w.StartTime).ToList().ForEach(workShiftActivitie =>
            {
                WorkShiftActivitySource.Add(new WorkshiftActivityListModel(workShiftActivitie));
            });
            IsWorkShiftActivityEmpty = !WorkShiftActivitySource.Any();
        }

        public async void WorkShiftActivityTapped(ItemTappedEventArgs eventArgs)
        {
            // The as cast gives null when the tapped item is not a WorkshiftActivityListModel.
            WorkshiftActivityListModel selectedWorkShiftActivity = eventArgs.ItemData as WorkshiftActivityListModel;
            ShowListItemMenu(selectedWorkShiftActivity);
        }

        /// <summary>
        /// Same popup flow as AddWorkShiftActivity, but prefilled from the tapped entry and saved
        /// over it by its id.
        /// </summary>
        public async void EditWorkShiftActivity(WorkshiftActivityListModel workshiftActivityListModel)
        {
            try
            {
                var projectMainAddWorkShiftActivityViewModel = new ProjectMainAddWorkShiftActivityViewModel(WorkShiftActivitySource.ToList());
                IoC.BuildUp(projectMainAddWorkShiftActivityViewModel);

                // Prefills the popup's date, start and stop from the existing entry instead of the
                // defaults used when adding.
                projectMainAddWorkShiftActivityViewModel.SetDateAndTime(workshiftActivityListModel);

                var popupSlotClearedTask = new AsyncManualResetEvent();

                var modalConfiguration = new PopupPageViewModel(projectMainAddWorkShiftActivityViewModel)
                {
                    OkButtonCommand = new AsyncCommand(async () =>
                    {
                        projectMainAddWorkShiftActivityViewModel.Validate();

                        if (projectMainAddWorkShiftActivityViewModel.ValidationError == false)
                        {
                            // The existing entry is identified by WorkShiftActivityId, and the
                            // saved entity the service returns is used to rebuild the list item.
                            WorkShiftActivity updatedWSA = await mWorkShiftService.SaveWorkShiftActivity(workshiftActivityListModel.WorkShiftActivityId,
                                    projectMainAddWorkShiftActivityViewModel.Date.Date + projectMainAddWorkShiftActivityViewModel.StartTime,
                                    projectMainAddWorkShiftActivityViewModel.Date.Date + projectMainAddWorkShiftActivityViewModel.StopTime);
                            // Swaps the old list item for one built from the saved entity, keeping
                            // the old item's position in the list.
                            WorkShiftActivitySource.Replace(workshiftActivityListModel, new WorkshiftActivityListModel(updatedWSA)); ;
                            WorkShiftActivitySource.OrderByDescending(w => w.StartTime);

                            if (PopupNavigation.PopupStack.Count > 0)
                            {
                                await PopupNavigation.PopAllAsync(true);
                                IsWorkShiftActivityEmpty = false;
                            }
                        }
                    }, null, Logger),
                    DisplayName = "",
                    CancelText = AppResources.CANCEL,
                    OkText = AppResources.OK
                };

                using (modalConfiguration)
                {
                    if (Navigator.GetPageForViewModel(modalConfiguration, null) is PopupPage modalView)
                    {

                        modalView.Disappearing += (s, e) => { popupSlotClearedTask.Set(); };

                        await PopupNavigation.PushAsync(modalView);
                    }

                    await popupSlotClearedTask.WaitAsync();
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Asks for confirmation first; the backend delete and the list removal run only after the
        /// user confirms.
        /// </summary>
        public async void DeleteWorkShiftActivity(WorkshiftActivityListModel workshiftActivityListModel)
        {
            deleteConfirmDisposable?.Dispose();
            deleteConfirmDisposable = UserDialogs.Confirm(new ConfirmConfig()
            {
                Message = AppResources.CONFIRM_DELETE,
                OnAction = async (bool b) =>
                {
                    // False means the user cancelled, so nothing is deleted.
                    if (!b)
                        return;

                    // Deletion uses the list model's Id, while editing passes WorkShiftActivityId
                    // to the service.
                    await mWorkShiftActivityPersoonService.DeleteAsync(workshiftActivityListModel.Id);
                    // The item is removed from the bound list only after the delete call has
                    // completed.
                    WorkShiftActivitySource.Remove(workshiftActivityListModel);
                }
            });
        }


        /// <summary>
        /// The hours tab is recognised by comparing the tab name with the localized
        /// ProjectDetailTabUren text; any other tab is treated as the details tab.
        /// </summary>
        public async void TabViewSelectionChanged(SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (selectionChangedEventArgs.Name.Equals(AppResources.ProjectDetailTabUren))
            {
                // Hours are loaded here only while the list is still empty, so switching back to
                // this tab after a refresh does not query again.
                if (!WorkShiftActivitySource.Any())
                {

                    List<WorkShiftActivity> oList = await mWorkShiftService.GetProjectWorkShiftActivities(Project.Id, CurrentServiceman.MedewerkerId);
                    if (oList.Any())
                    {
                        IsWorkShiftActivityEmpty = false;
                        oList.ForEach(workShiftActivitie =>
                        {
                            WorkShiftActivitySource.Add(new WorkshiftActivityListModel(workShiftActivitie));
                        });

                        WorkShiftActivitySource.OrderByDescending(w => w.StartTime);
                    }
                    else
                    {
                        IsWorkShiftActivityEmpty = true;
                    }
                }
            }
            else
            {
                // Project must already be set here, since the lookups below read its
                // InspectionAddressId and ContactpersonId.
                if (InspectieAddress == null)
                {
                    // Loads the relation whose RelatieId equals the project's inspection address
                    // id.
                    InspectieAddress = await mRelationService.GetAsync(x =>
                        x.RelatieId == Project.InspectionAddressId);
                }

                if (ContactPersoon == null)
                {
                    ContactPersoon = await mContactPersoonService.GetAsync(x
                        => x.ContactpersoonId == Project.ContactpersonId);
                }
            }
        }

        /// <summary>
        /// Opens an action sheet whose two options navigate to the project's document tree and task
        /// list, both keyed by Project.Id.
        /// </summary>
        private async Task ShowMenu()
        {
            var title = string.Empty;
            var actionSheetConfig = new TALNOFENActionSheetConfig
            {
                Title = title,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.ServiceOrderViewModel__DocumentBeheer, new Command(() =>
                     {
                         Navigator.For<DocumentBeheerTreeViewModel>().WithParam(x => x.ProjectId, Project.Id).Navigate();
                     }),"far-folder"),
                    new CustomActionSheetOption(AppResources.Btn_Tasks, new Command(() =>
                    {
                        Navigator.For<TaskListViewModel>().WithParam(x => x.TaskParentId, Project.Id).Navigate();
                    }),"far-sticky-note")
                }
            };

            UserDialogs.ActionSheet(actionSheetConfig);
        }

        /// <summary>
        /// Offers edit and delete for an entry that can still be changed; otherwise shows a notice
        /// that the entry is already synchronised.
        /// </summary>
        private async Task ShowListItemMenu(WorkshiftActivityListModel workshiftActivity)
        {
            var title = "Tijdregistratie";
            var message = string.Empty;
            var options = new List<CustomActionSheetOption>();

            // LastSyncDate must have a value here, because reading Value on an empty nullable
            // throws InvalidOperationException.
            if(workshiftActivity.CanEdit(LastSyncDate.Value))
            {
            options.Add(new CustomActionSheetOption(AppResources.EditButton, new AsyncCommand(async () =>
            {
                    EditWorkShiftActivity(workshiftActivity);
            }),"fas-edit"));

            options.Add(new CustomActionSheetOption(AppResources.DeleteButton, new AsyncCommand(async () =>
            {
                DeleteWorkShiftActivity(workshiftActivity);
            }),"fas-trash"));

            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title = title,
                Message = message,
                Options = options,
                OnCancel = new Command(() =>
                {
                    // Cancelling the sheet also clears the shared CurrentKeuringsObject in
                    // StateManager.
                    StateManager.CurrentKeuringsObject = null;
                })
            });
            }
            else
            {
                // Informational dialog only: its cancel text is empty and its action returns
                // without doing anything.
                UserDialogs.Confirm(new ConfirmConfig()
                {
                    Message = "Tijdregistratie kan niet worden gewijzigd omdat deze reeds is gesynchroniseerd",
                    CancelText = "",
                    OnAction = async (bool b) =>
                    {
                        return;
                    }
                });
            }

           
        }

        /// <summary>
        /// Clears the shared CurrentRelatie in StateManager when called with disposing true; with
        /// false it does nothing.
        /// </summary>
        protected override async void Dispose(bool disposing)
        {
            if (disposing)
                StateManager.CurrentRelatie = null;
        }
    }
}
