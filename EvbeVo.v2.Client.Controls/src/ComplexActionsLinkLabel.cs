using System.Collections;
using System.Windows.Input;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// A label that acts as a picker: tapping it opens a list of ItemsSource, each item shown with
    /// ItemTemplate; picking one sets SelectedItem, closes the list and runs ItemSelectedCommand
    /// with the item. The label's Text is not changed here: callers bind it or set it from the
    /// command. Inside a popup the list opens as a popup above it (a modal page would stay below).
    /// </summary>
    public class ComplexActionsLinkLabel : Label
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(ComplexActionsLinkLabel), null);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(ComplexActionsLinkLabel), null);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object),
            typeof(ComplexActionsLinkLabel), null, BindingMode.TwoWay);

        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand),
            typeof(ComplexActionsLinkLabel), null);

        public ComplexActionsLinkLabel()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                if (!IsEnabled)
                    return;
                mInPopup = InPopup();
                if (mInPopup)
                    await PopupNavigation.Instance.PushAsync(new PopupPage { Content = CreateItemsPage().Content });
                else
                    await Navigation.PushModalAsync(CreateItemsPage());
            };
            GestureRecognizers.Add(tap);
        }

        private bool mInPopup;

        private bool InPopup()
        {
            Element element = this;
            while (element != null && !(element is PopupPage))
                element = element.Parent;
            return element != null;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        /// <summary>
        /// The list page: one tappable row per item, built from the template with the item as its
        /// binding context (the item's text when there is no template).
        /// </summary>
        private ContentPage CreateItemsPage()
        {
            var list = new StackLayout { Padding = new Thickness(10) };
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                    var content = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    var row = new ContentView { Content = content, BindingContext = item, Padding = new Thickness(0, 5) };
                    var tap = new TapGestureRecognizer();
                    var picked = item;
                    tap.Tapped += async (s, e) => await SelectAsync(picked);
                    row.GestureRecognizers.Add(tap);
                    list.Children.Add(row);
                }
            }

            return new ContentPage { Title = Text, Content = new ScrollView { Content = list } };
        }

        private async System.Threading.Tasks.Task SelectAsync(object item)
        {
            SelectedItem = item;
            if (mInPopup)
                await PopupNavigation.Instance.PopAsync();
            else
                await Navigation.PopModalAsync();
            if (ItemSelectedCommand?.CanExecute(item) == true)
                ItemSelectedCommand.Execute(item);
        }
    }
}
