using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Generic
{
  /// <summary>
  /// A simple popup page.
  /// </summary>
  /// <remarks>
  /// To modify the default settings of this popup fill free to adapt the XAML and
  /// related <see cref="ViewModels.Generic.PopupPageViewModel"/>.
  /// </remarks>
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PopupPageView : PopupPage
  {
    /// <summary>
    /// Bound via x:DataType to PopupPageViewModel; OK and Cancel buttons render twice, above
    /// content on small screens and below otherwise.
    /// </summary>
    public PopupPageView()
    {
      InitializeComponent();
    }
  }
}
