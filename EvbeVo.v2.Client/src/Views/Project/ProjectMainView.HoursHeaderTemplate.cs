/*
 * Builds, in code, the header row for an hours list: a 25-unit-high grid with three 80-wide
 * columns, each holding a bold black label. The background color is looked up by
 * FindStaticResource, which walks parentValues before falling back to application resources and
 * throws if neither holds the key.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvbeVo.v2.Client.Views.Project {
    public partial class ProjectMainView : ContentPage {
        private sealed partial class HoursHeaderTemplate {
            internal object LoadDataTemplate() {
                var grid = new Grid();
                // Gives the grid its own name scope, so names registered inside it stay apart from
                // those of the page.
                NameScope.SetNameScope(grid, new NameScope());
                // The cast throws if the key resolves to something other than a Color.
                grid.BackgroundColor = (Color)FindStaticResource("DefaultOrangeColor");
                grid.HeightRequest = 25d;
                grid.Margin = new Thickness(0d);
                grid.Padding = new Thickness(0d);
                // One star row fills the 25-unit height, while the three fixed columns total 240
                // units whatever the screen width.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80d) });
                grid.Children.Add(CreateHeaderLabel("Start", 0));
                grid.Children.Add(CreateHeaderLabel("Stop", 1));
                grid.Children.Add(CreateHeaderLabel("Totaal", 2));
                return grid;
            }

            /// <summary>
            /// Places the label in row 0 and the given column, 0 to 2 here.
            /// </summary>
            private static Label CreateHeaderLabel(string text, int column) {
                var label = new Label {
                    Text = text,
                    TextColor = Color.Black,
                    FontSize = 16d,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                return label;
            }

            private object FindStaticResource(string key) {
                // Parents are checked in array order, so the first element or dictionary holding
                // the key wins over later ones and over application resources.
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value)) {
                        return value;
                    }
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue)) {
                        return dictionaryValue;
                    }
                }
                // Skipped when no Application is running.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                throw new InvalidOperationException($"StaticResource not found for key {key}");
            }
        }

        private sealed partial class ProjectItemTemplate {
            /// <summary>
            /// The constructor sets neither field, so both stay null until assigned elsewhere.
            /// </summary>
            internal object[] parentValues;
            internal ProjectMainView root;

            public ProjectItemTemplate() {
            }
        }
    }
}
