/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using EvbeVo.v2.Client.ViewModels.Home;

using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPageItemView
    {
        public MasterPageItemView()
        {
            // Builds the controls declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
