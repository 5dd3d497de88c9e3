/*
 * Defines a page whose layout comes from its XAML markup, compiled at build time.
 */
using EvbeVo.v2.Client.ViewModels.Misc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Misc;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SendEmailView : ContentPage
{
    public SendEmailView()
    {
        // Named XAML elements stay null until this call builds them.
        InitializeComponent();
    }
}
