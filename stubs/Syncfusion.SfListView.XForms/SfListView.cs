// Stand-in for Syncfusion.SfListView.XForms: a plain list view. ItemsSource goes through the
// DataSource (filter, sort, groups) and each shaped item shows through ItemTemplate (a group through
// GroupHeaderTemplate). A tapped item raises ItemTapped and, unless SelectionMode is None, becomes
// SelectedItem; a tapped group header folds its group when AllowGroupExpandCollapse is set. With
// LoadMoreOption Manual a "load more" row at the end runs LoadMoreCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Syncfusion.DataSource;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }

    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple
    }

    public enum LoadMoreOption
    {
        None,
        Manual,
        Auto,
        AutoOnScroll
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData)
        {
            ItemData = itemData;
        }

        /// <summary>The tapped item, or the GroupResult of a tapped group header.</summary>
        public object ItemData { get; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).DataSource.Source = (IEnumerable)n);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).RefreshView());

        public static readonly BindableProperty GroupHeaderTemplateProperty =
            BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).RefreshView());

        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(DataSource.DataSource), typeof(SfListView), null, propertyChanged: OnDataSourceChanged,
                defaultValueCreator: b => ((SfListView)b).AttachDataSource(new DataSource.DataSource()));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfListView)b).RefreshView());

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        /// <summary>
        /// This is only stored: the ScrollView here keeps its default scroll bar whatever the
        /// value, while Syncfusion's list view hides its scroll bar when this is false.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty =
            BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);

        public static readonly BindableProperty LoadMoreOptionProperty =
            BindableProperty.Create(nameof(LoadMoreOption), typeof(LoadMoreOption), typeof(SfListView), LoadMoreOption.None, propertyChanged: (b, o, n) => ((SfListView)b).RefreshView());

        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfListView), false, propertyChanged: (b, o, n) => ((SfListView)b).mBusyIndicator.IsRunning = (bool)n);

        /// <summary>
        /// This is only stored: group headers here scroll away with their items, while Syncfusion's
        /// list view keeps the current group's header pinned at the top when this is set.
        /// </summary>
        public static readonly BindableProperty IsStickyGroupHeaderProperty =
            BindableProperty.Create(nameof(IsStickyGroupHeader), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty AllowGroupExpandCollapseProperty =
            BindableProperty.Create(nameof(AllowGroupExpandCollapse), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty GroupHeaderSizeProperty =
            BindableProperty.Create(nameof(GroupHeaderSize), typeof(double), typeof(SfListView), 40d);

        private readonly StackLayout mRows = new StackLayout { Spacing = 0 };
        private readonly ActivityIndicator mBusyIndicator = new ActivityIndicator();
        private readonly HashSet<object> mCollapsedGroupKeys = new HashSet<object>();

        public SfListView()
        {
            var layout = new StackLayout { Spacing = 0 };
            layout.Children.Add(mRows);
            layout.Children.Add(mBusyIndicator);
            Content = new ScrollView { Content = layout };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate GroupHeaderTemplate
        {
            get => (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            set => SetValue(GroupHeaderTemplateProperty, value);
        }

        public DataSource.DataSource DataSource
        {
            get => (DataSource.DataSource)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public bool IsScrollBarVisible
        {
            get => (bool)GetValue(IsScrollBarVisibleProperty);
            set => SetValue(IsScrollBarVisibleProperty, value);
        }

        public LoadMoreOption LoadMoreOption
        {
            get => (LoadMoreOption)GetValue(LoadMoreOptionProperty);
            set => SetValue(LoadMoreOptionProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public bool IsStickyGroupHeader
        {
            get => (bool)GetValue(IsStickyGroupHeaderProperty);
            set => SetValue(IsStickyGroupHeaderProperty, value);
        }

        public bool AllowGroupExpandCollapse
        {
            get => (bool)GetValue(AllowGroupExpandCollapseProperty);
            set => SetValue(AllowGroupExpandCollapseProperty, value);
        }

        public double GroupHeaderSize
        {
            get => (double)GetValue(GroupHeaderSizeProperty);
            set => SetValue(GroupHeaderSizeProperty, value);
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        private static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (SfListView)bindable;
            if (oldValue is DataSource.DataSource oldDataSource)
                oldDataSource.DisplayItemsChanged -= listView.OnDisplayItemsChanged;
            if (newValue is DataSource.DataSource newDataSource)
                listView.AttachDataSource(newDataSource);
            listView.RefreshView();
        }

        private DataSource.DataSource AttachDataSource(DataSource.DataSource dataSource)
        {
            dataSource.DisplayItemsChanged -= OnDisplayItemsChanged;
            dataSource.DisplayItemsChanged += OnDisplayItemsChanged;
            dataSource.Source = ItemsSource;
            return dataSource;
        }

        private void OnDisplayItemsChanged(object sender, EventArgs e)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(RefreshView);
            else
                RefreshView();
        }

        private void RefreshView()
        {
            mRows.Children.Clear();
            var collapsed = false;
            foreach (var displayItem in DataSource.DisplayItems)
            {
                if (displayItem is GroupResult group)
                {
                    group.IsExpanded = !mCollapsedGroupKeys.Contains(group.Key ?? string.Empty);
                    collapsed = !group.IsExpanded;
                    mRows.Children.Add(CreateGroupHeader(group));
                }
                else if (!collapsed)
                {
                    mRows.Children.Add(CreateItemView(displayItem));
                }
            }

            // Only Manual adds anything. With Auto or AutoOnScroll this stub never runs
            // LoadMoreCommand, while Syncfusion's list view runs it by itself when the end of the
            // list is reached.
            if (LoadMoreOption == LoadMoreOption.Manual)
            {
                var loadMore = new Button { Text = "Load more" };
                loadMore.Clicked += (s, e) =>
                {
                    if (LoadMoreCommand?.CanExecute(null) == true)
                        LoadMoreCommand.Execute(null);
                };
                mRows.Children.Add(loadMore);
            }
        }

        private View CreateGroupHeader(GroupResult group)
        {
            var view = CreateFromTemplate(GroupHeaderTemplate, group) ?? new Label { Text = group.Key?.ToString(), FontAttributes = FontAttributes.Bold };
            view.BindingContext = group;
            view.HeightRequest = GroupHeaderSize;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                ItemTapped?.Invoke(this, new ItemTappedEventArgs(group));
                if (!AllowGroupExpandCollapse)
                    return;
                var key = group.Key ?? string.Empty;
                if (!mCollapsedGroupKeys.Remove(key))
                    mCollapsedGroupKeys.Add(key);
                RefreshView();
            };
            view.GestureRecognizers.Add(tap);
            return view;
        }

        private View CreateItemView(object item)
        {
            var view = new ListViewItem(CreateFromTemplate(ItemTemplate, item) ?? new Label { Text = item?.ToString() })
            {
                BindingContext = item,
                BackgroundColor = SelectionMode != SelectionMode.None && SelectedItem != null && Equals(SelectedItem, item)
                    ? Color.LightBlue
                    : Color.Default
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                var args = new ItemTappedEventArgs(item);
                ItemTapped?.Invoke(this, args);
                if (SelectionMode == SelectionMode.SingleDeselect && Equals(SelectedItem, item))
                    SelectedItem = null;
                else if (SelectionMode != SelectionMode.None)
                    SelectedItem = item;
            };
            view.GestureRecognizers.Add(tap);
            return view;
        }

        private View CreateFromTemplate(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            return content as View ?? (content as ViewCell)?.View;
        }
    }
}
