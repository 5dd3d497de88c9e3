// Stand-in for Syncfusion.SfTabView.XForms: a plain tab view. A row of headers (one button per
// SfTabItem, titled by the item) above the items' contents, of which only the selected one shows.
// A tapped header sets SelectedIndex; each change of SelectedIndex raises SelectionChanged.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum OverflowMode
    {
        Scroll,
        DropDown
    }

    public enum TabHeaderPosition
    {
        Top,
        Bottom
    }

    public enum SelectionIndicatorPosition
    {
        Top,
        Bottom,
        Fill
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Accent);

        /// <summary>
        /// Position is never read in this stub, which marks the selected header only by its border;
        /// the Syncfusion control draws the indicator at the top, at the bottom or filling the
        /// header.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(SelectionIndicatorPosition), typeof(SelectionIndicatorSettings), SelectionIndicatorPosition.Bottom);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SelectionIndicatorSettings), 2d);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public SelectionIndicatorPosition Position
        {
            get => (SelectionIndicatorPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; set; }

        /// <summary>The title of the selected tab.</summary>
        public string Name { get; set; }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        /// <summary>
        /// Stored but never read, so all headers share the row's width; in the Syncfusion control
        /// it sets how many headers fit across the view, and the rest are reached through the
        /// overflow mode.
        /// </summary>
        public static readonly BindableProperty VisibleHeaderCountProperty =
            BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), 3);

        /// <summary>
        /// Stored but never read here; in the Syncfusion control it chooses whether headers past
        /// the visible count scroll or move into a drop-down.
        /// </summary>
        public static readonly BindableProperty OverflowModeProperty =
            BindableProperty.Create(nameof(OverflowMode), typeof(OverflowMode), typeof(SfTabView), OverflowMode.Scroll);

        public static readonly BindableProperty SelectionIndicatorSettingsProperty =
            BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfTabView), null, propertyChanged: (b, o, n) => ((SfTabView)b).RefreshHeaders());

        public static readonly BindableProperty TabHeaderPositionProperty =
            BindableProperty.Create(nameof(TabHeaderPosition), typeof(TabHeaderPosition), typeof(SfTabView), TabHeaderPosition.Top, propertyChanged: (b, o, n) => ((SfTabView)b).Arrange());

        public static readonly BindableProperty TabHeightProperty =
            BindableProperty.Create(nameof(TabHeight), typeof(double), typeof(SfTabView), -1d, propertyChanged: (b, o, n) => ((SfTabView)b).mHeaders.HeightRequest = (double)n);

        private readonly StackLayout mHeaders = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        private readonly Grid mContents = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        private readonly StackLayout mLayout = new StackLayout { Spacing = 0 };

        public SfTabView()
        {
            Items.CollectionChanged += OnItemsChanged;
            Arrange();
            Content = mLayout;
        }

        // Set before the base constructor, which may already apply an implicit style.
        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int VisibleHeaderCount
        {
            get => (int)GetValue(VisibleHeaderCountProperty);
            set => SetValue(VisibleHeaderCountProperty, value);
        }

        public OverflowMode OverflowMode
        {
            get => (OverflowMode)GetValue(OverflowModeProperty);
            set => SetValue(OverflowModeProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        public TabHeaderPosition TabHeaderPosition
        {
            get => (TabHeaderPosition)GetValue(TabHeaderPositionProperty);
            set => SetValue(TabHeaderPositionProperty, value);
        }

        public double TabHeight
        {
            get => (double)GetValue(TabHeightProperty);
            set => SetValue(TabHeightProperty, value);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
                SetInheritedBindingContext(item, BindingContext);
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tabView = (SfTabView)bindable;
            tabView.ShowSelected();
            var index = (int)newValue;
            if (index >= 0 && index < tabView.Items.Count)
                tabView.SelectionChanged?.Invoke(tabView, new SelectionChangedEventArgs { Index = index, Name = tabView.Items[index].Title });
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            mContents.Children.Clear();
            foreach (var item in Items)
            {
                item.ContentChanged -= OnItemContentChanged;
                item.ContentChanged += OnItemContentChanged;
                item.Selected -= OnItemSelected;
                item.Selected += OnItemSelected;
                SetInheritedBindingContext(item, BindingContext);
                if (item.Content != null)
                    mContents.Children.Add(item.Content);
            }
            RefreshHeaders();
            ShowSelected();
        }

        private void OnItemContentChanged(object sender, EventArgs e)
        {
            OnItemsChanged(this, null);
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            var index = Items.IndexOf((SfTabItem)sender);
            if (index >= 0)
                SelectedIndex = index;
        }

        private void Arrange()
        {
            mLayout.Children.Clear();
            if (TabHeaderPosition == TabHeaderPosition.Top)
                mLayout.Children.Add(mHeaders);
            mLayout.Children.Add(mContents);
            if (TabHeaderPosition == TabHeaderPosition.Bottom)
                mLayout.Children.Add(mHeaders);
        }

        private void RefreshHeaders()
        {
            mHeaders.Children.Clear();
            for (var index = 0; index < Items.Count; index++)
            {
                var item = Items[index];
                var selected = index == SelectedIndex;
                var header = new Button
                {
                    Text = item.Title,
                    FontSize = item.TitleFontSize,
                    FontAttributes = item.TitleFontAttributes,
                    TextColor = selected && item.SelectionColor != Color.Default ? item.SelectionColor : item.TitleFontColor,
                    BorderColor = selected ? SelectionIndicatorSettings?.Color ?? Color.Accent : Color.Transparent,
                    BorderWidth = selected ? SelectionIndicatorSettings?.StrokeThickness ?? 2 : 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                var tabIndex = index;
                header.Clicked += (s, e) => SelectedIndex = tabIndex;
                mHeaders.Children.Add(header);
            }
        }

        private void ShowSelected()
        {
            for (var index = 0; index < Items.Count; index++)
            {
                Items[index].IsSelected = index == SelectedIndex;
                if (Items[index].Content != null)
                    Items[index].Content.IsVisible = index == SelectedIndex;
            }
            RefreshHeaders();
        }
    }

    [ContentProperty(nameof(Content))]
    public class SfTabItem : BindableObject
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), string.Empty);

        public static readonly BindableProperty TitleFontAttributesProperty =
            BindableProperty.Create(nameof(TitleFontAttributes), typeof(FontAttributes), typeof(SfTabItem), FontAttributes.None);

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(SfTabItem), 14d);

        public static readonly BindableProperty TitleFontColorProperty =
            BindableProperty.Create(nameof(TitleFontColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public static readonly BindableProperty SelectionColorProperty =
            BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null, propertyChanged: (b, o, n) => ((SfTabItem)b).ContentChanged?.Invoke(b, EventArgs.Empty));

        /// <summary>Setting it selects the item in its tab view; the tab view keeps it in step with SelectedIndex.</summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SfTabItem), false, propertyChanged: (b, o, n) =>
            {
                if ((bool)n)
                    ((SfTabItem)b).Selected?.Invoke(b, EventArgs.Empty);
            });

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public FontAttributes TitleFontAttributes
        {
            get => (FontAttributes)GetValue(TitleFontAttributesProperty);
            set => SetValue(TitleFontAttributesProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public Color TitleFontColor
        {
            get => (Color)GetValue(TitleFontColorProperty);
            set => SetValue(TitleFontColorProperty, value);
        }

        public Color SelectionColor
        {
            get => (Color)GetValue(SelectionColorProperty);
            set => SetValue(SelectionColorProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        internal event EventHandler ContentChanged;

        internal event EventHandler Selected;
    }
}
