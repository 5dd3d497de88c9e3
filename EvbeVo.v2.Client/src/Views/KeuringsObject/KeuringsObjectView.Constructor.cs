/*
 * Sets Android keyboard panning when built, and resets the view model and ImageTab to the first
 * tab each time the page appears.
 */
using EvbeVo.v2.Client.ViewModels.KeuringsObject;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectView : ContentPage
    {
        public KeuringsObjectView()
        {
            InitializeComponent();
            // Applies to the whole Application, not just this page.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);

        }

		/// <summary>
		/// BindingContext must be a KeuringsObjectViewModel; a null or other type throws here.
		/// </summary>
		protected override void OnAppearing()
		{
            ((KeuringsObjectViewModel)BindingContext).TabIndex = 0;
            ImageTab.IsSelected = true;
			base.OnAppearing();
		}
	}
}
