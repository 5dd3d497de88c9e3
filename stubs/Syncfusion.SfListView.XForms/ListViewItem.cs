// Stand-in for Syncfusion.SfListView.XForms: the row that hosts one item's templated view in the list.
using Xamarin.Forms;

namespace Syncfusion.SfListView.XForms
{
    public class ListViewItem : ContentView
    {
        public ListViewItem(View itemView)
        {
            Content = itemView;
        }
    }
}
