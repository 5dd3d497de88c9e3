/*
 * Declares a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
namespace EvbeVo.v2.Client.Views.Misc
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SearchRelationView : global::Xamarin.Forms.ContentPage
	{
		public SearchRelationView()
		{
			// Builds the controls declared in XAML; they are unusable before this call.
			InitializeComponent();
		}
	}
}
