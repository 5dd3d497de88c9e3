/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time, with no logic
 * of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvbeVo.v2.Client.ViewModels.Misc;

namespace EvbeVo.v2.Client.Views.Misc
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationsView : ContentPage
    {
        public OperationsView()
        {
            // Builds the controls declared in the XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
