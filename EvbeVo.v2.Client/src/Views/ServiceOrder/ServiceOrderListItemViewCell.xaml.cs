/*
 * Code-behind for a Xamarin.Forms list cell whose layout comes from compiled XAML.
 */
namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceOrderListItemViewCell : ViewCell
    {
        public ServiceOrderListItemViewCell()
        {
            // Builds the XAML-defined views; without this call the cell shows nothing.
            this.InitializeComponent();
        }
    }
}
