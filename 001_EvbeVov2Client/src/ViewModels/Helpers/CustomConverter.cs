using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public partial class CustomConverter : IValueConverter
    {
    }
}
