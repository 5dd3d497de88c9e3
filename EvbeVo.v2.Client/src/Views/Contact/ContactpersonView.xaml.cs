/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using EvbeVo.v2.Client.ViewModels.Contact;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Contact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactpersonView: ContentPage
	{
		public ContactpersonView ()
		{
			// Creates the XAML controls; named elements are null before this.
			InitializeComponent ();
		}
	}
}
