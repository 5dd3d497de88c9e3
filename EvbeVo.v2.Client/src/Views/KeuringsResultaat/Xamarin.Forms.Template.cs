/*
 * Builds, in code, the view trees for grouped list rows on the inspection result page: a group
 * header showing a bound Key between two orange dividers, and a part-request history item. Each
 * method returns a new StackLayout whose labels read values by property name from whatever object
 * becomes its binding context.
 */
using Xamarin.Forms;
using EvbeVo.v2.Client.Controls;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat {

	public partial class KeuringsResultaatView : ContentPage {

		/// <summary>
		/// The "Key" path resolves against the group object set as binding context; if that object
		/// has no Key property, the label stays empty.
		/// </summary>
		private static View LoadGroupHeaderTemplate() {
			var header = new StackLayout();

			var topDivider = new TALNOFENDivider();
			// TALNOFENDivider is set through BoxView.ColorProperty, so this only takes effect while
			// TALNOFENDivider derives from BoxView.
			topDivider.SetValue(BoxView.ColorProperty, Color.Orange);
			// FillAndExpand stretches the divider across the full header width.
			topDivider.HorizontalOptions = LayoutOptions.FillAndExpand;
			header.Children.Add(topDivider);

			var keyLabel = new Label();
			keyLabel.SetBinding(Label.TextProperty, "Key");
			header.Children.Add(keyLabel);

			var bottomDivider = new TALNOFENDivider();
			bottomDivider.SetValue(BoxView.ColorProperty, Color.Orange);
			bottomDivider.HorizontalOptions = LayoutOptions.FillAndExpand;
			header.Children.Add(bottomDivider);

			return header;
		}

		/// <summary>
		/// Stacks a horizontal row "ArtikelNummer - Aantal" above the description, e.g.
		/// ArtikelNummer 123 and Aantal 2 show as "123 - 2".
		/// </summary>
		private static View LoadPartRequestHistoryItemTemplate() {
			var item = new StackLayout();

			var numberRow = new StackLayout();
			numberRow.Orientation = StackOrientation.Horizontal;

			var artikelNummerLabel = new Label();
			artikelNummerLabel.SetBinding(Label.TextProperty, "ArtikelNummer");
			numberRow.Children.Add(artikelNummerLabel);

			var separatorLabel = new Label();
			// Fixed text, so the dash still shows when either bound value is missing.
			separatorLabel.Text = " - ";
			numberRow.Children.Add(separatorLabel);

			var aantalLabel = new Label();
			aantalLabel.SetBinding(Label.TextProperty, "Aantal");
			numberRow.Children.Add(aantalLabel);

			item.Children.Add(numberRow);

			var omschrijvingLabel = new Label();
			omschrijvingLabel.SetBinding(Label.TextProperty, "ArtikelOmschrijving");
			item.Children.Add(omschrijvingLabel);

			return item;
		}

		/// <summary>
		/// Builds the same tree as LoadGroupHeaderTemplate, so a header style change must be made
		/// in both.
		/// </summary>
		private static View LoadPartRequestHistoryGroupHeaderTemplate() {
			var header = new StackLayout();

			var topDivider = new TALNOFENDivider();
			topDivider.SetValue(BoxView.ColorProperty, Color.Orange);
			topDivider.HorizontalOptions = LayoutOptions.FillAndExpand;
			header.Children.Add(topDivider);

			var keyLabel = new Label();
			keyLabel.SetBinding(Label.TextProperty, "Key");
			header.Children.Add(keyLabel);

			var bottomDivider = new TALNOFENDivider();
			bottomDivider.SetValue(BoxView.ColorProperty, Color.Orange);
			bottomDivider.HorizontalOptions = LayoutOptions.FillAndExpand;
			header.Children.Add(bottomDivider);

			return header;
		}
	}
}
