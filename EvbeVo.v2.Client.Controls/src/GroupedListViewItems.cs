using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// The group header's view of a group, so header templates can bind Key without the item type.
    /// </summary>
    public interface IGroupedListViewItems
    {
        string Key { get; }
    }

    /// <summary>
    /// One group of a grouped ListView: the items under their header Key.
    /// </summary>
    public class GroupedListViewItems<T> : ObservableCollection<T>, IGroupedListViewItems
    {
        public GroupedListViewItems(string key)
        {
            Key = key;
        }

        public GroupedListViewItems(string key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
