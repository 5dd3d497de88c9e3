/*
 * Builds a two-tab project page in code: one tab scrolls through labels bound to project,
 * inspection address and contact fields, and the other holds an activity grid, an empty-state
 * label and an add button. Every binding resolves against the page's BindingContext. Grid taps and
 * tab changes are passed to view-model commands only when the command exists and CanExecute allows
 * it. The activity list is refreshed each time the page appears.
 */
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Project;
using Xamarin.Forms;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;

namespace EvbeVo.v2.Client.Views.Project
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectMainView : ContentPage
	{
		private SfButton sfBtnAddWorkShiftActivity;
		/// <summary>
		/// The trigger hides this grid when IsWorkShiftActivityEmpty is true, which is when the
		/// empty label shows, so the two take turns.
		/// </summary>
		private SfDataGrid sfDataGridWorkshiftActivityList;

		public ProjectMainView ()
		{
			this.InitializeComponent ();

            // The grid is only created inside InitializeComponent, so the column sizer must be set
            // after that call.
            this.sfDataGridWorkshiftActivityList.ColumnSizer = ColumnSizer.Star;
        }

        protected override async void OnAppearing()
        {
            // BindingContext must be a ProjectMainViewModel by now, since the as-cast yields null
            // otherwise.
            ProjectMainViewModel viewModel = BindingContext as ProjectMainViewModel;
            // The refresh is awaited before base.OnAppearing runs.
            await viewModel.RefreshWorldShiftActivities();
            base.OnAppearing();
        }

        private async void btnAddWorkShiftActivity_Clicked(object sender, System.EventArgs e)
        {
            // The button's bound command runs on its own. This reminder does not gate it, so the
            // alert may show alongside whatever the command opens.
            await DisplayAlert("Denk aan", AppResources.ProjectMainAddWorkshiftActivity, AppResources.OK);
        }

        /// <summary>
        /// Children appear in the order they are added, and the SelectedIndex binding to
        /// ProjectMainDefaultView lets the view model choose the starting tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(Page.TitleProperty, "Title");

            ToolbarItem menuItem = new ToolbarItem { Text = "Menu" };
            menuItem.SetBinding(MenuItem.CommandProperty, "MenuCommand");
            this.ToolbarItems.Add(menuItem);

            StackLayout projectLayout = new StackLayout { Padding = new Thickness(10) };
            projectLayout.Children.Add(CreateHeader("Project"));
            projectLayout.Children.Add(CreateBoundLabel("Project.Number"));
            projectLayout.Children.Add(CreateBoundLabel("Project.FormatedStartDate"));
            projectLayout.Children.Add(CreateBoundLabel("Project.Description"));
            projectLayout.Children.Add(CreateHeader("Inspectieadres"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.Naam"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.Bezoekadres"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.Bezoekpostcode"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.Bezoekplaats"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.BezoekLand"));
            projectLayout.Children.Add(CreateBoundLabel("InspectieAddress.Telefoon"));
            projectLayout.Children.Add(CreateHeader("Contactpersoon"));
            projectLayout.Children.Add(CreateBoundLabel("ContactPersoon.FullName"));
            projectLayout.Children.Add(CreateBoundLabel("ContactPersoon.Telefoon"));
            projectLayout.Children.Add(CreateBoundLabel("ContactPersoon.Mobiel"));

            Label emptyLabel = new Label { Text = "Geen werkzaamheden", HorizontalOptions = LayoutOptions.Center };
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsWorkShiftActivityEmpty");

            sfDataGridWorkshiftActivityList = new SfDataGrid { AutoGenerateColumns = true, VerticalOptions = LayoutOptions.FillAndExpand };
            sfDataGridWorkshiftActivityList.SetBinding(SfDataGrid.ItemsSourceProperty, "WorkShiftActivitySource");
            DataTrigger emptyTrigger = new DataTrigger(typeof(SfDataGrid)) { Binding = new Binding("IsWorkShiftActivityEmpty"), Value = true };
            emptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            sfDataGridWorkshiftActivityList.Triggers.Add(emptyTrigger);
            sfDataGridWorkshiftActivityList.GridTapped += (s, e) =>
            {
                ProjectMainViewModel viewModel = BindingContext as ProjectMainViewModel;
                // The command takes the list's ItemTappedEventArgs, so the row goes in as its ItemData.
                var args = new Syncfusion.ListView.XForms.ItemTappedEventArgs(e.RowData);
                if (viewModel?.WorkShiftActivityTappedCommand != null && viewModel.WorkShiftActivityTappedCommand.CanExecute(args))
                    viewModel.WorkShiftActivityTappedCommand.Execute(args);
            };

            sfBtnAddWorkShiftActivity = new SfButton { Text = "Werkzaamheid toevoegen" };
            sfBtnAddWorkShiftActivity.SetBinding(SfButton.CommandProperty, "AddWorkShiftActivityCommand");
            sfBtnAddWorkShiftActivity.Clicked += btnAddWorkShiftActivity_Clicked;

            StackLayout workShiftLayout = new StackLayout { Padding = new Thickness(10) };
            workShiftLayout.Children.Add(emptyLabel);
            workShiftLayout.Children.Add(sfDataGridWorkshiftActivityList);
            workShiftLayout.Children.Add(sfBtnAddWorkShiftActivity);

            SfTabView tabView = new SfTabView();
            tabView.Items.Add(new SfTabItem { Title = "Project", Content = new ScrollView { Content = projectLayout } });
            tabView.Items.Add(new SfTabItem { Title = "Werkzaamheden", Content = workShiftLayout });
            tabView.SetBinding(SfTabView.SelectedIndexProperty, "ProjectMainDefaultView");
            tabView.SelectionChanged += (s, e) =>
            {
                ProjectMainViewModel viewModel = BindingContext as ProjectMainViewModel;
                if (viewModel?.TabViewSelectionChangedCommand != null && viewModel.TabViewSelectionChangedCommand.CanExecute(e))
                    viewModel.TabViewSelectionChangedCommand.Execute(e);
            };

            this.Content = tabView;
        }

        private static Label CreateHeader(string text)
        {
            // The 10-unit top margin sets each section heading apart from the labels above it.
            return new Label { Text = text, FontAttributes = FontAttributes.Bold, Margin = new Thickness(0, 10, 0, 0) };
        }

        private static Label CreateBoundLabel(string path)
        {
            Label label = new Label();
            // The path resolves against the page's BindingContext.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
