/*
 * Fetches the projects from the project service, sorts them by number and pairs each with its
 * debtor's name, filling ProjectSource again and setting the empty flag on every activation.
 * Tapping a row stores the project's inspection address as the current relation before navigating
 * to the project screen with the tapped project as its parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Shared.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro.Xamarin.Forms;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace EvbeVo.v2.Client.ViewModels.Project
{
    /// <summary>
    /// The open projects, each with the name of its debtor; a tap opens the project.
    /// </summary>
    public class ProjectMainListViewModel : CYSANOScreen
    {
        private readonly IProjectService mProjectService;
        private readonly IGenericDataService<Relatie> mRelationService;
        private bool _isProjectsListEmpty;

        public ProjectMainListViewModel(IProjectService projectService, IGenericDataService<Relatie> relationService)
        {
            mProjectService = projectService ?? throw new ArgumentException(nameof(projectService));
            mRelationService = relationService;

            ProjectSource = new ObservableCollection<ProjectMainListModel>();
            // The command is typed to the list's ItemTappedEventArgs, which the list's event
            // behavior hands over on ItemTapped.
            ProjectTappedCommand = new Command<ItemTappedEventArgs>(ProjectTapped);
        }

        public override string Title => AppResources.MenuProjectMain;

        public override bool AllowSyncForce => true;

        public ObservableCollection<ProjectMainListModel> ProjectSource { get; }

        public ICommand ProjectTappedCommand { get; }

        public bool IsProjectsListEmpty
        {
            get => _isProjectsListEmpty;
            set
            {
                if (_isProjectsListEmpty == value) return;
                _isProjectsListEmpty = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsProjectsListEmpty)));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Reloaded on every activation, so a project completed meanwhile drops off the list.
            await LoadAsync();
            await base.OnActivateAsync(cancellationToken);
        }

        public async Task LoadAsync()
        {
            var projects = await mProjectService.GetProjects();

            // Clearing first keeps repeated activations from piling up duplicate rows.
            ProjectSource.Clear();
            foreach (var project in projects.OrderBy(p => p.Number))
            {
                // One relation lookup per project, awaited in turn, so ten projects make ten
                // lookups; a debtor that isn't found gives a row with a null name.
                var debtor = await mRelationService.GetAsync(x => x.RelatieId == project.DebtorId);
                ProjectSource.Add(new ProjectMainListModel(project, debtor?.Naam));
            }

            // Set only after the loop, so the flag follows the refilled list; zero projects makes
            // it true.
            IsProjectsListEmpty = !ProjectSource.Any();
        }

        public void ProjectTapped(ItemTappedEventArgs eventArgs)
        {
            // Taps on anything that isn't a project row, or a null argument, do nothing.
            if (eventArgs?.ItemData is ProjectMainListModel project)
            {
                // The project's screens (documents) work on its inspection address; the project
                // screen clears it again when it closes.
                StateManager.CurrentRelatie = project.InspectionAddressId;
                Navigator.For<ProjectMainViewModel>()
                    .WithParam(x => x.Project, project)
                    .Navigate();
            }
        }
    }
}
