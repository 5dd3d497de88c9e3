/*
 * Code-behind for a Xamarin.Forms view whose XAML is compiled at build time; its constructor just
 * loads that markup.
 */
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Timetable;
using Xamarin.Forms.Xaml;


namespace EvbeVo.v2.Client.Views.Timetable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveRegistrationEditView
    {
        public DriveRegistrationEditView()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // returns.
            InitializeComponent();
        }
    }
}
