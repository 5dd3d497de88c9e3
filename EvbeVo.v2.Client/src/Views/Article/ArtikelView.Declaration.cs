using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Article
{
    public partial class ArtikelView : PopupPage
    {
    }
}
