/*
 * Handles taps in a Xamarin.Forms content view: a tapped element whose binding context is a string
 * passes that string, CategoryListView and each ArticleGroupModel's Description to
 * Functions.ScrollToJumpListLetter.
 */
namespace EvbeVo.v2.Client.Views.Article {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using EvbeVo.v2.Client.Extensions.Helper;
    using EvbeVo.v2.Client.ViewModels.Shared;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtikelGroepenContentView : global::Xamarin.Forms.ContentView {
        
        public ArtikelGroepenContentView() {
            this.InitializeComponent();
        }
        
        private void CategoryTapGestureRecognizer_Tapped(object sender, System.EventArgs e) {
            var tg = sender as BindableObject;
            // Taps from a sender that is not a BindableObject, or whose binding context is null or
            // not a string, do nothing.
            if (tg != null && tg.BindingContext != null) {
                string bindingContext = tg.BindingContext as string;

                if (bindingContext != null) {
                    Functions.ScrollToJumpListLetter<ArticleGroupModel>(CategoryListView, (string)bindingContext, f => f.Description);
                }
            }
        }
    }
}
