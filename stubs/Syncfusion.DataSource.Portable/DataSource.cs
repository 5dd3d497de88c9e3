// Stand-in for Syncfusion.DataSource.Portable: shapes a source collection for a list view. The items
// that pass Filter are sorted by the SortDescriptors (property paths such as "Afspraak.DatumVan") and
// grouped by the GroupDescriptors; DisplayItems then holds each group (a GroupResult) followed by its
// items. The shape follows changes of the source collection and, with LiveDataUpdateMode
// AllowDataShaping, changes of the items' properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    public enum LiveDataUpdateMode
    {
        Default,
        AllowDataShaping
    }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }

        public ListSortDirection Direction { get; set; }
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        /// <summary>Gives the group key of an item; without it the key is the value at PropertyName.</summary>
        public Func<object, object> KeySelector { get; set; }
    }

    /// <summary>One group of the shaped items.</summary>
    public class GroupResult
    {
        public object Key { get; internal set; }

        public IList<object> Items { get; internal set; }

        public int Count => Items.Count;

        public bool IsExpanded { get; set; } = true;
    }

    public class DataSource
    {
        private IEnumerable mSource;
        private Predicate<object> mFilter;
        private readonly List<INotifyPropertyChanged> mWatchedItems = new List<INotifyPropertyChanged>();

        public DataSource()
        {
            SortDescriptors = new ObservableCollection<SortDescriptor>();
            GroupDescriptors = new ObservableCollection<GroupDescriptor>();
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public LiveDataUpdateMode LiveDataUpdateMode { get; set; }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; }

        /// <summary>Items for which it returns false are left out; applied on RefreshFilter.</summary>
        public Predicate<object> Filter
        {
            get => mFilter;
            set => mFilter = value;
        }

        public IEnumerable Source
        {
            get => mSource;
            set
            {
                if (mSource is INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= OnSourceCollectionChanged;
                mSource = value;
                if (mSource is INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += OnSourceCollectionChanged;
                Refresh();
            }
        }

        /// <summary>The shaped items: GroupResults and items, in display order.</summary>
        public IList<object> DisplayItems { get; private set; } = new List<object>();

        /// <summary>Raised after DisplayItems changed.</summary>
        public event EventHandler DisplayItemsChanged;

        public void RefreshFilter()
        {
            Refresh();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            foreach (var watched in mWatchedItems)
                watched.PropertyChanged -= OnItemPropertyChanged;
            mWatchedItems.Clear();

            var items = mSource?.Cast<object>().ToList() ?? new List<object>();
            if (LiveDataUpdateMode == LiveDataUpdateMode.AllowDataShaping)
            {
                foreach (var notifying in items.OfType<INotifyPropertyChanged>())
                {
                    notifying.PropertyChanged += OnItemPropertyChanged;
                    mWatchedItems.Add(notifying);
                }
            }

            IEnumerable<object> shaped = mFilter == null ? items : items.Where(x => mFilter(x));
            IOrderedEnumerable<object> ordered = null;
            foreach (var sort in SortDescriptors)
            {
                Func<object, object> key = x => GetPathValue(x, sort.PropertyName);
                var descending = sort.Direction == ListSortDirection.Descending;
                ordered = ordered == null
                    ? (descending ? shaped.OrderByDescending(key, ValueComparer.Instance) : shaped.OrderBy(key, ValueComparer.Instance))
                    : (descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            var sorted = (ordered ?? shaped).ToList();

            var displayItems = new List<object>();
            if (GroupDescriptors.Count == 0)
                displayItems.AddRange(sorted);
            else
                AddGroups(sorted, 0, displayItems);

            // Groups are built anew each time: a group counts as unchanged when its key is.
            var changed = !displayItems.Select(ShapeToken).SequenceEqual(DisplayItems.Select(ShapeToken));
            DisplayItems = displayItems;
            if (changed)
                DisplayItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddGroups(List<object> items, int level, List<object> displayItems)
        {
            var descriptor = GroupDescriptors[level];
            Func<object, object> key = descriptor.KeySelector ?? (x => GetPathValue(x, descriptor.PropertyName));
            foreach (var grouping in items.GroupBy(key).OrderBy(g => g.Key, ValueComparer.Instance))
            {
                var group = new GroupResult { Key = grouping.Key, Items = grouping.ToList() };
                displayItems.Add(group);
                if (level + 1 < GroupDescriptors.Count)
                    AddGroups(group.Items.ToList(), level + 1, displayItems);
                else
                    displayItems.AddRange(group.Items);
            }
        }

        private static object ShapeToken(object displayItem)
        {
            return displayItem is GroupResult group ? Tuple.Create("group", group.Key) : displayItem;
        }

        private static object GetPathValue(object item, string path)
        {
            var value = item;
            foreach (var name in (path ?? string.Empty).Split('.'))
            {
                if (value == null)
                    return null;
                value = value.GetType().GetProperty(name)?.GetValue(value);
            }
            return value;
        }

        /// <summary>Orders nulls first and compares values of one type by their own ordering.</summary>
        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null) return y == null ? 0 : -1;
                if (y == null) return 1;
                if (x is string xs && y is string ys) return string.Compare(xs, ys, StringComparison.CurrentCulture);
                if (x is IComparable comparable && x.GetType() == y.GetType()) return comparable.CompareTo(y);
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }
    }
}
