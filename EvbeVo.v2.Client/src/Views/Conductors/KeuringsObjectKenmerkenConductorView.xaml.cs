/*
 * Code-behind for a Xamarin.Forms page whose layout comes from build-time compiled XAML, adding no
 * behaviour beyond loading it.
 */
using EvbeVo.v2.Client.ViewModels.Conductors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Conductors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuringsObjectKenmerkenConductorView : ContentPage
    {
        public KeuringsObjectKenmerkenConductorView ()
        {
            // Builds the XAML-defined content; named elements stay null until this call has run.
            InitializeComponent ();
        }
    }
}
