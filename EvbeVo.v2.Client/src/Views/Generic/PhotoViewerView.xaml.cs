/*
 * Code-behind for a XAML page whose constructor only loads the controls declared in its markup.
 */
using EvbeVo.v2.Client.ViewModels.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Generic
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewerView : ContentPage
    {
        public PhotoViewerView()
        {
            InitializeComponent();
        }
    }
}
