/*
 * Exposes a stack layout as an ICollection<View> by forwarding every member to its Children list,
 * so adding, removing, counting, searching and enumerating act directly on the laid-out child
 * views. For example, layout.Add(view) appends the view to Children, and it is then laid out like
 * any other child.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    public class TALNOFENStackLayout : StackLayout, ICollection<View>
    {
        public int Count => Children.Count;

        public bool IsReadOnly => Children.IsReadOnly;

        public void Add(View item)
        {
            Children.Add(item);
        }

        public void Clear()
        {
            Children.Clear();
        }

        public bool Contains(View item)
        {
            return Children.Contains(item);
        }

        public void CopyTo(View[] array, int arrayIndex)
        {
            Children.CopyTo(array, arrayIndex);
        }

        public IEnumerator<View> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        public bool Remove(View item)
        {
            return Children.Remove(item);
        }

        /// <summary>
        /// The non-generic enumerator is the same Children enumerator, so both forms see the same
        /// order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Children.GetEnumerator();
        }
    }
}
