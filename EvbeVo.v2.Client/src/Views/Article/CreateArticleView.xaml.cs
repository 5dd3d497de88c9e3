/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML.
 */
namespace EvbeVo.v2.Client.Views.Article
{
    public partial class CreateArticleView : Xamarin.Forms.ContentPage
    {
        public CreateArticleView()
        {
            // Loads the XAML layout; named controls exist only after this call.
            this.InitializeComponent();
        }
    }
}
