/*
 * A XAML-defined view whose tap handler passes a tapped string binding context, KenmerkListView
 * and each item's Kenmerk.Omschrijving to Functions.ScrollToJumpListLetter.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.Extensions.Helper;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsObject
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KenmerkView : ContentView
    {
        public KenmerkView()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps whose sender has no binding context, or a non-string one, do nothing.
            if (sender is BindableObject bindable && bindable.BindingContext != null)
            {
                if (bindable.BindingContext is string alphabet)
                {
                    // The null-conditional gives null for items without a Kenmerk instead of
                    // throwing.
                    Functions.ScrollToJumpListLetter<StamtabelKeuringsObjectKenmerkListItem>(KenmerkListView, alphabet, (x) => x.Kenmerk?.Omschrijving);
                }
            }
        }
    }
}
