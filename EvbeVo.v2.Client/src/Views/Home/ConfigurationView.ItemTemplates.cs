/*
 * Builds item templates for the configuration page, where both item kinds show each item as a
 * black label whose text comes from a shared humanizer converter.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Home
{
    public partial class ConfigurationView 
        : ContentPage
    {
        private DataTemplate CreateTileSourceItemTemplate()
        {
            return CreateHumanizedLabelTemplate();
        }

        private DataTemplate CreateServiceOrderListDefaultViewItemTemplate()
        {
            return CreateHumanizedLabelTemplate();
        }

        private DataTemplate CreateHumanizedLabelTemplate()
        {
            // The factory runs once per displayed item, so each item gets its own Label and
            // repeats the converter lookup.
            return new DataTemplate(() =>
            {
                var label = new Label();
                // The path "." binds the label to the item itself.
                label.SetBinding(Label.TextProperty, new Binding(".", converter: GetHumanizerConverter()));
                label.TextColor = Color.Black;
                return label;
            });
        }

        private IValueConverter GetHumanizerConverter()
        {
            // Page resources take precedence over application resources.
            if (Resources != null && Resources.TryGetValue("HumanizerConverter", out var converter))
            {
                return (IValueConverter)converter;
            }

            // Yields null when there is no current application.
            return (IValueConverter)Application.Current?.Resources["HumanizerConverter"];
        }
    }
}
