/*
 * Code-behind of a Xamarin.Forms page whose constructor only loads its XAML markup.
 */
namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    public partial class KeuringsResultaatListView : Xamarin.Forms.ContentPage
    {
        public KeuringsResultaatListView()
        {
            InitializeComponent();
        }
    }
}
