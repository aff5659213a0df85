/*
 * Keeps VirtualItems in a list ordered by the supplied comparer and exposes it to WPF as a list
 * and as a collection view with a current item. Adds find their slot by binary search, positional
 * inserts are checked against their neighbours, and each add, remove and move raised through this
 * class adjusts CurrentPosition and fires CollectionChanged. The NoEvents variants change the list
 * silently and leave notification to RaiseItemAdded, RaiseItemRemoved or RaiseItemMoved, which the
 * caller must invoke with the matching index and item. Moving the current position skips level-0
 * items that are expanded. Filtering, sorting and grouping through the view are not offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class SortedVirtualCollectionView : 
        IList,
        IList<VirtualItem>,
        INotifyPropertyChanged,
        INotifyCollectionChanged,
        ICollectionView, IVirtualItemList, IVirtualItemCollection
    {
        /// <summary>
        /// One instance of each of these event args is reused for every raise.
        /// </summary>
        private static readonly NotifyCollectionChangedEventArgs collectionReset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        private static readonly PropertyChangedEventArgs culturePropertyChanged = new PropertyChangedEventArgs("Culture");
        private static readonly PropertyChangedEventArgs isCurrentBeforeFirstChanged = new PropertyChangedEventArgs("IsCurrentBeforeFirst");
        private static readonly PropertyChangedEventArgs isCurrentAfterLastChanged = new PropertyChangedEventArgs("IsCurrentAfterLast");
        /// <summary>
        /// Must stay sorted by comparer: AddNoEvents, IndexOf and Remove all locate items with
        /// BinarySearch and would misplace or miss items otherwise.
        /// </summary>
        internal List<VirtualItem> Items;
        private CultureInfo cultureInfo = CultureInfo.InvariantCulture;
        private const string CountString = "Count";
        protected const string IndexerName = "Item[]";
        private readonly IComparer<VirtualItem> comparer;
        /// <summary>
        /// Number of open DeferRefresh scopes; while above zero, changing the current item throws
        /// through ThrowIfDeferred.
        /// </summary>
        private int deferRefreshCount;
        /// <summary>
        /// Set to 1 only inside RaiseItemRemoved while a new current is chosen, so that
        /// MoveCurrentToIndex and CurrentItem accept positions in the numbering from before the
        /// removal.
        /// </summary>
        private int currentlyRemovingAdjustment;
        /// <summary>
        /// Entered while PropertyChanged and CollectionChanged handlers run and while the IList
        /// indexer runs; OnCollectionChanged throws through CheckReentrancy when it reports busy.
        /// </summary>
        private SimpleMonitor monitor = new SimpleMonitor();
        /// <summary>
        /// Set while CurrentChanged handlers run; during that time a further change of current is
        /// cancelled in OnCurrentChanging instead of being announced.
        /// </summary>
        private SortedVirtualCollectionView.CollectionViewSimpleMonitor currentChangedMonitor = new SortedVirtualCollectionView.CollectionViewSimpleMonitor();

        public SortedVirtualCollectionView(IComparer<VirtualItem> comparer, int capacity)
        {
            this.comparer = comparer;
            Items = new List<VirtualItem>(capacity);
        }

        /// <summary>
        /// Raised only from the non-generic IList indexer, with the index about to be read; the
        /// other indexers and the enumerator read Items directly.
        /// </summary>
        public event Action<int> ReadingItemAtIndex;

        object IList.this[int index]
        {
            get
            {
                using (monitor.Enter())
                {
                    ReadingItemAtIndex?.Invoke(index);

                    return Items[index];
                }
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        VirtualItem IList<VirtualItem>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        VirtualItem IVirtualItemList.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        internal VirtualItem this[int index]
        {
            get
            {
                return Items[index];
            }
        }

        public bool IsReadOnly => false;
        public bool IsFixedSize => false;
        private bool IsRefreshDeferred => deferRefreshCount > 0;
        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event CurrentChangingEventHandler CurrentChanging;
        public event EventHandler CurrentChanged;
        public int Count => Items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot { get; } = new object();
        /// <summary>
        /// -1 means before the first item; the Raise methods shift it so it keeps pointing at the
        /// same item when indices move.
        /// </summary>
        public int CurrentPosition { get; private set; } = -1;

        public int Add(object value)
        {
            return AddInternal((VirtualItem)value);
        }

        public void Add(VirtualItem item)
        {
            AddInternal(item);
        }

        internal int AddEx(VirtualItem item)
        {
            return AddInternal(item);
        }

        /// <summary>
        /// BinarySearch returns the complement of the insertion point when no equal item exists,
        /// e.g. -3 becomes slot 2. An item comparing equal to one already present is not added, and
        /// -1 is returned.
        /// </summary>
        public int AddNoEvents(VirtualItem item)
        {
            int index = Items.BinarySearch(item, comparer);
            if (index < 0)
            {
                index = ~index;
                Items.Insert(index, item);

                return index;
            }

            return -1;
        }

        internal void RaiseItemAdded(int index, VirtualItem item)
        {
            // An insert at or before current pushes the current item up one slot: current 4 with
            // an insert at 4 or at 2 becomes 5.
            if (index <= CurrentPosition)
            {
                CurrentPosition++;
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        private int AddInternal(VirtualItem item)
        {
            int index = AddNoEvents(item);
            if (index > -1)
            {
                RaiseItemAdded(index, item);
            }

            if (index < 0)
            {
                return -1;
            }

            return index;
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(object value)
        {
            return Contains((VirtualItem)value);
        }

        public bool Contains(VirtualItem item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(VirtualItem[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call adds one to the counter and returns a disposable that takes one off, so scopes
        /// nest and current stays fixed until all are disposed. Ending a scope raises no refresh.
        /// </summary>
        public IDisposable DeferRefresh()
        {
            deferRefreshCount++;
            return new RefreshDeferrer(delegate
            {
                deferRefreshCount--;
            });
        }

        /// <summary>
        /// Count is read again on every step, so the list can change between yields without the
        /// enumerator throwing.
        /// </summary>
        public IEnumerator<VirtualItem> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(object value)
        {
            return IndexOf((VirtualItem)value);
        }

        /// <summary>
        /// Binary search relies on the sort and may return the index of another entry that compares
        /// equal. A comparer failure arrives as InvalidOperationException from List.BinarySearch
        /// and is read as not found.
        /// </summary>
        public int IndexOf(VirtualItem item)
        {
            int index = -1;
            if (item != null)
            {
                try
                {
                    index = Items.BinarySearch(item, comparer);
                }
                catch (InvalidOperationException)
                {
                }
            }

            if (index < 0)
            {
                return -1;
            }

            return index;
        }

        /// <summary>
        /// A positional insert is accepted only where the item sorts strictly between its
        /// neighbours; otherwise CheckSort throws before the list changes.
        /// </summary>
        void IList.Insert(int index, object value)
        {
            CheckSort(index, (VirtualItem)value);

            InsertUnsafe(index, (VirtualItem)value);
        }

        void IList<VirtualItem>.Insert(int index, VirtualItem item)
        {
            CheckSort(index, item);

            InsertUnsafe(index, item);
        }

        /// <summary>
        /// No sort check: the caller must pass the slot where the item belongs, or later binary
        /// searches go wrong.
        /// </summary>
        internal void InsertUnsafe(int index, VirtualItem item)
        {
            InsertNoEvents(index, item);

            RaiseItemAdded(index, item);
        }

        internal void InsertNoEvents(int index, VirtualItem item)
        {
            Items.Insert(index, item);
        }

        /// <summary>
        /// Requires previous &lt; item &lt; next under the comparer, so an equal neighbour also
        /// throws. Example: with [a, c], inserting b at 1 passes, while at 0 it throws because a
        /// compares below b. An index outside 0..Count skips the check and is left to List.Insert,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        private void CheckSort(int index, VirtualItem item)
        {
            if (index >= 0 && index <= Items.Count)
            {
                if (index > 0 && comparer.Compare(Items[index - 1], item) >= 0)
                {
                    throw new InvalidOperationException("Inserting this item will compromise the sort");
                }
                if (index < Items.Count && comparer.Compare(Items[index], item) <= 0)
                {
                    throw new InvalidOperationException("Inserting this item will compromise the sort");
                }
            }
        }

        private void ThrowIfDeferred()
        {
            if (IsRefreshDeferred)
            {
                throw new Exception("Can't do this while CollectionView refresh is deferred.");
            }
        }

        /// <summary>
        /// Accepts -1 (before first) up to Count - 1, widened by one during a removal; a
        /// CurrentChanging handler can cancel. On success it sets the position and raises
        /// CurrentChanged and a CurrentItem change, even when the position is unchanged.
        /// </summary>
        private bool MoveCurrentToIndex(int i)
        {
            if (Items == null)
            {
                return false;
            }

            if (i < -1 || i >= Items.Count + currentlyRemovingAdjustment)
            {
                return false;
            }

            var e = new System.ComponentModel.CurrentChangingEventArgs();
            OnCurrentChanging(e);
            if (e.Cancel)
            {
                return false;
            }

            CurrentPosition = i;
            OnCurrentChanged();
            return true;
        }

        private void OnCurrentChanging(CurrentChangingEventArgs e)
        {
            ThrowIfDeferred();

            // While CurrentChanged handlers run, a nested change is cancelled if it can be and
            // CurrentChanging is not raised at all.
            if (currentChangedMonitor.Busy)
            {
                if (e.IsCancelable)
                {
                    e.Cancel = true;
                }

                return;
            }

            CurrentChanging?.Invoke(this, e);
        }

        private void OnCurrentChanged()
        {
            ThrowIfDeferred();

            // Enter fails when already inside, so a handler that moves current again does not get
            // CurrentChanged recursively; leaving the using block clears the flag. The CurrentItem
            // notification below is raised either way.
            if (CurrentChanged != null && currentChangedMonitor.Enter())
            {
                using (currentChangedMonitor)
                {
                    CurrentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            OnPropertyChanged("CurrentItem");
        }

        public bool MoveCurrentToPrevious()
        {
            int index = FindPreviousItem(CurrentPosition);
            return MoveCurrentToIndex(index);
        }

        /// <summary>
        /// An item that is not found gives -1, which moves current before the first item and still
        /// returns true.
        /// </summary>
        bool ICollectionView.MoveCurrentTo(object item)
        {
            ThrowIfDeferred();
            
            var index = IndexOf((VirtualItem)item);
            var result = MoveCurrentToPosition(index);

            return result;
        }

        bool ICollectionView.MoveCurrentToFirst()
        {
            ThrowIfDeferred();

            return MoveCurrentToFirst();
        }

        bool ICollectionView.MoveCurrentToLast()
        {
            ThrowIfDeferred();

            return MoveCurrentToLast();
        }

        /// <summary>
        /// No deferral check here, but once the index is in range OnCurrentChanging throws while a
        /// refresh is deferred.
        /// </summary>
        bool ICollectionView.MoveCurrentToNext()
        {
            return MoveCurrentToNext();
        }

        bool ICollectionView.MoveCurrentToPosition(int position)
        {
            return MoveCurrentToPosition(position);
        }

        bool ICollectionView.MoveCurrentToPrevious()
        {
            ThrowIfDeferred();

            return MoveCurrentToPrevious();
        }

        public bool MoveCurrentTo(VirtualItem item)
        {
            // Compared by reference with CurrentItem: choosing the item that is already current
            // returns true without any event.
            return item == CurrentItem || MoveCurrentToIndex(IndexOf(item));
        }

        public bool MoveCurrentToPosition(int index)
        {
                return MoveCurrentToIndex(index);
        }

        public bool MoveCurrentToFirst()
        {
            int index = FindNextItem(-1);
            return MoveCurrentToIndex(index);
        }

        /// <summary>
        /// Unlike First and Next, this takes the last slot without skipping expanded level-0 items;
        /// on an empty list the -1 moves current before first.
        /// </summary>
        public bool MoveCurrentToLast()
        {
            return MoveCurrentToIndex(Items.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            int index = FindNextItem(CurrentPosition);
            return MoveCurrentToIndex(index);
        }

        /// <summary>
        /// Scans down from the slot before currentIndex for a selectable item; if none is found it
        /// still returns the starting slot, which may be an expanded level-0 item. From position 0
        /// or -1 the scan starts at 0. Example: current 3, slots 2 and 1 expanded level-0 items,
        /// slot 0 selectable gives 0.
        /// </summary>
        internal int FindPreviousItem(int currentIndex)
        {
            int index = Math.Max(0, currentIndex - 1);

            for (int i = index; i >= 0; i--)
            {
                if (CanAdvanceToIndex(i))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Starts one past currentIndex, clamped to the last slot, and returns the first selectable
        /// slot from there; if none, it returns the start. Example: Count 5 and current 4 clamp to
        /// 4, so Next stays on 4. An empty list gives -1.
        /// </summary>
        internal int FindNextItem(int currentIndex)
        {
            int index = Math.Min(Items.Count - 1, currentIndex + 1);

            if (index >= 0)
            {
                for (int i = index; i < Items.Count; i++)
                {
                    if (CanAdvanceToIndex(i))
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Any item below level 0 is selectable; a level-0 item only while IsExpanded is false.
        /// </summary>
        private bool CanAdvanceToIndex(int index)
        {
            var item = this[index];
            return item.Level != 0 || (item.Level == 0 && item.IsExpanded == false);
        }

        /// <summary>
        /// Negative results are the complement of the insertion point, as with List.BinarySearch.
        /// </summary>
        public int BinarySearch(VirtualItem item)
        {
            return Items.BinarySearch(item, comparer);
        }

        public bool IsCurrentAfterLast => Items.Count == 0 || CurrentPosition >= Items.Count;

        public bool IsCurrentBeforeFirst => Items.Count == 0 || CurrentPosition < 0;

        /// <summary>
        /// Null throws; a different culture raises PropertyChanged for Culture. The value is only
        /// stored and reported, and the ordering here does not use it.
        /// </summary>
        CultureInfo ICollectionView.Culture
        {
            get
            {
                return cultureInfo;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (cultureInfo != value)
                {
                    cultureInfo = value;
                    OnPropertyChanged(culturePropertyChanged);
                }
            }
        }

        public IEnumerable SourceCollection => Items;

        /// <summary>
        /// The view cannot filter, sort or group: these members report false or null, and the
        /// Filter setter throws.
        /// </summary>
        public Predicate<object> Filter
        {
            get
            {
                return null;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public bool CanFilter => false;

        public SortDescriptionCollection SortDescriptions => null;

        public bool CanSort => false;

        public bool CanGroup => false;

        public ObservableCollection<GroupDescription> GroupDescriptions => null;

        public ReadOnlyObservableCollection<object> Groups => null;

        public bool IsEmpty => Items.Count == 0;

        object ICollectionView.CurrentItem => CurrentItem;

        int ICollectionView.CurrentPosition => CurrentPosition;

        /// <summary>
        /// During a removal CurrentPosition is one above the real slot, so the adjustment is
        /// subtracted before reading; a position out of range gives null.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                if (CurrentPosition <= -1 || CurrentPosition - currentlyRemovingAdjustment >= Items.Count)
                {
                    return null;
                }

                return Items[CurrentPosition - currentlyRemovingAdjustment];
            }
            set { MoveCurrentTo((VirtualItem)value); }
        }

        /// <summary>
        /// Handlers run while monitor is entered, so one that adds or removes items makes
        /// OnCollectionChanged throw.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            using (monitor.Enter())
            {
                PropertyChanged?.Invoke(this, e);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void CheckReentrancy()
        {
            if (monitor.Busy)
            {
                throw new InvalidOperationException("CheckReentrancy failed.");
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CheckReentrancy();

            using (monitor.Enter())
            {
                CollectionChanged?.Invoke(this, e);
            }
        }

        private void OnCollectionReset()
        {
            OnCollectionChanged(collectionReset);
        }

        /// <summary>
        /// Only announces a Reset; the list is already ordered and nothing is recomputed.
        /// </summary>
        public void Refresh()
        {
            OnCollectionReset();
        }

        public void RemoveAt(int index)
        {
            RemoveAtInternal(index);
        }

        /// <summary>
        /// Call after the item has left Items. If it was current, a new current is picked on the
        /// shortened list and, when it falls at or past the gap, shifted up by one to match the old
        /// numbering while the adjustment is 1. Example: current 3 removed, the item that moved
        /// from 4 to 3 is selectable, so newCurrent 3 becomes 4, CurrentItem reads Items[3], and
        /// the decrement below brings CurrentPosition back to 3.
        /// </summary>
        internal void RaiseItemRemoved(int index, VirtualItem item)
        {
            if (index == CurrentPosition)
            {
                try
                {
                    int newCurrent = CalculateNewCurrentWhenCurrentIsRemoved(index, item);
                    if (newCurrent >= index)
                    {
                        currentlyRemovingAdjustment = 1;
                        newCurrent += currentlyRemovingAdjustment;
                    }

                    MoveCurrentToPosition(newCurrent);
                }
                finally
                {
                    currentlyRemovingAdjustment = 0;
                }
            }

            // A removal at or before current shifts current down by one, which also finishes the
            // adjustment above.
            if (index <= CurrentPosition)
            {
                CurrentPosition--;
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        /// <summary>
        /// Prefers the first selectable slot at or after the gap, then the nearest selectable slot
        /// before it, then slot 0; on an empty list it returns -1 so current goes before first.
        /// Subclasses can override the choice.
        /// </summary>
        protected virtual int CalculateNewCurrentWhenCurrentIsRemoved(int index, VirtualItem item)
        {
            int newCurrent = -1;
            if (Items.Count > 0)
            {
                for (int i = index; i < Items.Count; i++)
                {
                    if (CanAdvanceToIndex(i))
                    {
                        newCurrent = i;
                        break;
                    }
                }

                if (newCurrent == -1)
                {
                    for (int i = Math.Max(index - 1, 0); i >= 0; i--)
                    {
                        if (CanAdvanceToIndex(i))
                        {
                            newCurrent = i;
                            break;
                        }
                    }

                    if (newCurrent == -1 && Items.Count > 0)
                    {
                        newCurrent = 0;
                    }
                }
            }
            return newCurrent;
        }

        /// <summary>
        /// Call after the list has been reordered. A move that stays wholly before or after current
        /// leaves it alone; otherwise current follows the moved item or shifts by one. Example:
        /// current 5 with a move from 2 to 7 slides the current item to 4; a move from 7 to 2
        /// raises it to 6.
        /// </summary>
        internal void RaiseItemMoved(int oldIndex, int newIndex, VirtualItem item)
        {
            bool bothBeforeCurrent = oldIndex < CurrentPosition && newIndex < CurrentPosition;
            bool bothAfterCurrent = oldIndex > CurrentPosition && newIndex > CurrentPosition;

            if (!bothBeforeCurrent && !bothAfterCurrent)
            {
                if (oldIndex < CurrentPosition)
                {
                    CurrentPosition--;
                }
                else if (oldIndex == CurrentPosition)
                {
                    CurrentPosition = newIndex;
                }
                else if (Count == 1)
                {
                    CurrentPosition = -1;
                }
                else
                {
                    CurrentPosition++;
                }
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }

        /// <summary>
        /// A negative index, such as a failed BinarySearch from Remove, removes nothing and returns
        /// false; an index at or past Count throws.
        /// </summary>
        private bool RemoveAtInternal(int index)
        {
            bool isRemoved = false;
            if (index >= 0)
            {
                var item = Items[index];

                Items.RemoveAt(index);
                isRemoved = true;

                RaiseItemRemoved(index, item);
            }

            return isRemoved;
        }

        /// <summary>
        /// Leaves CurrentPosition and listeners untouched; pair it with RaiseItemRemoved using the
        /// same index and item.
        /// </summary>
        public bool RemoveAtNoEvents(int index)
        {
            bool isRemoved = false;
            if (index >= 0)
            {
                var item = Items[index];

                Items.RemoveAt(index);
                isRemoved = true;
            }

            return isRemoved;
        }

        public void Remove(object value)
        {
            RemoveItemInternal((VirtualItem)value);
        }

        public bool Remove(VirtualItem item)
        {
            return RemoveItemInternal(item);
        }

        /// <summary>
        /// Located by binary search, so whichever entry compares equal to the item is the one
        /// removed.
        /// </summary>
        private bool RemoveItemInternal(VirtualItem item)
        {
            {
                int index = Items.BinarySearch(item, comparer);
                return RemoveAtInternal(index);
            }
        }

        IEnumerator<VirtualItem> IEnumerable<VirtualItem>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Runs the given action each time it is disposed.
        /// </summary>
        private class RefreshDeferrer : IDisposable
        {
            private readonly Action action;

            public RefreshDeferrer(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// A flag with no counting: Enter succeeds only when not already entered, and Dispose
        /// clears it.
        /// </summary>
        private class CollectionViewSimpleMonitor : IDisposable
        {
            private bool _entered;

            public bool Enter()
            {
                if (_entered)
                {
                    return false;
                }

                _entered = true;
                return true;
            }

            public void Dispose()
            {
                _entered = false;
                GC.SuppressFinalize(this);
            }

            public bool Busy => _entered;
        }

        /// <summary>
        /// Reads Items directly, so no ReadingItemAtIndex is raised for these slots.
        /// </summary>
        internal IEnumerable<VirtualItem> GetRange(int start, int count)
        {
            for (int i = start; i <= start + count; i++)
            {
                yield return Items[i];
            }
        }

        bool IVirtualItemCollection.Remove(VirtualItem virtualItem)
        {
            return Remove(virtualItem);
        }
    }
}
