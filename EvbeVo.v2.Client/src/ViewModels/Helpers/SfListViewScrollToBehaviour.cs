using System.Linq;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    /// <summary>
    /// Scrolls the list to SelectedItem whenever the view model selects another item (a scanned or
    /// reopened object), so the row is in view.
    /// </summary>
    public class SfListViewScrollToBehaviour : BehaviorBase<SfListView>
    {
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListViewScrollToBehaviour), null, propertyChanged: OnSelectedItemChanged);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behaviour = (SfListViewScrollToBehaviour)bindable;
            var scrollView = behaviour.AssociatedObject?.Content as ScrollView;
            var row = FindRow(scrollView?.Content, newValue);
            if (row != null)
            {
                // Not awaited: the scroll finishes when the platform has moved the list.
                scrollView.ScrollToAsync(row, ScrollToPosition.MakeVisible, false);
            }
        }

        private static Element FindRow(Element element, object item)
        {
            if (element == null || item == null)
                return null;
            if (element is View view && ReferenceEquals(view.BindingContext, item))
                return element;
            return ((IElementController)element).LogicalChildren.Select(child => FindRow(child, item)).FirstOrDefault(found => found != null);
        }
    }
}
