/*
 * Xamarin.Forms page whose content comes entirely from its paired XAML markup.
 */
namespace EvbeVo.v2.Client.Views.Misc {
    
    
    public partial class SplashLoadingView : global::Xamarin.Forms.ContentPage {
        
        public SplashLoadingView() {
            // Builds the XAML-defined controls; without this call the page stays empty.
            this.InitializeComponent();
        }
    }
}
