/*
 * Holds VirtualItems in a list kept in the comparer's order and finds them by binary search, so
 * every lookup assumes the list passed in is already sorted by that comparer. The list is stored
 * as given, not copied. Each mutating call that succeeds raises CountChanged once, after the
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class SortedVirtualItemCollection : IVirtualItemList
    {
        public event EventHandler<EventArgs> CountChanged;

        readonly List<VirtualItem> items;
        readonly IComparer<VirtualItem> comparer;

        internal SortedVirtualItemCollection(List<VirtualItem> items, IComparer<VirtualItem> comparer)
        {
            this.items = items;
            this.comparer = comparer;
        }

        /// <summary>
        /// Returns the index, or the bitwise complement of the insertion point when no item
        /// compares equal.
        /// </summary>
        public int BinarySearch(VirtualItem item)
        {
            return items.BinarySearch(item, comparer);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);

            CountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns false and raises nothing when no item compares equal.
        /// </summary>
        public bool Remove(VirtualItem item)
        {
            bool result = false;
            int index = BinarySearch(item);
            if (index >= 0)
            {
                result = true;
                items.RemoveAt(index);

                CountChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// Only the upper end is checked. With 4 items, startIndex 2 and count 3 give 4, which is
        /// &gt;= 4, so it throws before anything is removed. Items are removed from the back and
        /// CountChanged fires once for the whole range.
        /// </summary>
        public void RemoveRange(int startIndex, int count)
        {
            if (startIndex + count - 1 >= items.Count)
            {
                throw new InvalidOperationException();
            }

            for (int i = startIndex + count - 1; i >= startIndex; i--)
            {
                items.RemoveAt(i);
            }

            CountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the index where the item was inserted. A search result of -3 becomes slot 2.
        /// When an item comparing equal already exists, it returns -1 and inserts nothing.
        /// </summary>
        public int Add(VirtualItem newItem)
        {
            int index = items.BinarySearch(newItem, comparer);
            if (index < 0)
            {
                index = ~index;
                items.Insert(index, newItem);
                CountChanged?.Invoke(this, EventArgs.Empty);
                return index;
            }

            return -1;
        }

        /// <summary>
        /// Both a null item and an absent item yield -1.
        /// </summary>
        public int IndexOf(VirtualItem item)
        {
            int index = -1;

            if (item != null)
            {
                index = items.BinarySearch(item, comparer);
            }

            if (index < 0)
            {
                return -1;
            }

            return index;
        }

        public IEnumerator<VirtualItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public VirtualItem this[int index] => items[index];

        public int Count => items.Count;
    }
}
