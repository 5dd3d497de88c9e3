/*
 * Xamarin.Forms page whose layout comes from its XAML markup.
 */
namespace EvbeVo.v2.Client.Views.Project {
    using Xamarin.Forms;
    
    public partial class ProjectMainListView : ContentPage {
        public ProjectMainListView() {
            // Without this call the page shows none of its XAML content.
            this.InitializeComponent();
        }
    }
}
