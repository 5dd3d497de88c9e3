/*
 * Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using Xamarin.Forms;
namespace EvbeVo.v2.Client.Views.Contact
{
	public partial class ContactPersonListView : ContentPage
	{
		public ContactPersonListView()
		{
			InitializeComponent ();
		}
	}
}
