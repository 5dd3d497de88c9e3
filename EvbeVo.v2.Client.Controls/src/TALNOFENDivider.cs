using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// A one-unit horizontal line; its Color is the BoxView's.
    /// </summary>
    public class TALNOFENDivider : BoxView
    {
        public TALNOFENDivider()
        {
            HeightRequest = 1;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Color = Color.Gray;
        }
    }
}
