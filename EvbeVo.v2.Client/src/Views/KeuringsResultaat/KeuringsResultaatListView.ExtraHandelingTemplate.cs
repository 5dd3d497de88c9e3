/*
 * Builds in code a list cell for an extra handling row: a two-row grid with a status icon, the
 * planned and executed dates and a description, followed by a separator line. The icon starts as a
 * question mark, and data triggers on Verschil swap it for a red cross or a green check. Styles,
 * the converter and the icon font are looked up through FindResource, which tries the elements in
 * parentValues before the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Reflection; using System.ComponentModel; using System.Diagnostics.CodeAnalysis;
using EvbeVo.v2.Client.Controls;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat {
	public partial class KeuringsResultaatListView : ContentPage
	{
		private sealed partial class ExtraHandelingTemplate
		{
			/// <summary>
			/// Returns a ViewCell whose grid and stack are stacked vertically, so the separator
			/// sits under both grid rows.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				var grid = new Grid
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Star widths 0.5, 0.5, 3 and 6 add up to 10, so the icon and caption columns get
				// 5% each, the date column 30% and the description column 60%.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (0.5, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (0.5, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (3, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (6, GridUnitType.Star) });
				grid.RowDefinitions.Add (new RowDefinition ());
				grid.RowDefinitions.Add (new RowDefinition ());

				// The uncoloured question icon stays when no trigger matches, for example when
				// Verschil is positive.
				var statusImage = new Image
				{
					Source = CreateIconSource ("fas-question", null)
				};
				Grid.SetRow (statusImage, 0);
				Grid.SetColumn (statusImage, 0);

				// Value is the string "True", so this trigger applies when the converter's result
				// for Verschil with parameter "<0" matches it.
				var negativeTrigger = new DataTrigger (typeof (Image))
				{
					Binding = new Binding ("Verschil",
						converter: (IValueConverter) FindResource ("IntFormulaComparerConverter"),
						converterParameter: "<0"),
					Value = "True"
				};
				negativeTrigger.Setters.Add (new Setter
				{
					Property = Image.SourceProperty,
					Value = CreateIconSource ("fas-times", Color.Red)
				});
				statusImage.Triggers.Add (negativeTrigger);

				// No converter is used here, so Verschil itself is compared with "0".
				var zeroTrigger = new DataTrigger (typeof (Image))
				{
					Binding = new Binding ("Verschil"),
					Value = "0"
				};
				zeroTrigger.Setters.Add (new Setter
				{
					Property = Image.SourceProperty,
					Value = CreateIconSource ("fas-check", Color.Green)
				});
				statusImage.Triggers.Add (zeroTrigger);

				grid.Children.Add (statusImage);

				var plannedCaption = new Label
				{
					Text = "P",
					FontAttributes = FontAttributes.Bold
				};
				Grid.SetRow (plannedCaption, 0);
				Grid.SetColumn (plannedCaption, 1);
				grid.Children.Add (plannedCaption);

				var plannedLabel = new Label ();
				// The format gives a two-digit day and month and a four-digit year, separated by
				// dashes.
				plannedLabel.SetBinding (Label.TextProperty, new Binding ("UitvoerenOp", stringFormat: "{0:dd-MM-yyyy}"));
				Grid.SetRow (plannedLabel, 0);
				Grid.SetColumn (plannedLabel, 2);
				grid.Children.Add (plannedLabel);

				var descriptionLabel = new Label ();
				descriptionLabel.SetBinding (Label.TextProperty, new Binding ("Omschrijving"));
				Grid.SetRow (descriptionLabel, 0);
				Grid.SetColumn (descriptionLabel, 3);
				grid.Children.Add (descriptionLabel);

				var executedCaption = new Label
				{
					Text = "U",
					FontAttributes = FontAttributes.Bold
				};
				// Row 1 only fills the caption and date columns; the description occupies row 0
				// only.
				Grid.SetRow (executedCaption, 1);
				Grid.SetColumn (executedCaption, 1);
				grid.Children.Add (executedCaption);

				var executedLabel = new Label ();
				executedLabel.SetBinding (Label.TextProperty, new Binding ("Uitgevoerd", stringFormat: "{0:dd-MM-yyyy}"));
				Grid.SetRow (executedLabel, 1);
				Grid.SetColumn (executedLabel, 2);
				grid.Children.Add (executedLabel);

				var separator = new BoxView
				{
					Style = (Style) FindResource ("LineSeperator")
				};

				var stack = new StackLayout ();
				stack.Children.Add (grid);
				stack.Children.Add (separator);

				var cell = new ViewCell
				{
					View = stack
				};
				return cell;
			}

			/// <summary>
			/// The glyph comes from IconResourceExtension called with a null service provider; a
			/// null color leaves the source's default colour.
			/// </summary>
			private FontImageSource CreateIconSource (string icon, Color? color)
			{
				var source = new FontImageSource
				{
					FontFamily = (string) (OnPlatform<string>) FindResource ("FASFontFamily"),
					Glyph = ((IMarkupExtension<string>) new IconResourceExtension { Icon = icon }).ProvideValue (null)
				};
				if (color.HasValue)
					source.Color = color.Value;
				return source;
			}

			private object FindResource (string key)
			{
				// The first element whose dictionary holds the key wins, so nearer entries in
				// parentValues override later ones.
				foreach (var parent in parentValues.OfType<VisualElement> ())
				{
					if (parent.Resources != null && parent.Resources.TryGetValue (key, out var value))
						return value;
				}
				return Application.Current.Resources[key];
			}
		}
	}
}
