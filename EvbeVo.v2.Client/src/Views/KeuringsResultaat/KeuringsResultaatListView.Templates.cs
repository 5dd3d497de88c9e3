using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    public partial class KeuringsResultaatListView : ContentPage
    {
        // The element chain a row template looks its resources up in, innermost first.
        private sealed partial class ExtraHandelingTemplate
        {
            internal object[] parentValues;
        }

        private sealed partial class cn
        {
            internal object[] parentValues;
        }
    }
}
