/*
 * Code-behind for a Rg.Plugins.Popup popup page whose layout comes from compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Generic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPersonSelectionListView : PopupPage
    {
        public ContactPersonSelectionListView()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
