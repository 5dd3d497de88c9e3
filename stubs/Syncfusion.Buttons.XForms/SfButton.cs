// Stand-in for Syncfusion.Buttons.XForms: SfButton is a Forms button (Text, Command, Clicked).
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
    }
}
