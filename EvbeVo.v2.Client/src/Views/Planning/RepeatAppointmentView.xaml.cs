/*
 * Xamarin.Forms page whose XAML is compiled at build time; its code only builds the page's
 * declared controls.
 */
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Planning;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Planning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepeatAppointmentView : ContentPage
    {
        public RepeatAppointmentView()
        {
            // Loads the paired XAML markup into this page.
            InitializeComponent();
        }
    }
}
