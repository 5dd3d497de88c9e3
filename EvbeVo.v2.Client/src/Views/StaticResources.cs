using Xamarin.Forms;

namespace EvbeVo.v2.Client
{
    /// <summary>
    /// Colours the code-built views read directly (header bands of the history lists and the
    /// background of their uneven rows).
    /// </summary>
    public static class StaticResources
    {
        public static readonly Color HeaderFormBackgroundColor = Color.FromHex("#3399FF");

        public static readonly Color HeaderFormTextColor = Color.FromHex("#FFFFFF");

        public static readonly Color TableBackgroundUneven = Color.FromHex("#F2F2F2");
    }
}
