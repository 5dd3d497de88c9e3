using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Implementations;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Extensions.Collections;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Shared.Common;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.Planning;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.ViewModels.Static;
using EvbeVo.v2.Client.ViewModels.Timetable;
using Xamarin.Forms;
using static EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.ViewModels.Home
{
    /// <summary>
    /// Root of the program: the flyout page with the grouped side menu. Its detail is the
    /// navigation page every other screen is pushed on.
    /// </summary>
    public class HomeViewModel : CYSANOScreen
    {
        private readonly TALNOFENSimpleContainer mContainer;
        private readonly IPdaSettingsService mPdaSettingsService;
        private ModalNavigationPageAdapter mNavigationService;
        private bool mOptionalMenuItems;

        private AsyncObservableCollection<GroupedListViewItems<MasterPageItemViewModel>> _menuItems;
        private MasterPageItemViewModel _selectedMenuItem;
        private bool _isPresented;
        private bool _isGestureEnabled;

        public HomeViewModel(TALNOFENSimpleContainer container, IDataService dataService, IStateManager stateManager, IPdaSettingsService pdaSettingsService)
        {
            mContainer = container;
            mPdaSettingsService = pdaSettingsService;
            DataService = dataService;
            StateManager = stateManager;

            MenuItems = new AsyncObservableCollection<GroupedListViewItems<MasterPageItemViewModel>>();

            // The menu can be swiped open only while the state manager allows it (not on the
            // splash screen).
            IsGestureEnabled = StateManager.IsMenuEnabled;
            StateManager.MenuEnabledChanged += OnMenuEnabledChanged;

            // The navigation adapter asks for a sync when a screen closes more than 24 hours after
            // the last sync.
            MessagingCenter.Subscribe<ModalNavigationPageAdapter>(this, "FORCESYNC", async sender => await ForceSync());
        }

        public override string Title => AppResources.HomeViewModel_Title_Home;

        public AsyncObservableCollection<GroupedListViewItems<MasterPageItemViewModel>> MenuItems
        {
            get => _menuItems;
            set
            {
                if (Equals(_menuItems, value)) return;
                _menuItems = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MenuItems)));
            }
        }

        public MasterPageItemViewModel SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                if (Equals(_selectedMenuItem, value)) return;
                _selectedMenuItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMenuItem)));
            }
        }

        public bool IsPresented
        {
            get => _isPresented;
            set
            {
                if (_isPresented == value) return;
                _isPresented = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPresented)));
            }
        }

        public bool IsGestureEnabled
        {
            get => _isGestureEnabled;
            set
            {
                if (_isGestureEnabled == value) return;
                _isGestureEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsGestureEnabled)));
            }
        }

        /// <summary>
        /// Called by the view once this view model is its binding context: the flyout's detail
        /// becomes the navigation page of the whole program, and the splash screen is its first
        /// page.
        /// </summary>
        public async Task SetupNavigationService(FlyoutPage flyoutPage)
        {
            // The binding context can be set again; the navigation is set up once.
            if (flyoutPage == null || mNavigationService != null)
                return;

            var navigationPage = new NavigationPage();
            flyoutPage.Detail = navigationPage;

            mNavigationService = new ModalNavigationPageAdapter(navigationPage);
            mContainer.Instance<IModalNavigationService>(mNavigationService);
            Commands.Navigator = mNavigationService;
            Navigator = mNavigationService;

            await mNavigationService.NavigateToViewModelAsync(typeof(SplashLoadingViewModel), null, false);
        }

        /// <summary>
        /// Rebuilds the menu from the active modules. Permission-bound items added earlier by
        /// AddOptionalMenuItems are added again.
        /// </summary>
        public void LoadModules()
        {
            var modules = ActiveModules ?? new TornevelModules[0];

            var items = new List<MasterPageItemViewModel>
            {
                new MasterPageItemViewModel(AppResources.HomeViewModel_Title_Home, AppResources.Algemeen, "fas-info-circle", typeof(HomeInformationViewModel)),
                new MasterPageItemViewModel(AppResources.AGENDA, AppResources.Algemeen, "fas-calendar-alt", typeof(CalendarViewModel)),
                new MasterPageItemViewModel(AppResources.SERVICEORDERS, AppResources.SERVICEORDERS, "fas-tasks", typeof(ServiceOrderListViewModel)),
                // The map's view and model are shared with the relation search's map and the object's map,
                // so the order map sets its own mode again: today's orders, with their sheet.
                new MasterPageItemViewModel(AppResources.ServiceOrderMapViewModel__service_order_map, AppResources.SERVICEORDERS, "fas-map", typeof(ServiceOrderMapViewModel),
                    new Dictionary<string, object> { { nameof(ServiceOrderMapViewModel.RelatieKaart), false }, { nameof(ServiceOrderMapViewModel.PinSelectedAction), null }, { nameof(ServiceOrderMapViewModel.ShowSingleServiceOrder), null } }),
            };

            if (modules.Contains(TornevelModules.TimetableGeneral))
                items.Add(new MasterPageItemViewModel(AppResources.TIJDREGISTRATIE, AppResources.TIJDREGISTRATIE, "fas-stopwatch", typeof(TimetableOverviewViewModel)));

            if (modules.Contains(TornevelModules.DriveRegistration))
                items.Add(new MasterPageItemViewModel(AppResources.KILOMETERREGISTRATIE, AppResources.TIJDREGISTRATIE, "fas-car", typeof(DriveRegistrationOverviewViewModel)));

            items.Add(new MasterPageItemViewModel(AppResources.MenuSyncLabel, AppResources.TOOLS, "fas-sync", typeof(SyncViewModel)));
            items.Add(new MasterPageItemViewModel(AppResources.Configuration, AppResources.TOOLS, "fas-wrench", typeof(ConfigurationViewModel)));

            MenuItems.Clear();
            MenuItems.AddRange(Group(items));

            if (mOptionalMenuItems)
                AddOptionalMenuItems();
        }

        /// <summary>
        /// Adds the items the engineer's PDA permissions allow: online search and order creation,
        /// stock management and projects.
        /// </summary>
        public void AddOptionalMenuItems()
        {
            mOptionalMenuItems = true;

            var permissions = DataService.PdaPermissionsModels;
            var items = MenuItems.SelectMany(g => g).ToList();
            var optional = new List<MasterPageItemViewModel>();

            if (mPdaSettingsService.AllowedToAccess(permissions, PdaPermissionsEnum.OnlineObjectZoeken))
                optional.Add(new MasterPageItemViewModel(AppResources.MenuOnlineSearchObject, AppResources.SERVICEORDERS, "fas-search-location", typeof(ScanObjectsViewModel)));

            if (mPdaSettingsService.AllowedToAccess(permissions, PdaPermissionsEnum.OnlineServiceordersAanmaken))
                optional.Add(new MasterPageItemViewModel(AppResources.MenuOnlineCreateServiceOrder, AppResources.SERVICEORDERS, "fas-plus-square", typeof(SearchRelationViewModel)));

            if (mPdaSettingsService.AllowedToAccess(permissions, PdaPermissionsEnum.Projecten))
                optional.Add(new MasterPageItemViewModel(AppResources.MenuProjectMain, AppResources.SERVICEORDERS, "far-folder", typeof(ProjectMainListViewModel)));

            if (mPdaSettingsService.AllowedToAccess(permissions, PdaPermissionsEnum.Voorraadbeheer))
            {
                optional.Add(new MasterPageItemViewModel(AppResources.VOORRAADBEHEER, AppResources.TOOLS, "fas-people-carry", typeof(StockManagementViewModel)));
                optional.Add(new MasterPageItemViewModel(AppResources.LabelCreateArticle, AppResources.TOOLS, "fas-plus", typeof(CreateArticleViewModel)));
            }

            // An item already in the menu is not added twice.
            optional = optional.Where(o => !items.Any(i => i.TargetType == o.TargetType)).ToList();
            if (!optional.Any())
                return;

            var groups = Group(items.Concat(optional).OrderBy(i => GroupOrder(i.Group)));
            MenuItems.Clear();
            MenuItems.AddRange(groups);
        }

        /// <summary>
        /// A menu item was tapped: its screen is opened on the detail page and the menu closes.
        /// </summary>
        public async Task ShowMasterPageItem()
        {
            var item = SelectedMenuItem;
            if (item == null)
                return;

            SelectedMenuItem = null;
            IsPresented = false;

            if (item.TargetViewType != null)
                await Navigator.NavigateToViewAndViewModelAsync(item.TargetType, item.TargetViewType, item.Parameter);
            else
                await Navigator.NavigateToViewModelAsync(item.TargetType, item.Parameter, true);
        }

        private static IEnumerable<GroupedListViewItems<MasterPageItemViewModel>> Group(IEnumerable<MasterPageItemViewModel> items)
        {
            return items.GroupBy(i => i.Group)
                .Select(g => new GroupedListViewItems<MasterPageItemViewModel>(g.Key, g))
                .ToList();
        }

        private static int GroupOrder(string group)
        {
            var order = new[] { AppResources.Algemeen, AppResources.SERVICEORDERS, AppResources.TIJDREGISTRATIE, AppResources.TOOLS };
            return Array.IndexOf(order, group);
        }

        private void OnMenuEnabledChanged(object sender, EventArgs e)
        {
            IsGestureEnabled = StateManager.IsMenuEnabled;
            if (!IsGestureEnabled)
                IsPresented = false;
        }

        /// <summary>
        /// The sync screen opens and syncs at once.
        /// </summary>
        private async Task ForceSync()
        {
            if (Navigator == null)
                return;

            await Navigator.NavigateToViewModelAsync<SyncViewModel>(new Dictionary<string, object> { { nameof(SyncViewModel.DirectSync), true } });
        }
    }
}
