/*
 * Builds a data template for a header that shows the localized PlanningExtraHandelingen text,
 * styled through the Textheader style class.
 */
using System.Collections.Generic;
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat;

public partial class KeuringsResultaatListView : ContentPage
{
    private static DataTemplate CreateExtraHandelingenHeaderTemplate()
    {
        // The factory runs on each instantiation, so every use gets fresh view instances instead
        // of shared ones.
        return new DataTemplate(() =>
        {
            var header = new StackLayout
            {
                StyleClass = new List<string> { "Textheader" }
            };
            header.Children.Add(new Label { Text = AppResources.PlanningExtraHandelingen });

            var grid = new Grid();
            grid.Children.Add(header);
            return grid;
        });
    }
}
