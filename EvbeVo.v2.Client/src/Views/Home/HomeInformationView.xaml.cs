/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeInformationView : ContentPage
    {
        public HomeInformationView()
        {
            // Builds the XAML-declared controls, so it must run before any code touches them.
            InitializeComponent();
        }
    }
}
