// Stand-in for Syncfusion.SfTreeView.XForms: a plain tree view. Root nodes come from ItemsSource,
// child nodes from each item's ChildPropertyName collection, or from the LoadOnDemandCommand when
// the node is expanded. The visible nodes show as rows through ItemTemplate, indented by level; a
// tap selects the node's item and, with ExpandActionTarget Node, expands or collapses it.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.SfTreeView.XForms;
using Syncfusion.TreeView.Engine;
using Xamarin.Forms;
using SelectionMode = Syncfusion.SfTreeView.XForms.SelectionMode;

namespace Syncfusion.XForms.TreeView
{
    public class SfTreeView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ChildPropertyNameProperty =
            BindableProperty.Create(nameof(ChildPropertyName), typeof(string), typeof(SfTreeView), null, propertyChanged: (b, o, n) => ((SfTreeView)b).ResetTreeViewItems(null));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfTreeView), null, propertyChanged: (b, o, n) => ((SfTreeView)b).RefreshView());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfTreeView), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfTreeView)b).RefreshView());

        public static readonly BindableProperty CurrentItemProperty =
            BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(SfTreeView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfTreeView), SelectionMode.Single);

        public static readonly BindableProperty ExpandActionTargetProperty =
            BindableProperty.Create(nameof(ExpandActionTarget), typeof(ExpandActionTarget), typeof(SfTreeView), ExpandActionTarget.Expander);

        /// <summary>
        /// NotificationSubscriptionMode is read only when a node is created, and only its
        /// PropertyChange value has any effect here. Child collections are watched whatever the
        /// mode, whereas Syncfusion follows child collection changes only when the mode asks for
        /// CollectionChange.
        /// </summary>
        public static readonly BindableProperty NotificationSubscriptionModeProperty =
            BindableProperty.Create(nameof(NotificationSubscriptionMode), typeof(NotificationSubscriptionMode), typeof(SfTreeView), NotificationSubscriptionMode.None);

        /// <summary>
        /// FullRowSelect is never read in this stub. A selected row is always coloured across its
        /// indent and expander, while Syncfusion does that only when FullRowSelect is true.
        /// </summary>
        public static readonly BindableProperty FullRowSelectProperty =
            BindableProperty.Create(nameof(FullRowSelect), typeof(bool), typeof(SfTreeView), false);

        /// <summary>
        /// IsScrollBarVisible is never read, so setting it to false does not hide the scroll bar as
        /// it does in Syncfusion.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty =
            BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfTreeView), true);

        public static readonly BindableProperty ItemHeightProperty =
            BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(SfTreeView), -1d, propertyChanged: (b, o, n) => ((SfTreeView)b).RefreshView());

        public static readonly BindableProperty SelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfTreeView), Color.LightBlue);

        public static readonly BindableProperty LoadOnDemandCommandProperty =
            BindableProperty.Create(nameof(LoadOnDemandCommand), typeof(ICommand), typeof(SfTreeView), null);

        /// <summary>
        /// HoldCommand is stored but never executed in this stub, whereas Syncfusion runs it when a
        /// row is long-pressed.
        /// </summary>
        public static readonly BindableProperty HoldCommandProperty =
            BindableProperty.Create(nameof(HoldCommand), typeof(ICommand), typeof(SfTreeView), null);

        private readonly StackLayout mRows = new StackLayout { Spacing = 0 };
        private readonly ScrollView mScrollView = new ScrollView();

        public SfTreeView()
        {
            Nodes = new ObservableCollection<TreeViewNode>();
            mScrollView.Content = mRows;
            Content = mScrollView;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string ChildPropertyName
        {
            get => (string)GetValue(ChildPropertyNameProperty);
            set => SetValue(ChildPropertyNameProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ExpandActionTarget ExpandActionTarget
        {
            get => (ExpandActionTarget)GetValue(ExpandActionTargetProperty);
            set => SetValue(ExpandActionTargetProperty, value);
        }

        public NotificationSubscriptionMode NotificationSubscriptionMode
        {
            get => (NotificationSubscriptionMode)GetValue(NotificationSubscriptionModeProperty);
            set => SetValue(NotificationSubscriptionModeProperty, value);
        }

        public bool FullRowSelect
        {
            get => (bool)GetValue(FullRowSelectProperty);
            set => SetValue(FullRowSelectProperty, value);
        }

        public bool IsScrollBarVisible
        {
            get => (bool)GetValue(IsScrollBarVisibleProperty);
            set => SetValue(IsScrollBarVisibleProperty, value);
        }

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public Color SelectionBackgroundColor
        {
            get => (Color)GetValue(SelectionBackgroundColorProperty);
            set => SetValue(SelectionBackgroundColorProperty, value);
        }

        /// <summary>Asked with a node whether it has children to load (CanExecute), and told to load them (Execute).</summary>
        public ICommand LoadOnDemandCommand
        {
            get => (ICommand)GetValue(LoadOnDemandCommandProperty);
            set => SetValue(LoadOnDemandCommandProperty, value);
        }

        public ICommand HoldCommand
        {
            get => (ICommand)GetValue(HoldCommandProperty);
            set => SetValue(HoldCommandProperty, value);
        }

        /// <summary>The root nodes.</summary>
        public ObservableCollection<TreeViewNode> Nodes { get; }

        /// <summary>Expands the node, loading its children first through LoadOnDemandCommand when it has none.</summary>
        public void ExpandNode(TreeViewNode node)
        {
            if (node.ChildNodes.Count == 0 && LoadOnDemandCommand?.CanExecute(node) == true)
                LoadOnDemandCommand.Execute(node);
            else
                node.IsExpanded = true;
        }

        /// <summary>Expands the node's parents and scrolls its row into view.</summary>
        public void BringIntoView(object item, bool disableAnimation, bool canScrollToCenter, ScrollToPosition scrollToPosition)
        {
            var node = item as TreeViewNode ?? AllNodes().FirstOrDefault(x => Equals(x.Content, item));
            if (node == null)
                return;

            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                parent.IsExpanded = true;
            RefreshView();

            var row = mRows.Children.FirstOrDefault(x => x.BindingContext == node.Content);
            if (row != null)
                mScrollView.ScrollToAsync(row, scrollToPosition, !disableAnimation);
        }

        /// <summary>Shows the visible nodes again.</summary>
        public void RefreshView()
        {
            mRows.Children.Clear();
            foreach (var node in Nodes)
                AddRows(node);
        }

        /// <summary>Builds the nodes again from ItemsSource (or from the given items).</summary>
        public void ResetTreeViewItems(object items)
        {
            foreach (var node in AllNodes())
                Unsubscribe(node);
            Nodes.Clear();

            var source = items as IEnumerable ?? ItemsSource;
            if (source != null)
            {
                foreach (var item in source)
                    Nodes.Add(CreateNode(item, null));
            }
            RefreshView();
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = (SfTreeView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= treeView.OnRootCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += treeView.OnRootCollectionChanged;
            treeView.ResetTreeViewItems(null);
        }

        private void OnRootCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the root collection rebuilds every node from scratch, so all nodes
            // come back collapsed. Syncfusion adds or removes only the changed nodes and keeps the
            // expansion of the rest.
            ResetTreeViewItems(null);
        }

        private TreeViewNode CreateNode(object item, TreeViewNode parent)
        {
            var node = new TreeViewNode { Content = item };
            if (parent != null)
                parent.ChildNodes.Add(node);

            if (ChildPropertyName != null && item?.GetType().GetProperty(ChildPropertyName)?.GetValue(item) is IEnumerable children)
            {
                foreach (var child in children)
                    CreateNode(child, node);
                if (children is INotifyCollectionChanged childCollection)
                    childCollection.CollectionChanged += (s, e) => OnChildCollectionChanged(node, (IEnumerable)s);
            }

            node.PropertyChanged += OnNodePropertyChanged;
            if (NotificationSubscriptionMode == NotificationSubscriptionMode.PropertyChange && item is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += OnItemPropertyChanged;
            return node;
        }

        private void OnChildCollectionChanged(TreeViewNode node, IEnumerable children)
        {
            foreach (var child in node.ChildNodes.ToList())
                Unsubscribe(child);
            node.ChildNodes.Clear();
            foreach (var child in children)
                CreateNode(child, node);
            RefreshView();
        }

        private void Unsubscribe(TreeViewNode node)
        {
            node.PropertyChanged -= OnNodePropertyChanged;
            if (node.Content is INotifyPropertyChanged notifying)
                notifying.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TreeViewNode.IsExpanded) || e.PropertyName == nameof(TreeViewNode.ChildNodes))
                RefreshView();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ChildPropertyName)
                ResetTreeViewItems(null);
        }

        private System.Collections.Generic.IEnumerable<TreeViewNode> AllNodes()
        {
            var stack = new System.Collections.Generic.Stack<TreeViewNode>(Nodes);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                foreach (var child in node.ChildNodes)
                    stack.Push(child);
            }
        }

        private void AddRows(TreeViewNode node)
        {
            mRows.Children.Add(CreateRow(node));
            if (!node.IsExpanded)
                return;
            foreach (var child in node.ChildNodes)
                AddRows(child);
        }

        private View CreateRow(TreeViewNode node)
        {
            var content = ItemTemplate?.CreateContent() as View ?? new Label { Text = node.Content?.ToString() };
            content.BindingContext = node.Content;

            var expander = new Label
            {
                Text = node.ChildNodes.Count > 0 || LoadOnDemandCommand?.CanExecute(node) == true ? (node.IsExpanded ? "▾" : "▸") : " ",
                WidthRequest = 20,
                VerticalTextAlignment = TextAlignment.Center
            };
            var expanderTap = new TapGestureRecognizer();
            expanderTap.Tapped += (s, e) => ToggleNode(node);
            expander.GestureRecognizers.Add(expanderTap);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(node.Level * 20, 0, 0, 0),
                BindingContext = node.Content,
                BackgroundColor = SelectionMode != SelectionMode.None && SelectedItem != null && Equals(SelectedItem, node.Content)
                    ? SelectionBackgroundColor
                    : Color.Default
            };
            if (ItemHeight > 0)
                row.HeightRequest = ItemHeight;
            content.HorizontalOptions = LayoutOptions.FillAndExpand;
            row.Children.Add(expander);
            row.Children.Add(content);

            var rowTap = new TapGestureRecognizer();
            rowTap.Tapped += (s, e) => OnNodeTapped(node);
            row.GestureRecognizers.Add(rowTap);
            return row;
        }

        private void ToggleNode(TreeViewNode node)
        {
            if (node.IsExpanded)
                node.IsExpanded = false;
            else
                ExpandNode(node);
        }

        private void OnNodeTapped(TreeViewNode node)
        {
            CurrentItem = node.Content;
            if (SelectionMode == SelectionMode.SingleDeselect && Equals(SelectedItem, node.Content))
                SelectedItem = null;
            else if (SelectionMode != SelectionMode.None)
                SelectedItem = node.Content;

            if (ExpandActionTarget == ExpandActionTarget.Node)
                ToggleNode(node);
        }
    }
}
