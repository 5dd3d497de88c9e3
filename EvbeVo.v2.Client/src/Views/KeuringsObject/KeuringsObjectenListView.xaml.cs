/*
 * Xamarin.Forms content page that only loads its XAML-declared layout on construction.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    public partial class KeuringsObjectenListView : ContentPage
    {
        public KeuringsObjectenListView()
        {
            InitializeComponent();
        }
    }
}
