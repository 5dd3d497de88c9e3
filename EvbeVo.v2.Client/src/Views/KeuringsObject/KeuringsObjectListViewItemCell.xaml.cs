/*
 * Code-behind for a list view cell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectListViewItemCell : ViewCell
    {
        public KeuringsObjectListViewItemCell()
        {
            // Builds the cell's views from the XAML; skipping it leaves the cell empty.
            InitializeComponent();
        }
    }
}
