/*
 * Builds in code the two cell templates for a grouped list. One is a header cell showing each
 * group's Key in a styled label above a styled line. The other is an item cell with Number and
 * Description side by side in a two-column grid. Each DataTemplate runs its factory once per cell
 * it creates, so no two cells share controls.
 */
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
	public partial class ServiceOrderCountView : ContentPage
	{
		private DataTemplate CreateGroupHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var headerLabel = new Label();
				headerLabel.SetBinding(Label.TextProperty, nameof(IGroupedListViewItems.Key));
				// Style is set as a dynamic resource, so the label follows later changes to
				// "HeaderGroupLabel".
				headerLabel.SetDynamicResource(VisualElement.StyleProperty, "HeaderGroupLabel");

				var headerLine = new BoxView();
				headerLine.SetDynamicResource(VisualElement.StyleProperty, "HeaderBoxLine");

				var headerLayout = new StackLayout();
				headerLayout.Children.Add(headerLabel);
				headerLayout.Children.Add(headerLine);

				return new ViewCell { View = headerLayout };
			});
		}

		private DataTemplate CreateActionCountTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid { Padding = new Thickness(1) };
				// Star widths split the row in the ratio 1:8, so a 900-unit row gives 100 to the
				// number and 800 to the description.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });

				var numberLabel = new Label();
				numberLabel.SetBinding(Label.TextProperty, nameof(AdditionalActionDetailsCount.Number));
				Grid.SetColumn(numberLabel, 0);
				grid.Children.Add(numberLabel);

				var descriptionLabel = new Label();
				descriptionLabel.SetBinding(Label.TextProperty, nameof(AdditionalActionDetailsCount.Description));
				Grid.SetColumn(descriptionLabel, 1);
				grid.Children.Add(descriptionLabel);

				return new ViewCell { View = grid };
			});
		}
	}
}
