/*
 * Builds, in code, the list cell for a service order shown by address: a ViewCell holding a
 * two-row grid with a divider beneath it. LoadDataTemplate creates each control and binds it to a
 * property path, so the values come from each row's binding context later. CreateIconSource and
 * the plan-month converter get shared resources through FindStaticResource, which runs while the
 * template is built, so those keys must already exist or construction throws.
 */
using System.Collections.Generic;
using EvbeVo.v2.Client.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
  public partial class ServiceOrderListView : ContentPage
  {
    private sealed partial class ServiceOrderAddressTemplate
    {
      /// <summary>
      /// Returns the cell as object so it can serve as the content a DataTemplate creates; only
      /// bindings are set here.
      /// </summary>
      internal object LoadDataTemplate()
      {
        var cell = new ViewCell();
        var container = new StackLayout();

        var grid = new Grid
        {
          Padding = new Thickness(3),
          VerticalOptions = LayoutOptions.FillAndExpand,
          HorizontalOptions = LayoutOptions.FillAndExpand,
          BackgroundColor = Color.Transparent
        };
        // Star widths are shares of the width: they sum to 11.4, so column 0 gets 3.5/11.4, about
        // 31 percent, and each 0.3 colour-strip column about 2.6 percent.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.9, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
        // Two equal star rows split the height in half; controls with no row set land in row 0.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });

        var visitPlaceLabel = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
        Grid.SetColumn(visitPlaceLabel, 0);
        visitPlaceLabel.SetBinding(Label.TextProperty, "ServiceOrder.Relatie.Bezoekplaats");
        grid.Children.Add(visitPlaceLabel);

        var statusColorLabel = new Label();
        Grid.SetColumn(statusColorLabel, 1);
        // The label has no text, so only its bound background colour shows, as a narrow strip.
        statusColorLabel.SetBinding(VisualElement.BackgroundColorProperty, "StatusColorColumn");
        grid.Children.Add(statusColorLabel);

        var planMonthLabel = new Label
        {
          VerticalOptions = LayoutOptions.FillAndExpand,
          HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetColumn(planMonthLabel, 2);
        // The converter is looked up once, at build time; a missing key throws
        // KeyNotFoundException and a resource of another type fails the cast. The dd-MM parameter
        // is handed to the converter on each conversion.
        planMonthLabel.SetBinding(Label.TextProperty, new Binding(
          "ServiceOrder.Planmaand",
          converter: (IValueConverter)FindStaticResource("DateTimeConverter"),
          converterParameter: "dd-MM"));
        grid.Children.Add(planMonthLabel);

        var typeColorLabel = new Label();
        Grid.SetColumn(typeColorLabel, 3);
        typeColorLabel.SetBinding(VisualElement.BackgroundColorProperty, "TypeColorColumn");
        grid.Children.Add(typeColorLabel);

        var iconStack = new StackLayout { Orientation = StackOrientation.Vertical };
        Grid.SetColumn(iconStack, 4);
        // Spanning both rows keeps the icons beside the two lines of text.
        Grid.SetRowSpan(iconStack, 2);

        var appointmentImage = new Image
        {
          HorizontalOptions = LayoutOptions.Center,
          Source = CreateIconSource("fas-phone")
        };
        // Visibility is bound, so a hidden icon takes no space and the other one moves up.
        appointmentImage.SetBinding(VisualElement.IsVisibleProperty, "ServiceOrder.Relatie.AfspraakMaken");
        iconStack.Children.Add(appointmentImage);

        var secondMechanicImage = new Image
        {
          HorizontalOptions = LayoutOptions.CenterAndExpand,
          VerticalOptions = LayoutOptions.CenterAndExpand,
          Source = CreateIconSource("fas-people-carry")
        };
        secondMechanicImage.SetBinding(VisualElement.IsVisibleProperty, "ShowSecondMechanicInfoButton");
        iconStack.Children.Add(secondMechanicImage);

        grid.Children.Add(iconStack);

        var orderTypeLabel = new Label
        {
          FontAttributes = FontAttributes.Bold,
          VerticalOptions = LayoutOptions.FillAndExpand,
          HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetColumn(orderTypeLabel, 5);
        orderTypeLabel.SetBinding(Label.TextProperty, "ServiceOrderType");
        grid.Children.Add(orderTypeLabel);

        var unitsStack = new StackLayout { Orientation = StackOrientation.Horizontal };
        // Row 1 of column 5 sits under the order type, with units at the start and expected time
        // pushed to the end.
        Grid.SetRow(unitsStack, 1);
        Grid.SetColumn(unitsStack, 5);

        var unitsLabel = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
        unitsLabel.SetBinding(Label.TextProperty, "AantalEenheden");
        unitsStack.Children.Add(unitsLabel);

        var expectedTimeLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
        expectedTimeLabel.SetBinding(Label.TextProperty, "ExpectedTime");
        unitsStack.Children.Add(expectedTimeLabel);

        grid.Children.Add(unitsStack);
        container.Children.Add(grid);

        // Added after the grid, so the divider draws beneath each row.
        container.Children.Add(new TALNOFENDivider { BackgroundColor = Color.Black });

        cell.View = container;
        return cell;
      }

      private FontImageSource CreateIconSource(string icon)
      {
        // Casting to OnPlatform<string> and then to string picks the running platform's value; the
        // glyph comes from the extension called with a null service provider.
        return new FontImageSource
        {
          FontFamily = (string)(OnPlatform<string>)FindStaticResource("FASFontFamily"),
          Glyph = ((IMarkupExtension<string>)new IconResourceExtension { Icon = icon }).ProvideValue(null),
          Color = Color.Black,
          Size = 20
        };
      }

      private object FindStaticResource(string key)
      {
        // The first element in parentValues holding the key wins, so nearer resources shadow later
        // ones and the application's.
        foreach (var parent in parentValues)
        {
          if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
            return resource;
        }

        // With no current application this fallback is skipped and the lookup throws.
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
          return appResource;

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
      }
    }
  }
}
