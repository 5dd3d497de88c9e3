/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using EvbeVo.v2.Client.ViewModels.Article;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Article { 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockManagementView : ContentPage {
        public StockManagementView() {
            // Builds the controls declared in the paired XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
