/*
 * Code-behind for a checklist view that tracks the last tapped row and re-applies selection when
 * that row is tapped again.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
	public partial class KeuringsResultaatChecklistView : ContentView
	{
		int selInd = -1;
		public KeuringsResultaatChecklistView()
		{
			InitializeComponent();
		}

		private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.ItemIndex == selInd)
			{
				// Resetting to -1 means a third tap on the same row counts as a fresh tap;
				// clearing then reassigning SelectedItem forces a selection change.
				selInd = -1;
				(sender as ListView).SelectedItem = null;
				(sender as ListView).SelectedItem = e.Item;
			}
			else
			{
				selInd = e.ItemIndex;
			}
		}
	}
}
