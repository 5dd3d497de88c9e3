using EvbeVo.v2.Client.Domain.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Article
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArtikelView : PopupPage
    {
        public ArtikelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the focused field when it holds zero or nothing parseable, so typing replaces the
        /// amount instead of appending to it; applies only to the IsTorvirixBE setup.
        /// </summary>
        private void SfNumericTextBox_Focused(object sender, FocusEventArgs e)
        {
            if(CustomizationsService.IsTorvirixBE)
            {
                var s = sender as Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;
                // A null Value gives a null string, which fails parsing and also clears the field.
                if(decimal.TryParse(s.Value?.ToString(), out decimal dec))
                {
                    if (dec == 0M)
                        s.Value = null;
                }
                else
                {
                    s.Value = null;
                }
            }
        }
    }
}
