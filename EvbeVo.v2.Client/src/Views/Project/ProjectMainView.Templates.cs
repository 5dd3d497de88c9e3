using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Project
{
    public partial class ProjectMainView : ContentPage
    {
        // The element chain the header template looks its resources up in, innermost first.
        private sealed partial class HoursHeaderTemplate
        {
            internal object[] parentValues;
        }
    }
}
