using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// Toolbar item that can be hidden from a binding: IsVisible false takes it out of its page's
    /// ToolbarItems, true puts it back at the end.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool),
            typeof(BindableToolbarItem), true, BindingMode.TwoWay, propertyChanged: OnIsVisibleChanged);

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// The page stays the item's Parent after removal, so the item finds it again to come back.
        /// Before the item is on a page there is nothing to change. The change waits for the main
        /// loop: a binding context set on the page reaches this while the page is going through
        /// its ToolbarItems, which can't change then. By that time the current value counts.
        /// </summary>
        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (BindableToolbarItem)bindable;
            if (!(item.Parent is Page page))
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                var items = page.ToolbarItems;
                if (item.IsVisible && !items.Contains(item))
                    items.Add(item);
                else if (!item.IsVisible && items.Contains(item))
                    items.Remove(item);
            });
        }
    }
}
