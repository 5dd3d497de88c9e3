/*
 * Popup page whose constructor only builds its XAML-declared layout.
 */
namespace EvbeVo.v2.Client.Views.Generic {
    public partial class ScannerView : Rg.Plugins.Popup.Pages.PopupPage {
        public ScannerView() {
            InitializeComponent();
        }
    }
}
