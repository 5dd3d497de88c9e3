using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Misc {
    
    using System.Collections.Generic;
    using Caliburn.Micro.Xamarin.Forms;
    using EvbeVo.v2.Client.Controls;
    using EvbeVo.v2.Client.Localization;

    public partial class SyncView : ContentPage {
        /// <summary>
        /// Initialize component
        /// </summary>
        private void InitializeComponent() {
            var configurationItem = new ToolbarItem();
            configurationItem.SetBinding(MenuItem.CommandProperty, new Binding("OpenConfigurationCommand"));
            var configurationIcon = new IconImageSourceExtension { Icon = "fas-wrench" };
            configurationItem.IconImageSource = ((IMarkupExtension<FontImageSource>)configurationIcon).ProvideValue(null);
            ToolbarItems.Add(configurationItem);

            var menuItem = new ToolbarItem { Text = AppResources.MenuButton };
            menuItem.SetBinding(MenuItem.CommandProperty, new Binding("MenuCommand"));
            var menuIcon = new IconImageSourceExtension { Icon = "fas-ellipsis-v" };
            menuItem.IconImageSource = ((IMarkupExtension<FontImageSource>)menuIcon).ProvideValue(null);
            ToolbarItems.Add(menuItem);

            var rootLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

            var headerLayout = new StackLayout { StyleClass = new List<string> { "Textheader" } };
            headerLayout.Children.Add(new Label { Text = AppResources.SynchroniserenData });
            rootLayout.Children.Add(headerLayout);

            var currentActionLabel = new Label { FontSize = 32, Margin = new Thickness(15, 0) };
            Grid.SetColumn(currentActionLabel, 1);
            Grid.SetRow(currentActionLabel, 0);
            currentActionLabel.SetBinding(Label.TextProperty, new Binding("CurrentSyncAction", stringFormat: "> {0}"));
            rootLayout.Children.Add(currentActionLabel);

            var stepsGrid = new Grid {
                RowSpacing = 5,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(15, 0)
            };
            stepsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            stepsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            var stepTexts = new[] {
                AppResources.INITIALIZENETWORK,
                AppResources.CONNECT,
                AppResources.SENDCHANGES,
                AppResources.RETRIEVECHANGELOG,
                AppResources.RETRIEVECHANGEDSERVICEORDERS,
                AppResources.SYNCMASTERDATA,
                AppResources.SYNCSERVICEORDERS,
                AppResources.CLEANUPEXISTINGDATA,
                AppResources.VALIDATECONSISTENCY,
                AppResources.PREPARINGDEVICE,
                AppResources.DONE
            };

            for (int row = 0; row < stepTexts.Length; row++) {
                stepsGrid.RowDefinitions.Add(new RowDefinition());
            }

            IValueConverter enumToIntConverter = Resources.TryGetValue("EnumToIntConverter", out object localConverter)
                ? (IValueConverter)localConverter
                : (IValueConverter)Application.Current.Resources["EnumToIntConverter"];

            for (int row = 0; row < stepTexts.Length; row++) {
                var indicator = new SyncIndicatorLabel { VerticalTextAlignment = TextAlignment.Center };
                Grid.SetColumn(indicator, 0);
                Grid.SetRow(indicator, row);
                indicator.SetBinding(SyncIndicatorLabel.ErroredProperty, new Binding("SyncError"));
                indicator.SetBinding(SyncIndicatorLabel.CurrentEnumValueProperty, new Binding("CurrentProcessStep", converter: enumToIntConverter));
                indicator.SetValue(SyncIndicatorLabel.CheckedEnumValueProperty, row + 1);
                if (row == stepTexts.Length - 1) {
                    indicator.SetValue(SyncIndicatorLabel.DoneProperty, true);
                }
                stepsGrid.Children.Add(indicator);
            }

            for (int row = 0; row < stepTexts.Length; row++) {
                var divider = new TALNOFENDivider();
                Grid.SetColumn(divider, 0);
                Grid.SetRow(divider, row);
                divider.HeightRequest = 1d;
                divider.VerticalOptions = LayoutOptions.End;
                Grid.SetColumnSpan(divider, 2);
                divider.SetValue(BoxView.ColorProperty, Color.LightGray);
                divider.Margin = new Thickness(10, 25, 20, 0);
                stepsGrid.Children.Add(divider);
            }

            for (int row = 0; row < stepTexts.Length; row++) {
                var stepLabel = new Label { Text = stepTexts[row] };
                Grid.SetColumn(stepLabel, 1);
                Grid.SetRow(stepLabel, row);
                stepsGrid.Children.Add(stepLabel);
            }

            rootLayout.Children.Add(stepsGrid);

            var noteLabel = new Label { Margin = new Thickness(15, 0) };
            noteLabel.SetBinding(Label.TextProperty, new Binding("SyncNote"));
            rootLayout.Children.Add(noteLabel);

            var syncButton = new Button {
                Text = AppResources.SyncLabel,
                WidthRequest = 150d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            syncButton.SetValue(Message.AttachProperty, "[Action OnSyncButtonClicked]");
            syncButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("SyncButtonEnabled"));
            rootLayout.Children.Add(syncButton);

            Content = rootLayout;
        }
    }
}
