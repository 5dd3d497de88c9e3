using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    public partial class ServiceOrderCountView : ContentPage
    {
        // The element chain the row template hands its markup extensions, innermost first.
        private sealed partial class bb
        {
            internal object[] parentValues;
        }
    }
}
