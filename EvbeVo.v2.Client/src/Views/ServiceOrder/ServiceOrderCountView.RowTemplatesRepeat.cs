/*
 * Builds, in code, a two-column list of service order counts: a header grid with bold column
 * titles and a row template whose cells bind to each item. Both use the same 0.48/0.52 star column
 * split, so each header title sits above the matching row values. The count column puts executed
 * and planned, with " / " between them, into one centered label. The header reads only localized
 * resources, while each row takes its values from its cell's binding context.
 */
namespace EvbeVo.v2.Client.Views.ServiceOrder {
    using System;
    using Xamarin.Forms;
    using EvbeVo.v2.Client.Localization;

    public partial class ServiceOrderCountView : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Produces the fixed header row. It binds nothing, so its text changes only with the
        /// localized resources.
        /// </summary>
        private sealed class HeaderTemplate {

            internal object[] parentValues;

            internal global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView root;

            internal Xamarin.Forms.Grid LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Padding = new Thickness(1D)
                };
                // Star widths share out the grid's width in proportion, so 0.48 and 0.52 give 480
                // and 520 units on a grid 1000 units wide.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.48, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.52, GridUnitType.Star) });

                var typeLabel = new Label
                {
                    Text = AppResources.TypeLabel,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(typeLabel, 0);
                grid.Children.Add(typeLabel);

                var countLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(countLabel, 1);

                // Spans keep the two titles and the separator in one centered label, laid out the
                // same way as the row values below.
                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span
                {
                    Text = AppResources.ExecutedLabel,
                    FontAttributes = FontAttributes.Bold
                });
                formattedText.Spans.Add(new Span
                {
                    Text = " / ",
                    FontAttributes = FontAttributes.Bold
                });
                formattedText.Spans.Add(new Span
                {
                    Text = AppResources.PlannedLabel,
                    FontAttributes = FontAttributes.Bold
                });
                countLabel.FormattedText = formattedText;
                grid.Children.Add(countLabel);

                return grid;
            }
        }

        /// <summary>
        /// Builds one list row. Each call creates a new grid with its own bindings.
        /// </summary>
        private sealed class CountRowTemplate {

            internal object[] parentValues;

            internal global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView root;

            internal Xamarin.Forms.ViewCell LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Padding = new Thickness(5D)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.48, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.52, GridUnitType.Star) });

                var typeLabel = new Label();
                // This is a path binding against the cell's binding context. If the item has no
                // Soort property, the label stays empty and no exception is thrown.
                typeLabel.SetBinding(Label.TextProperty, "Soort");
                Grid.SetColumn(typeLabel, 0);
                grid.Children.Add(typeLabel);

                var countLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(countLabel, 1);

                var formattedText = new FormattedString();
                // Each value gets its own bound span around a fixed separator, so an item with 3
                // executed and 5 planned shows as 3 / 5.
                var executedSpan = new Span();
                executedSpan.SetBinding(Span.TextProperty, "NumberExecuted");
                formattedText.Spans.Add(executedSpan);
                formattedText.Spans.Add(new Span
                {
                    Text = " / "
                });
                var plannedSpan = new Span();
                plannedSpan.SetBinding(Span.TextProperty, "Planned");
                formattedText.Spans.Add(plannedSpan);
                countLabel.FormattedText = formattedText;
                grid.Children.Add(countLabel);

                // Rows are wrapped in a ViewCell, the cell type that carries a custom view,
                // whereas the header template returns the bare grid.
                return new ViewCell
                {
                    View = grid
                };
            }
        }

        private sealed partial class ItemTemplate {

            internal object[] parentValues;

            internal global::EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderCountView root;
        }

    }
}
