/*
 * Xamarin.Forms page whose constructor builds its content from the paired XAML markup.
 */
using EvbeVo.v2.Client.ViewModels.Misc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Misc
{
	public partial class SyncView : ContentPage
	{
		public SyncView()
		{
			InitializeComponent();
		}
	}
}
