/*
 * Backs a Xamarin.Forms page whose XAML is compiled at build time and loaded on construction.
 */
namespace EvbeVo.v2.Client.Views.Shared.LayoutAnnotation
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class AnnotationMapView : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Named elements from the XAML exist only after InitializeComponent runs.
		/// </summary>
		public AnnotationMapView() => InitializeComponent();
	}
}
