/*
 * Builds the header cell for each list group: a label bound to the group's Key above a styled
 * line, with styles looked up on the page first, then in the application.
 */
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.KeuringsResultaat
{
    public partial class KeuringsResultaatListView : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // Each factory call creates new views, so no header cell shares a view with another.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label();
                headerLabel.SetBinding(Label.TextProperty, nameof(IGroupedListViewItems.Key));
                headerLabel.Style = FindStyle("HeaderGroupLabel");

                var headerLine = new BoxView();
                headerLine.Style = FindStyle("HeaderBoxLine");

                var headerLayout = new StackLayout();
                headerLayout.Children.Add(headerLabel);
                headerLayout.Children.Add(headerLine);

                return new ViewCell { View = headerLayout };
            });
        }

        private Style FindStyle(string key)
        {
            // A key missing in both dictionaries makes the application indexer throw, and a
            // non-Style value makes either cast throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }
    }
}
