/*
 * Builds one list cell for a history entry: a grid of labels bound by property name to the cell's
 * data item, with a separator box beneath it. The separator's style is looked up under the key
 * "LineSeperator", first in the elements of parentValues and then in the application's resources.
 * If neither has it, the cell is not built and the method throws. The finished ViewCell is
 * returned typed as object.
 */
using System.Collections.Generic;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.KeuringsResultaat;
using Caliburn.Micro;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    // ReSharper disable once RedundantExtendsListEntry
    // ReSharper disable once UnusedMember.Global
    public partial class KeuringsResultaatListView : ContentPage
    {
        private sealed partial class cn
        {
            /// <summary>
            /// Every call creates new controls, so no label or layout is shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The four Auto rows take the height of their content. The two star columns split
                // the width 1:3, so 400 units gives 100 to the left column and 300 to the right.
                var this_content = new Grid()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                                        {
                                          new RowDefinition () { Height = new GridLength(1, GridUnitType.Auto) },
                                          new RowDefinition () { Height = new GridLength(1, GridUnitType.Auto) },
                                          new RowDefinition () { Height = new GridLength(1, GridUnitType.Auto) },
                                          new RowDefinition () { Height = new GridLength(1, GridUnitType.Auto) }  
                                        },
                    ColumnDefinitions =
                                        {
                                          new ColumnDefinition () { Width = new GridLength(1, GridUnitType.Star) },
                                          new ColumnDefinition () { Width = new GridLength(3, GridUnitType.Star) }  
                                        }
                };
                // Bindings resolve against the cell's BindingContext. The format shows the date as
                // day-month-year with 24-hour time.
                var this_child_0 = new Label() { FontAttributes = FontAttributes.Bold }; this_child_0.SetBinding(Label.TextProperty, new Binding("Keuringsdatum", stringFormat: "{0:dd-MM-yyyy HH:mm}")); this_content.Children.Add(this_child_0); this_child_0.SetValue(Grid.RowProperty, 0); this_child_0.SetValue(Grid.ColumnProperty, 0);
                var this_child_1 = new Label(); this_child_1.SetBinding(Label.TextProperty, new Binding("Status")); this_content.Children.Add(this_child_1); this_child_1.SetValue(Grid.RowProperty, 1); this_child_1.SetValue(Grid.ColumnProperty, 0);
                var this_child_2 = new Label(); this_child_2.SetBinding(Label.TextProperty, new Binding("Keurmeester")); this_content.Children.Add(this_child_2); this_child_2.SetValue(Grid.RowProperty, 2); this_child_2.SetValue(Grid.ColumnProperty, 0);
                // The right column holds three of the four rows, rows 0 to 2, beside the three
                // left-column labels.
                var this_child_3 = new Label(); this_child_3.SetBinding(Label.TextProperty, new Binding("Vervolgaktie")); this_content.Children.Add(this_child_3); this_child_3.SetValue(Grid.RowProperty, 0); this_child_3.SetValue(Grid.ColumnProperty, 1);
                var this_child_4 = new Label(); this_child_4.SetBinding(Label.TextProperty, new Binding("Opmerkingen")); this_content.Children.Add(this_child_4); this_child_4.SetValue(Grid.RowProperty, 1); this_child_4.SetValue(Grid.ColumnProperty, 1);
                var this_child_5 = new Label(); this_child_5.SetBinding(Label.TextProperty, new Binding("AdviesArtikelen")); this_content.Children.Add(this_child_5); this_child_5.SetValue(Grid.RowProperty, 2); this_child_5.SetValue(Grid.ColumnProperty, 1);
                // This label is the only child in row 3. Column 0 of that row stays empty.
                var this_child_6 = new Label() { Text = "" }; this_content.Children.Add(this_child_6); this_child_6.SetValue(Grid.RowProperty, 3); this_child_6.SetValue(Grid.ColumnProperty, 1);

                // The parents are searched in iteration order, and the first element whose own
                // Resources hold the key wins; the break stops the search there.
                object lineSeperatorStyle = null;
                foreach (var parent in parentValues)
                {
                    // Reading Resources of an element that has none gives it an empty dictionary.
                    if (parent is VisualElement provider
                        && provider.Resources.TryGetValue("LineSeperator", out lineSeperatorStyle))
                    {
                        break;
                    }
                }
                // This is the app-wide fallback, used only when no parent supplied the style. The
                // null check guards against there being no running Application.
                if (lineSeperatorStyle == null && Application.Current != null)
                {
                    Application.Current.Resources.TryGetValue("LineSeperator", out lineSeperatorStyle);
                }
                // The key is treated as missing if it is absent or if it maps to null. Either way,
                // cell creation fails instead of producing a separator with no style.
                if (lineSeperatorStyle == null)
                {
                    throw new KeyNotFoundException("StaticResource not found for key LineSeperator");
                }

                // The StackLayout stacks its children, so the grid comes first and the separator
                // follows it. If the resource is not a Style, the cast throws.
                var template = new ViewCell()
                {
                    View = new StackLayout()
                    {
                        Children =
                                        {
                                          this_content,

                                          new BoxView()
                                          {
                                             Style = (Style)lineSeperatorStyle
                                          }
                                        }
                    }

                };

                // Callers receive object and must cast it to use it as a cell.
                return template;
            }
        }
    }
}
