/*
 * Builds two templates for a grouped list: a header cell showing each group's Key above a styled
 * separator line, and an item cell placing Number and Description side by side.
 * InitializeComponent runs first so the page resources that the header template reads are loaded.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Syncfusion.XForms.TabView;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfDataGrid.XForms;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceOrderCountView : ContentPage
	{
		public DataTemplate GroupedListViewHeaderTemplate { get; set; }

		public DataTemplate GroupedListViewDataTemplate { get; set; }

		public ServiceOrderCountView()
		{
			InitializeComponent();

			GroupedListViewHeaderTemplate = new DataTemplate(() =>
			{
				StackLayout stackLayout = new StackLayout();

				// The resource lookup happens each time a header cell is created, so a missing
				// "HeaderGroupLabel" or "HeaderBoxLine" key fails then, not at construction.
				Label headerLabel = new Label { Style = (Style)this.Resources["HeaderGroupLabel"] };
				headerLabel.SetBinding(Label.TextProperty, new Binding("Key"));

				stackLayout.Children.Add(headerLabel);

				BoxView boxView = new BoxView() { Style = (Style)this.Resources["HeaderBoxLine"] };
				stackLayout.Children.Add(boxView);

				return new ViewCell { View = stackLayout };
			});

			GroupedListViewDataTemplate = new DataTemplate(() =>
			{
				var gridCellModel = new Grid
				{
					Padding = new Thickness(1)
				};

				// Star widths are relative, so .1* and .8* split the row 1:8, giving Number one
				// ninth of the width.
				gridCellModel.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".1*") });
				gridCellModel.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(".8*") });

				var labelNumber = new Label();
				labelNumber.SetBinding(Label.TextProperty, new Binding("Number"));

				var labelDescription = new Label();
				labelDescription.SetBinding(Label.TextProperty, new Binding("Description"));

				// The arguments are column then row, so both labels share row 0.
				gridCellModel.Children.Add(labelNumber, 0, 0);
				gridCellModel.Children.Add(labelDescription, 1, 0);

				return new ViewCell { View = gridCellModel, };
			});

		}
	}
}
