/*
 * Xamarin.Forms page whose content comes from paired XAML markup.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Home
{
    public partial class ConfigurationView : ContentPage
    {
        public ConfigurationView()
        {
            // Builds the XAML-declared controls; they are absent before this call.
            InitializeComponent();
        }
    }
}
