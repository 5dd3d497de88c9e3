/*
 * Builds a list group header cell in code: a light grey horizontal row of bold labels that reads
 * "title - (count)". The title binds to the group's Key and the count to its Items, each through a
 * converter. LoadDataTemplate fetches both converters through FindResource while it builds the
 * cell. FindResource searches the parentValues sequence first, then the running application's
 * resources.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

using Caliburn.Micro;

namespace EvbeVo.v2.Client.Views.ServiceOrder {
	public partial class ServiceOrderListView : global::Xamarin.Forms.ContentPage {
		private sealed partial class AppointmentGroupHeaderTemplate {
			internal object LoadDataTemplate() {
				var itemViewCell = new ViewCell();

				var rootStackLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					BackgroundColor = new global::Xamarin.Forms.Color(0.8941176533699036, 0.8941176533699036, 0.8941176533699036, 1)
				};

				var titleLabel = new Label {
					FontSize = 22,
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(20, 0, 0, 0)
				};
				// The cast runs as the cell is built, so a missing converter key throws here and
				// no cell is returned.
				titleLabel.SetBinding(Label.TextProperty, new Binding("Key", converter: (IValueConverter)FindResource("SortOrderTitleConverter")));
				rootStackLayout.Children.Add(titleLabel);

				var openBracketLabel = new Label {
					Text = " - (",
					FontSize = 22,
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				rootStackLayout.Children.Add(openBracketLabel);

				var countLabel = new Label {
					FontSize = 22,
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				// The binding hands the whole Items object to the converter, which turns it into
				// the count text shown between the bracket labels.
				countLabel.SetBinding(Label.TextProperty, new Binding("Items", converter: (IValueConverter)FindResource("ItemCountConverter")));
				rootStackLayout.Children.Add(countLabel);

				var closeBracketLabel = new Label {
					Text = ")",
					FontSize = 22,
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				rootStackLayout.Children.Add(closeBracketLabel);

				itemViewCell.View = rootStackLayout;
				return itemViewCell;
			}

			private object FindResource(string key) {
				if (parentValues != null) {
					// Entries are checked in sequence order, so the first one holding the key wins
					// over later ones.
					foreach (object parent in parentValues) {
						object value;
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
							return value;
						if (parent is Application app && app.Resources != null && app.Resources.TryGetValue(key, out value))
							return value;
					}
				}
				object appValue;
				// If there is no current application, the null-conditional skips this lookup and
				// the method throws.
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out appValue))
					return appValue;
				throw new InvalidOperationException("StaticResource not found for key " + key);
			}
		}
	}
}
