/*
 * A Xamarin.Forms page whose compiled XAML layout is built when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Planning
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddCalendarItemView : ContentPage
	{
		public AddCalendarItemView()
		{
			// Named XAML elements stay null until this call runs.
			InitializeComponent();
		}
	}
}
