/*
 * Xamarin.Forms page whose constructor builds its XAML-defined layout.
 */
namespace EvbeVo.v2.Client.Views.Article
{
    public partial class ArtikelenView : global::Xamarin.Forms.ContentPage
    {
        public ArtikelenView()
        {
            // Loads the XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
