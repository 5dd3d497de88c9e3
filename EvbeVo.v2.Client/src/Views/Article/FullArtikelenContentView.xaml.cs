/*
 * Code-behind for a Xamarin.Forms article list view: a tapped jump-list entry scrolls
 * ArticleListView via Functions.ScrollToJumpListLetter, which receives each ArticleModel's
 * Description as the value to compare.
 */
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Article;
using EvbeVo.v2.Client.ViewModels.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Article
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullArtikelenContentView : ContentView
    {
        public FullArtikelenContentView()
        {
            InitializeComponent();
        }

        private void ArticleTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Only a tapped element whose BindingContext is a string letter triggers scrolling;
            // any other sender or context is ignored.
            if (sender is BindableObject senderObj && senderObj.BindingContext != null && senderObj.BindingContext is string)
            {               
                Functions.ScrollToJumpListLetter<ArticleModel>(ArticleListView, (string)senderObj.BindingContext, (model) => model.Description);
            }
        }
    }
}
