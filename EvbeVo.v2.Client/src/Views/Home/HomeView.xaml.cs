/*
 * Code-behind for a FlyoutPage whose layout is compiled from XAML; the constructor builds it and
 * back presses use the base behaviour.
 */
using EvbeVo.v2.Client.Controls;

namespace EvbeVo.v2.Client.Views.Home
{
  using Caliburn.Micro.Xamarin.Forms;
  using ViewModels.Home;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HomeView : FlyoutPage
  {
    public HomeView()
    {
      try
      {
        // Any exception while building the XAML controls is rethrown unchanged.
        InitializeComponent();
      }
      catch
      {
        throw;
      }
    }

    protected override bool OnBackButtonPressed()
    {
      return base.OnBackButtonPressed();
    }
  }
}
