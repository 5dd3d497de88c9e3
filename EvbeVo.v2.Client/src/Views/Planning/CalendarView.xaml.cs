/*
 * A Xamarin.Forms page whose constructor builds its content from the paired XAML markup.
 */
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using EvbeVo.v2.Client.ViewModels.Planning;

namespace EvbeVo.v2.Client.Views.Planning
{
    public partial class CalendarView : ContentPage
    {
        public CalendarView()
        {
            // Elements named in the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
