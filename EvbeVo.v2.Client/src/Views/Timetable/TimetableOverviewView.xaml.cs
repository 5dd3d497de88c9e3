/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded by the
 * constructor.
 */
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Timetable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetableOverviewView : ContentPage
    {
        public TimetableOverviewView()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
