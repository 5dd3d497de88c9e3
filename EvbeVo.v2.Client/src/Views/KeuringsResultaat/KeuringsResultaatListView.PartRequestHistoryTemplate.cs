/*
 * Builds one row for a part request history list as a three-column grid of labels bound to each
 * item's article number, description and quantity, wrapped in a ViewCell.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    public partial class KeuringsResultaatListView : ContentPage
    {
        private sealed partial class PartRequestHistoryTemplate
        {
            /// <summary>
            /// Each call creates a new grid, labels and cell, so no view instance is shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid { Padding = new Thickness(5d) };
                // Star widths split the width left after padding 2:3:1, so a 600-unit width gives
                // roughly 200, 300 and 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var artikelNummerLabel = new Label();
                // Binding paths are plain strings resolved against the row's BindingContext at
                // runtime, so a misspelled or missing property leaves the label empty rather than
                // failing to compile.
                artikelNummerLabel.SetBinding(Label.TextProperty, "ArtikelNummer");
                Grid.SetColumn(artikelNummerLabel, 0);
                grid.Children.Add(artikelNummerLabel);

                var artikelOmschrijvingLabel = new Label();
                artikelOmschrijvingLabel.SetBinding(Label.TextProperty, "ArtikelOmschrijving");
                Grid.SetColumn(artikelOmschrijvingLabel, 1);
                grid.Children.Add(artikelOmschrijvingLabel);

                var aantalLabel = new Label();
                aantalLabel.SetBinding(Label.TextProperty, "Aantal");
                Grid.SetColumn(aantalLabel, 2);
                grid.Children.Add(aantalLabel);

                return new ViewCell { View = grid };
            }
        }
    }
}
