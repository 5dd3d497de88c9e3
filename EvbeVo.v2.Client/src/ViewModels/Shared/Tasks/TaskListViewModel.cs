/*
 * Shows the tasks that ITaskService returns for TaskParentId, lets the user reorder them from a
 * filter sheet and toggle a task's completion from a per-task sheet. LoadData works on the main
 * thread: it fills UnfilteredTaskSource with the fetched tasks and then TaskSource with one
 * TornevelTaskListModel per task. Each filter option rebuilds TaskSource from UnfilteredTaskSource
 * in a new order without calling the service again, and none of them removes tasks. Toggling
 * completion saves through the service and then calls LoadData, which restores the service order.
 * TaskParentId has to be set before initialization, because that is when the first load reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Dialogs;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using Newtonsoft.Json;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace EvbeVo.v2.Client.ViewModels.Shared.Tasks
{
    public class TaskListViewModel : CYSANOScreen
    {
        private readonly ITaskService mTaskService;
        /// <summary>
        /// Built once in the constructor as a template; FilterToolbar copies its options into a new
        /// config each time the sheet opens.
        /// </summary>
        private readonly TALNOFENActionSheetConfig mFilterconfig;
        private Guid taskParentId;
        private ObservableCollection<TornevelTaskListModel> taskSource;
        private bool isTaskSourceEmpty;
        /// <summary>
        /// Starts as true and is flipped by each use of the completed filter, which sets the sort
        /// order that filter applies.
        /// </summary>
        private bool tornevelTaskFilterActive = true;
        public TaskListViewModel(ITaskService taskService)
        {
            // A null service fails here with ArgumentException, at construction rather than at
            // first use.
            mTaskService = taskService ?? throw new ArgumentException(nameof(taskService));

            // The bound list; its contents are replaced on every load and every reorder.
            TaskSource = new ObservableCollection<TornevelTaskListModel>();
            // The property is get-only, so this instance lives as long as the view model and is
            // only cleared and refilled.
            UnfilteredTaskSource = new ObservableCollection<task>();

            FilterCommand = ReactiveCommand.Create(FilterToolbar);
            TaskTappedCommand = new Command<ItemTappedEventArgs>(ItemTapped);

            // Options in sheet order: all, completed, date ascending, date descending. Each wraps
            // one of the private reorder methods below.
            mFilterconfig = new TALNOFENActionSheetConfig
            {
                Title = AppResources.FilterMenu,
                Options = new List<CustomActionSheetOption>
                {
                    new CustomActionSheetOption(AppResources.All,
                        new AsyncCommand(ResetFilters), "fas-filter"),
                    new CustomActionSheetOption(AppResources.TornevelTaskCompletedFilter,
                        new AsyncCommand(FilterTaskByCompleted), "fas-filter"),
                    new CustomActionSheetOption(AppResources.SortByDateAsc,
                        new AsyncCommand(FilterTaskByDateAsc), "fas-filter"),
                    new CustomActionSheetOption(AppResources.SortByDateDesc,
                        new AsyncCommand(FilterTaskByDateDesc), "fas-filter"),
                }
            };
        }

        public ICommand TaskTappedCommand { get; }

        public bool TornevelTaskFilterActive
        {
            get => tornevelTaskFilterActive;
            set
            {
                if (tornevelTaskFilterActive == value)
                {
                    return;
                }

                tornevelTaskFilterActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public override string Title => "Tasks";

        /// <summary>
        /// For Person task Types this property contains the Personid
        /// For Asset task Types this property contains the AssetType
        /// For Asset task Types this property contains the AssetSubType
        /// </summary>
        public Guid TaskParentId
        {
            get => taskParentId;
            set
            {
                if (taskParentId == value)
                {
                    return;
                }

                taskParentId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ObservableCollection does not override Equals, so only assigning the same instance skips
        /// the notification.
        /// </summary>
        public ObservableCollection<TornevelTaskListModel> TaskSource
        {
            get => taskSource;
            set
            {
                if (Equals(taskSource, value))
                {
                    return;
                }

                taskSource = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<task> UnfilteredTaskSource { get; }

        /// <summary>
        /// True if TaskSource is empty
        /// </summary>
        public bool IsTaskSourceEmpty
        {
            get => isTaskSourceEmpty;
            set
            {
                if (isTaskSourceEmpty == value)
                {
                    return;
                }

                isTaskSourceEmpty = value;
                OnPropertyChanged();
            }
        }
        
        public ReactiveCommand<Unit, Unit> FilterCommand { get; }

        /// <summary>
        /// LoadData is started without being awaited, so base initialization continues while tasks
        /// load. Errors inside LoadData are caught and logged there.
        /// </summary>
        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            LoadData().ConfigureAwait(false);
            return base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Load the task list
        /// </summary>
        /// <returns></returns>
        public async Task LoadData()
        {
            // All collection changes happen inside this main-thread delegate, because the lists
            // are bound to the UI.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // Both lists are emptied before the fetch, so the list stays empty while
                    // waiting, and a failed fetch leaves both lists empty.
                    TaskSource.Clear();

                    UnfilteredTaskSource.Clear();

                    List<task> tasksFromWeb =
                        await mTaskService.GetTasks(TaskParentId);

                    // UnfilteredTaskSource keeps the loaded tasks for the filter options, which
                    // rebuild TaskSource from it. A null list throws at this point, before the
                    // null check below, and lands in the catch.
                    tasksFromWeb.ForEach(UnfilteredTaskSource.Add);

                    // An empty result returns here, leaving TaskSource empty.
                    if (tasksFromWeb == null || tasksFromWeb.Count == 0)
                    {
                        return;
                    }

                    // TaskSource receives the tasks in the order the service returned them.
                    tasksFromWeb.ForEach(AddToTaskSource);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex);
                }
            });
        }
        /// <summary>
        /// Builds a fresh config each time, but the command instances in the options are shared
        /// with mFilterconfig.
        /// </summary>
        public void FilterToolbar()
        {
            List<CustomActionSheetOption> options = new List<CustomActionSheetOption>();
            options.AddRange(mFilterconfig.Options); 
            UserDialogs.ActionSheet(new TALNOFENActionSheetConfig
            {
                Title = AppResources.FilterMenu,
                Options = options
            });
        }

        /// <summary>
        /// "All" sorts by Completed: open tasks (false) come before completed ones (true). OrderBy
        /// is stable, so loaded order is kept within each group.
        /// </summary>
        private async Task ResetFilters()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {

                    TaskSource.Clear();
                    UnfilteredTaskSource.OrderBy(t => t.Completed).ToList().ForEach(t =>
                    {
                        TaskSource.Add(new TornevelTaskListModel(t));
                    });
                
            });
        }

        /// <summary>
        /// Example: on the first use the flag turns false, so the key is true for open tasks, and
        /// completed tasks come first. On the second use the flag is true again and open tasks come
        /// first.
        /// </summary>
        private async Task FilterTaskByCompleted()
        {
            TornevelTaskFilterActive = !TornevelTaskFilterActive;
            await MainThread.InvokeOnMainThreadAsync(() =>
            {

                TaskSource.Clear();
                UnfilteredTaskSource.OrderBy(t => t.Completed == TornevelTaskFilterActive).ToList().ForEach(t =>
                {
                    TaskSource.Add(new TornevelTaskListModel(t));
                });
            });
        }

        /// <summary>
        /// OrderByDescending is stable, so tasks with the same Date keep their loaded order.
        /// </summary>
        private async Task FilterTaskByDateDesc()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {

                TaskSource.Clear();
                UnfilteredTaskSource.OrderByDescending(t => t.Date).ToList().ForEach(t =>
                {
                    TaskSource.Add(new TornevelTaskListModel(t));
                });

            });
        }

        /// <summary>
        /// Oldest Date first; ties keep their loaded order.
        /// </summary>
        private async Task FilterTaskByDateAsc()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {

                TaskSource.Clear();
                UnfilteredTaskSource.OrderBy(t => t.Date).ToList().ForEach(t =>
                {
                    TaskSource.Add(new TornevelTaskListModel(t));
                });

            });
        }

        private void ItemTapped(ItemTappedEventArgs eventArgs)
        {
            // A non-TornevelTaskListModel item becomes null here and makes Menu throw when it
            // reads item.Task.
            var tornevelTask = eventArgs.ItemData as TornevelTaskListModel;
            Menu(tornevelTask);
        }

        /// <summary>
        /// Shows one option, either complete or uncomplete, chosen by the task's current Completed
        /// value. Both options call the same toggling update.
        /// </summary>
        private void Menu(TornevelTaskListModel item)
        {
            TALNOFENActionSheetConfig config;
            var title = "Task";

           
            var entries = new List<CustomActionSheetOption>();
            // A null Task takes the complete branch, but UpdateTornevelTask would then fail on
            // tornevelTask.Task.
            if (item.Task?.Completed == true)
            {
                entries.Add(new CustomActionSheetOption(AppResources.TornevelTaskActionUnComplete,
                    new AsyncCommand(async () => UpdateTornevelTask(item)), "fas-uncheck"));
            }
            else
            {
                entries.Add(new CustomActionSheetOption(AppResources.TornevelTaskActionComplete,
                    new AsyncCommand(async () => UpdateTornevelTask(item)), "fas-check"));
            }
            // Cancelling the sheet sets StateManager.CurrentKeuringsObject to null. Choosing the
            // option does not.
            config = new TALNOFENActionSheetConfig
            {
                Title = title,
                Options = entries,
                OnCancel = new Command(() =>
                {
                    StateManager.CurrentKeuringsObject = null;
                })
            };
            UserDialogs.ActionSheet(config);
        }

        /// <summary>
        /// async void: nothing is returned to the caller. The flag is toggled in memory before the
        /// service call; a failed update is logged and the flag is put back.
        /// </summary>
        private async void UpdateTornevelTask(TornevelTaskListModel tornevelTask)
        {
            tornevelTask.Task.Completed = !tornevelTask.Task.Completed;
            try
            {
                await mTaskService.UpdateTask(tornevelTask.Task);
            }
            catch (Exception ex)
            {
                tornevelTask.Task.Completed = !tornevelTask.Task.Completed;
                Logger.WriteError(ex);
            }
            // Runs after success and after failure alike, replacing every model, so any sort
            // chosen earlier is lost and the list shows the service's current data.
            await LoadData();
        }

        /// <summary>
        /// Used as a method group by LoadData; it creates one display model per task.
        /// </summary>
        private void AddToTaskSource(task t)
        {
            TaskSource.Add(new TornevelTaskListModel(t));
        }
    }
}
