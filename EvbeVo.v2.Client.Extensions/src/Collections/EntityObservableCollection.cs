using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Extensions.Collections
{
    /// <summary>
    /// ObservableCollection of entities that also reports a change inside an entity: when a
    /// property of an item changes, the item is announced as replaced so bound lists redraw it.
    /// </summary>
    public class EntityObservableCollection<T> : ObservableCollection<T> where T : PdaEntity
    {
        public EntityObservableCollection()
        {
        }

        public EntityObservableCollection(IEnumerable<T> list)
            : base(list)
        {
            foreach (var item in Items)
            {
                item.PropertyChanged += ItemPropertyChanged;
            }
        }

        /// <summary>
        /// The entity with this id (the stored id, compared without regard to case); null when
        /// there is none.
        /// </summary>
        public T this[string id] => Items.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));

        public T this[Guid? id] => id.HasValue ? this[id.Value.ToString()] : null;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.PropertyChanged += ItemPropertyChanged;
        }

        protected override void SetItem(int index, T item)
        {
            Items[index].PropertyChanged -= ItemPropertyChanged;
            base.SetItem(index, item);
            item.PropertyChanged += ItemPropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            Items[index].PropertyChanged -= ItemPropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in Items)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;
            var index = IndexOf(item);
            if (index >= 0)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, index));
            }
        }
    }
}
