/*
 * Lets cart list rows toggle: tapping the selected row again clears the selection, and tapping
 * another row records its index.
 */
using EvbeVo.v2.Client.ViewModels.Article;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Article
{
    public partial class ShoppingCartView : ContentView
    {
        public ShoppingCartView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// -1 means no row is selected, so no tapped index matches it.
        /// </summary>
        private int selInd = -1;

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.ItemIndex == selInd)
            {
                selInd = -1;
                (sender as ListView).SelectedItem = null;
            }
            else
            {
                selInd = e.ItemIndex;
            }
        }
    }
}
