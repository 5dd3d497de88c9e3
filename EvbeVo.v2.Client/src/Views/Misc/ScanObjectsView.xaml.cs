/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace EvbeVo.v2.Client.Views.Misc;
[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
public partial class ScanObjectsView : ContentPage {
	public ScanObjectsView() {
		// Builds the page's controls from its XAML.
		InitializeComponent();
	}
}
