/*
 * Xamarin.Forms content page whose constructor only calls InitializeComponent to build its
 * contents.
 */
namespace EvbeVo.v2.Client.Views.KeuringsResultaat {
    public partial class KeuringsResultaatGalleryView : global::Xamarin.Forms.ContentPage {
        
        public KeuringsResultaatGalleryView() {
            this.InitializeComponent();
        }
    }
}
