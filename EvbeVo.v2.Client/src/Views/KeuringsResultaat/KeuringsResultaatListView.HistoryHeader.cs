/*
 * Builds the header template for a history column in the results list: a grid wrapping a stack
 * layout with the "Textheader" style class, holding one localized label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;
using System.Collections.Generic;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.BusinessLogic.ModelFunctions;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat  
{
	public partial class KeuringsResultaatListView
	{
		private static DataTemplate CreateHistoryHeaderTemplate()
		{
			// The factory lambda runs each time the template is created, so every header gets its
			// own new views.
			return new DataTemplate(() =>
			{
				var grid = new Grid();
				var stackLayout = new StackLayout
				{
					StyleClass = new List<string> { "Textheader" }
				};
				stackLayout.Children.Add(new Label { Text = AppResources.HistoryButton });
				grid.Children.Add(stackLayout);
				return grid;
			});
		}
	}
}
