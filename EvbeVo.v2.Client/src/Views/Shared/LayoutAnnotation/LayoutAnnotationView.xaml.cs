/*
 * Code-behind for a page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Shared.LayoutAnnotation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutAnnotationView : ContentPage
	{
		public LayoutAnnotationView()
		{
			// Loads the XAML-declared controls.
			InitializeComponent();
		}
	}
}
