/*
 * Defines a Xamarin.Forms content view whose XAML markup is compiled at build time.
 */
namespace EvbeVo.v2.Client.Views.KeuringsObject {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectBulkCopyView : global::Xamarin.Forms.ContentView {

        public KeuringsObjectBulkCopyView() {
            // Builds the view's elements from its paired XAML; without this call the view stays
            // empty.
            this.InitializeComponent();
        }
    }
}
