/*
 * Gives the page a constructor that loads its XAML layout through InitializeComponent.
 */
namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	public partial class KeuringsResultaatBevindingenView : global::Xamarin.Forms.ContentPage
	{
		
		public KeuringsResultaatBevindingenView()
		{
			this.InitializeComponent();
		}
	}
}
