/*
 * Builds the service-order page in code: sort and filter toolbar commands, a search bar, and four
 * tabs, each a pull-to-refresh around a list bound by name to the view model. Three of the lists
 * load more items on a manual trigger. The appointments list is instead sorted and grouped.
 */
using System.Collections.Generic;
using System.ComponentModel;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Helpers;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.ServiceOrder {
    public partial class ServiceOrderListView : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Assigned in InitializeComponent and kept as fields, unlike the active-orders list view,
        /// which stays local to that method.
        /// </summary>
        private SfListView serviceOrderAddressesListView;

        /// <summary>
        /// This list gets no load-more binding, and its groups come from
        /// SfListViewAppointmentGroupingBehavior over a data source sorted by SortOrder, then
        /// Afspraak.DatumVan.
        /// </summary>
        private SfListView appointmentsListView;

        private SfListView signedOffServiceOrdersListView;

        /// <summary>
        /// Each tab's template loader gets its ancestor chain, innermost first, ending with this
        /// page.
        /// </summary>
        private void InitializeComponent() {
            var strokeWidthByPlatform = new OnPlatform<double>();
            strokeWidthByPlatform.Platforms.Add(new On { Platform = new List<string> { "UWP", "iOS" }, Value = 2d });
            strokeWidthByPlatform.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new OnIdiom<double> { Phone = 8d, Tablet = 3d } });
            Resources = new ResourceDictionary { { "progressStrokeWidth", strokeWidthByPlatform } };
            double progressStrokeWidth = strokeWidthByPlatform;

            var sortItem = new ToolbarItem {
                Text = AppResources.SortMenu,
                IconImageSource = ((IMarkupExtension<FontImageSource>)new IconImageSourceExtension { Icon = "fas-sort" }).ProvideValue(null)
            };
            sortItem.SetBinding(MenuItem.CommandProperty, "SortCommand");
            ToolbarItems.Add(sortItem);

            var filterItem = new ToolbarItem {
                Text = AppResources.FilterMenu,
                IconImageSource = ((IMarkupExtension<FontImageSource>)new IconImageSourceExtension { Icon = "fas-filter" }).ProvideValue(null)
            };
            filterItem.SetBinding(MenuItem.CommandProperty, "FilterCommand");
            ToolbarItems.Add(filterItem);

            var stackLayout = new StackLayout();

            var searchBar = new SearchBar { Placeholder = AppResources.SearchLabel, HeightRequest = 40d };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchFilterQuery");
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
            var searchTextChangedBehaviour = new SearchBarEventToCommandBehaviour();
            searchTextChangedBehaviour.SetValue(SearchBarEventToCommandBehaviour.EventNameProperty, "TextChanged");
            searchTextChangedBehaviour.SetBinding(SearchBarEventToCommandBehaviour.CommandProperty, "SearchTextChangedCommand");
            searchBar.Behaviors.Add(searchTextChangedBehaviour);
            stackLayout.Children.Add(searchBar);

            var tabView = new SfTabView { VerticalOptions = LayoutOptions.FillAndExpand };
            tabView.SetValue(SfTabView.VisibleHeaderCountProperty, (int?)4);
            tabView.SetBinding(SfTabView.SelectedIndexProperty, new Binding("ServiceOrderListDefaultView", converter: (IValueConverter)Application.Current.Resources["EnumToIntConverter"]));

            SfTabItem CreateTabItem(string title) {
                var tabItem = new SfTabItem();
                tabItem.SetValue(SfTabItem.TitleFontSizeProperty, 14d);
                tabItem.SetValue(SfTabItem.TitleFontAttributesProperty, FontAttributes.Bold);
                tabItem.SetValue(SfTabItem.TitleProperty, title);
                return tabItem;
            }

            Grid CreateGrid() {
                return new Grid { Margin = new Thickness(0d), ColumnSpacing = 0d, Padding = new Thickness(0d), RowSpacing = 0d };
            }

            SfPullToRefresh CreatePullToRefresh(string isRefreshingPath, string reloadCommandPath) {
                var pullToRefresh = new SfPullToRefresh();
                pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, isRefreshingPath, BindingMode.OneWay);
                pullToRefresh.SetValue(SfPullToRefresh.TransitionModeProperty, TransitionType.Push);
                pullToRefresh.SetValue(SfPullToRefresh.PullingThresholdProperty, 150d);
                pullToRefresh.SetValue(SfPullToRefresh.RefreshContentHeightProperty, 50d);
                pullToRefresh.SetValue(SfPullToRefresh.RefreshContentWidthProperty, 50d);
                pullToRefresh.ProgressStrokeWidth = progressStrokeWidth;
                var refreshBehavior = new SfPullToRefreshEventToCommandBehavior();
                refreshBehavior.SetValue(SfPullToRefreshEventToCommandBehavior.EventNameProperty, "Refreshing");
                refreshBehavior.SetBinding(SfPullToRefreshEventToCommandBehavior.CommandProperty, reloadCommandPath);
                pullToRefresh.Behaviors.Add(refreshBehavior);
                return pullToRefresh;
            }

            SfListViewEventToCommandBehavior CreateItemTappedBehavior(string commandPath) {
                var itemTappedBehavior = new SfListViewEventToCommandBehavior();
                itemTappedBehavior.SetValue(SfListViewEventToCommandBehavior.EventNameProperty, "ItemTapped");
                itemTappedBehavior.SetBinding(SfListViewEventToCommandBehavior.CommandProperty, commandPath);
                return itemTappedBehavior;
            }

            SfListView CreateServiceOrderListView(string itemsSourcePath, string loadMoreCommandPath, string isLoadingMorePath, string itemTappedCommandPath, bool isScrollBarVisible) {
                var listView = new SfListView();
                listView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
                listView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.None);
                listView.SetBinding(SfListView.ItemsSourceProperty, itemsSourcePath);
                listView.SetValue(SfListView.LoadMoreOptionProperty, LoadMoreOption.Manual);
                listView.SetBinding(SfListView.LoadMoreCommandProperty, loadMoreCommandPath);
                if (isScrollBarVisible) {
                    listView.SetValue(SfListView.IsScrollBarVisibleProperty, true);
                }
                listView.SetBinding(SfListView.IsBusyProperty, isLoadingMorePath);
                listView.Behaviors.Add(CreateItemTappedBehavior(itemTappedCommandPath));
                return listView;
            }

            // Active service orders
            var activeTabItem = CreateTabItem(AppResources.DetailLabel);
            var activeGrid = CreateGrid();
            var activePullToRefresh = CreatePullToRefresh("IsLoadingActiveServiceOrders", "ReloadActiveServiceOrdersCommand");
            var activeListView = CreateServiceOrderListView("ActiveServiceOrderSource", "LoadMoreActiveServiceOrdersCommand", "IsLoadingMoreActiveServiceOrders", "ActiveServiceOrderTappedCommand", true);
            var activeItemTemplate = new DataTemplate();
            var activeItemLoader = new ActiveServiceOrderTemplate();
            activeItemLoader.parentValues = new object[] { activeItemTemplate, activeListView, activePullToRefresh, activeGrid, activeTabItem, tabView, stackLayout, this };
            activeItemLoader.root = this;
            ((IDataTemplate)activeItemTemplate).LoadTemplate = activeItemLoader.LoadDataTemplate;
            activeListView.SetValue(SfListView.ItemTemplateProperty, activeItemTemplate);
            activePullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, activeListView);
            activeGrid.Children.Add(activePullToRefresh);
            activeTabItem.SetValue(SfTabItem.ContentProperty, activeGrid);
            tabView.Items.Add(activeTabItem);

            // Service order addresses
            var addressesTabItem = CreateTabItem(AppResources.ServiceOrderTabAdres);
            var addressesGrid = CreateGrid();
            var addressesPullToRefresh = CreatePullToRefresh("IsLoadingServiceOrderAddresses", "ReloadServiceOrderAddressesCommand");
            serviceOrderAddressesListView = CreateServiceOrderListView("ServiceOrderAddressSource", "LoadMoreServiceOrderAddressesCommand", "IsLoadingMoreServiceOrderAddresses", "ServiceOrderAddressTappedCommand", true);
            var addressItemTemplate = new DataTemplate();
            var addressItemLoader = new ServiceOrderAddressTemplate();
            addressItemLoader.parentValues = new object[] { addressItemTemplate, serviceOrderAddressesListView, addressesPullToRefresh, addressesGrid, addressesTabItem, tabView, stackLayout, this };
            addressItemLoader.root = this;
            ((IDataTemplate)addressItemTemplate).LoadTemplate = addressItemLoader.LoadDataTemplate;
            serviceOrderAddressesListView.SetValue(SfListView.ItemTemplateProperty, addressItemTemplate);
            addressesPullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, serviceOrderAddressesListView);
            addressesGrid.Children.Add(addressesPullToRefresh);
            addressesTabItem.SetValue(SfTabItem.ContentProperty, addressesGrid);
            tabView.Items.Add(addressesTabItem);

            // Planned appointments
            var appointmentsTabItem = CreateTabItem(AppResources.PlanList);
            var appointmentsGrid = CreateGrid();
            var appointmentsPullToRefresh = CreatePullToRefresh("IsLoadingAppointments", "ReloadAppointmentsCommand");
            appointmentsListView = new SfListView();
            appointmentsListView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            appointmentsListView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.None);
            appointmentsListView.SetBinding(SfListView.ItemsSourceProperty, "AppointmentSource");
            appointmentsListView.SetValue(SfListView.IsStickyGroupHeaderProperty, false);
            appointmentsListView.SetValue(SfListView.IsScrollBarVisibleProperty, true);
            appointmentsListView.SetValue(SfListView.AllowGroupExpandCollapseProperty, true);
            appointmentsListView.SetValue(SfListView.GroupHeaderSizeProperty, 40d);
            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new AppointmentGroupHeaderTemplate();
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, appointmentsListView, appointmentsPullToRefresh, appointmentsGrid, appointmentsTabItem, tabView, stackLayout, this };
            groupHeaderLoader.root = this;
            ((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            appointmentsListView.SetValue(SfListView.GroupHeaderTemplateProperty, groupHeaderTemplate);
            var appointmentsDataSource = new Syncfusion.DataSource.DataSource { LiveDataUpdateMode = LiveDataUpdateMode.AllowDataShaping };
            appointmentsDataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "SortOrder", Direction = ListSortDirection.Ascending });
            appointmentsDataSource.SortDescriptors.Add(new SortDescriptor { PropertyName = "Afspraak.DatumVan", Direction = ListSortDirection.Ascending });
            appointmentsListView.SetValue(SfListView.DataSourceProperty, appointmentsDataSource);
            appointmentsListView.Behaviors.Add(new SfListViewAppointmentGroupingBehavior());
            appointmentsListView.Behaviors.Add(CreateItemTappedBehavior("AppointmentTappedCommand"));
            var appointmentItemTemplate = new DataTemplate();
            var appointmentItemLoader = new AppointmentTemplate();
            appointmentItemLoader.parentValues = new object[] { appointmentItemTemplate, appointmentsListView, appointmentsPullToRefresh, appointmentsGrid, appointmentsTabItem, tabView, stackLayout, this };
            appointmentItemLoader.root = this;
            ((IDataTemplate)appointmentItemTemplate).LoadTemplate = appointmentItemLoader.LoadDataTemplate;
            appointmentsListView.SetValue(SfListView.ItemTemplateProperty, appointmentItemTemplate);
            appointmentsPullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, appointmentsListView);
            appointmentsGrid.Children.Add(appointmentsPullToRefresh);
            appointmentsTabItem.SetValue(SfTabItem.ContentProperty, appointmentsGrid);
            tabView.Items.Add(appointmentsTabItem);

            // Signed-off service orders
            var signedOffTabItem = CreateTabItem(AppResources.SignedOff);
            var signedOffGrid = CreateGrid();
            var signedOffPullToRefresh = CreatePullToRefresh("IsLoadingSignedOffServiceOrders", "ReloadSignedOffServiceOrdersCommand");
            signedOffServiceOrdersListView = CreateServiceOrderListView("SignedOffServiceOrdersSource", "LoadMoreSignedOffServiceOrdersCommand", "IsLoadingMoreSignedOffServiceOrders", "SignedOffServiceOrderTappedCommand", false);
            var signedOffItemTemplate = new DataTemplate();
            var signedOffItemLoader = new SignedOffServiceOrderTemplate();
            signedOffItemLoader.parentValues = new object[] { signedOffItemTemplate, signedOffServiceOrdersListView, signedOffPullToRefresh, signedOffGrid, signedOffTabItem, tabView, stackLayout, this };
            signedOffItemLoader.root = this;
            ((IDataTemplate)signedOffItemTemplate).LoadTemplate = signedOffItemLoader.LoadDataTemplate;
            signedOffServiceOrdersListView.SetValue(SfListView.ItemTemplateProperty, signedOffItemTemplate);
            signedOffPullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, signedOffServiceOrdersListView);
            signedOffGrid.Children.Add(signedOffPullToRefresh);
            signedOffTabItem.SetValue(SfTabItem.ContentProperty, signedOffGrid);
            tabView.Items.Add(signedOffTabItem);

            stackLayout.Children.Add(tabView);
            Content = stackLayout;
        }
    }
}
