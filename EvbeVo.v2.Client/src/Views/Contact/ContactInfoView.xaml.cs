/*
 * Page code-behind whose layout is loaded from XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Contact
{
    public partial class ContactInfoView : ContentPage
    {
        public ContactInfoView()
        {
            InitializeComponent();
        }
    }
}
