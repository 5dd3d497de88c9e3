/*
 * Builds the group header for the project view's grouped list: a ViewCell stacking a separator
 * line, a label bound to the group's Key, and a second separator. Styles and colors are looked up
 * by key through FindStaticResource.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.Project
{
	public partial class ProjectMainView
	{
		private DataTemplate CreateGroupHeaderTemplate()
		{
			// The factory runs for each header cell created, so each header gets its own views.
			return new DataTemplate(() =>
			{
				var headerLayout = new StackLayout
				{
					BackgroundColor = (Color)FindStaticResource("DefaultBackgroundColor")
				};

				var topLine = new BoxView
				{
					Style = (Style)FindStaticResource("LineSeperator")
				};
				headerLayout.Children.Add(topLine);

				var headerLabel = new Label();
				headerLabel.SetBinding(Label.TextProperty, new Binding("Key"));
				headerLabel.Style = (Style)FindStaticResource("HeaderGroupLabel");
				headerLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
				headerLabel.Margin = new Thickness(0d);
				headerLabel.Padding = new Thickness(0d);
				headerLayout.Children.Add(headerLabel);

				var bottomLine = new BoxView
				{
					Style = (Style)FindStaticResource("LineSeperator")
				};
				headerLayout.Children.Add(bottomLine);

				return new ViewCell
				{
					View = headerLayout
				};
			});
		}

		/// <summary>
		/// Page resources are checked before application resources; a key found in neither throws
		/// KeyNotFoundException while the header is being built.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			throw new KeyNotFoundException("StaticResource not found for key " + key);
		}
	}
}
