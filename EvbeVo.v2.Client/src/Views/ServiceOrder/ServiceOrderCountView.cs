/*
 * Builds, in code, a two-column list of service order counts. The header template places a bold
 * type caption beside an "executed / planned" caption, and the item template places each row's
 * action beside its executed and planned counts, joined by " / ". Both templates create new
 * controls on every call, so each header or row gets its own instances. Item rows take their
 * values only through bindings to the row's binding context.
 */
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.ServiceOrder {
    
    
    /// <summary>
    /// ServiceOrderCountView
    /// </summary>
    public partial class ServiceOrderCountView : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class HeaderTemplate {
            
            internal object LoadDataTemplate() {
                var grid = new Grid { Padding = new Thickness(4) };
                // Star widths are proportional, so .48 and .52 split the width 48% to 52%; a
                // 308-unit grid less its 8 units of padding gives 144 and 156.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.48, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.52, GridUnitType.Star) });

                var typeLabel = new Label {
                    Text = AppResources.TypeLabel,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(typeLabel, 0);
                grid.Children.Add(typeLabel);

                var countLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                Grid.SetColumn(countLabel, 1);
                var formatted = new FormattedString();
                // Three spans keep the heading in one label; the outer captions come from
                // localized resources and the separator is fixed.
                formatted.Spans.Add(new Span { Text = AppResources.ExecutedLabel, FontAttributes = FontAttributes.Bold });
                formatted.Spans.Add(new Span { Text = " / ", FontAttributes = FontAttributes.Bold });
                formatted.Spans.Add(new Span { Text = AppResources.PlannedLabel, FontAttributes = FontAttributes.Bold });
                countLabel.FormattedText = formatted;
                grid.Children.Add(countLabel);

                return grid;
            }
        }
        
        private sealed class ItemTemplate {
            
            internal object[] parentValues;
            
            internal ServiceOrderCountView root;
            
            public ItemTemplate() {
            }
            
            internal object LoadDataTemplate() {
                var grid = new Grid { Padding = new Thickness(1) };
                // Rows split their width 65/35, apart from the header's 48/52 split.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.65, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.35, GridUnitType.Star) });

                var actionLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(actionLayout, 0);
                var actionLabel = new Label();
                // Binding paths are plain strings resolved against the row's binding context; if a
                // row object lacks Action, CountExec or Count, that text stays empty rather than
                // throwing.
                actionLabel.SetBinding(Label.TextProperty, "Action");
                actionLayout.Children.Add(actionLabel);
                grid.Children.Add(actionLayout);

                var countLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                Grid.SetColumn(countLabel, 1);
                var formatted = new FormattedString();
                var executedSpan = new Span();
                executedSpan.SetBinding(Span.TextProperty, "CountExec");
                formatted.Spans.Add(executedSpan);
                formatted.Spans.Add(new Span { Text = " / " });
                var plannedSpan = new Span();
                plannedSpan.SetBinding(Span.TextProperty, "Count");
                formatted.Spans.Add(plannedSpan);
                countLabel.FormattedText = formatted;
                grid.Children.Add(countLabel);

                // A ListView item template must yield a cell, so the grid is wrapped in a
                // ViewCell; the header returns its grid directly.
                return new ViewCell { View = grid };
            }
        }

        private sealed partial class ExtraItemTemplate {
            
            internal object[] parentValues;
            
            internal ServiceOrderCountView root;

            public ExtraItemTemplate() {
            }
        }
    }
}
