using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace EvbeVo.v2.Client.Extensions.Collections
{
    /// <summary>
    /// ObservableCollection that may be filled from a background task: its change events are raised
    /// on the synchronization context (the UI thread) it was created on.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext mSynchronizationContext = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// count is the number of items in list, as the caller already knows it.
        /// </summary>
        public AsyncObservableCollection(IEnumerable<T> list, int count)
            : base(new List<T>(count))
        {
            foreach (var item in list)
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// Adds all items with one Reset notification instead of one per item.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            Refresh();
        }

        /// <summary>
        /// Tells the bound views to read the whole collection again.
        /// </summary>
        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (mSynchronizationContext == null || SynchronizationContext.Current == mSynchronizationContext)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                mSynchronizationContext.Send(_ => base.OnCollectionChanged(e), null);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (mSynchronizationContext == null || SynchronizationContext.Current == mSynchronizationContext)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                mSynchronizationContext.Send(_ => base.OnPropertyChanged(e), null);
            }
        }
    }
}
