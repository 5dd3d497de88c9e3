// Stand-in for the SfProgressBar the XAML takes from Syncfusion.SfDataGrid.XForms: a Forms progress
// bar that can show an indeterminate (busy) state.
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfProgressBar : ProgressBar
    {
        public static readonly BindableProperty IsIndeterminateProperty =
            BindableProperty.Create(nameof(IsIndeterminate), typeof(bool), typeof(SfProgressBar), false);

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }
    }
}
