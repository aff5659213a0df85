/*
 * Presents a grouped list of items and group rows as a read-only ICollectionView with a movable
 * current position. The ObservableCollectionWithGroups built in the constructor owns the rows and
 * reports each insertion, removal and move through the three callbacks passed in GroupContext.
 * Those callbacks shift CurrentPosition so that the same row stays current, then raise
 * CollectionChanged. MoveCurrentToFirst, Next and Previous skip rows that are expanded groups, so
 * they land on items and collapsed groups. Filter, sort and group descriptions are not supported,
 * and while a DeferRefresh handle is undisposed, any move that reaches the change events throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public class GroupCollectionView<TItem, TGroup> : IGroupCollectionView<TItem, TGroup>, ISupportItemUpdates<TItem>
        where TItem : class
        where TGroup : IGroup<TItem>, TItem
    {
        public object SyncRoot { get; } = new object();

        public event CurrentChangingEventHandler CurrentChanging;
        public event EventHandler CurrentChanged;

        private const string CountString = "Count";
        protected const string IndexerName = "Item[]";
        private static readonly NotifyCollectionChangedEventArgs collectionReset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        private static readonly PropertyChangedEventArgs culturePropertyChanged = new PropertyChangedEventArgs("Culture");
        private static readonly PropertyChangedEventArgs isCurrentBeforeFirstChanged = new PropertyChangedEventArgs("IsCurrentBeforeFirst");
        private static readonly PropertyChangedEventArgs isCurrentAfterLastChanged = new PropertyChangedEventArgs("IsCurrentAfterLast");
        /// <summary>
        /// Number of DeferRefresh handles not yet disposed; any value above zero makes
        /// ThrowIfDeferred throw.
        /// </summary>
        private int deferRefreshCount;
        private CultureInfo cultureInfo;
        private ObservableCollectionWithGroups<TItem, TGroup> list;
        /// <summary>
        /// Zero except inside the forward search of OnItemRemoved, where it is 1. While it is set,
        /// CurrentItem reads the row one below CurrentPosition, and MoveCurrentToIndex accepts an
        /// index one past the last row.
        /// </summary>
        private int currentlyRemovingAdjustment;

        public GroupCollectionView(
            List<TItem> sortedList,
            IComparer<TItem> comparer,
            IGrouping<TGroup, TItem> grouping)
        {
            // The three callbacks are how the list reports each row it inserts, removes or moves,
            // by index, so that CurrentPosition and CollectionChanged stay in step with it.
            this.list = new ObservableCollectionWithGroups<TItem, TGroup>(sortedList, comparer,
                new GroupContext<TItem, TGroup>(grouping, OnItemAdded, OnItemRemoved, OnItemMoved));
        }

        private void OnItemAdded(int index, TItem item)
        {
            // An insert at or above the current row pushes it down one place: with current 3, an
            // insert at 2 makes it 4, so the same item stays current.
            if (index <= this.CurrentPosition)
            {
                this.CurrentPosition++;
            }

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        private void OnItemRemoved(int index, TItem item)
        {
            // When the current row itself is removed, a replacement is chosen: first the nearest
            // row at or after index that is not an expanded group, else the nearest such row
            // before it, else row 0, else -1 for an empty list.
            if (index == this.CurrentPosition)
            {
                try
                {
                    int findIndex = -1;

                    if (this.list.Count == 0)
                    {
                        findIndex = -1;
                    }
                    else
                    {
                        for (int x = index; x < this.list.Count; x++)
                        {
                            if (this.IsNotExpandedGroup(x))
                            {
                                this.currentlyRemovingAdjustment = 1;
                                // Raised with the adjustment so that CurrentItem still reads row
                                // index until the move below.
                                this.CurrentPosition = index + this.currentlyRemovingAdjustment;
                                // findIndex carries the same +1 so that the decrement after this
                                // block lands on x. For example, removing current row 5 when row 5
                                // is an item gives position 6 during the move and 5 afterwards.
                                findIndex = x + this.currentlyRemovingAdjustment;
                                break;
                            }
                        }

                        if (findIndex == -1)
                        {
                            // Nothing suitable was found after the removed row, so the search runs
                            // backward from the row just before it, starting at 0 when row 0 was
                            // removed.
                            for (int x = Math.Max(index - 1, 0); x >= 0; x--)
                            {
                                if (this.IsNotExpandedGroup(x))
                                {
                                    findIndex = x;
                                    break;
                                }
                            }

                            if (findIndex == -1 && this.list.Count > 0)
                            {
                                findIndex = 0;
                            }
                        }
                    }

                    // If the move is refused, for example because a CurrentChanging handler
                    // cancels it, the temporary +1 is taken back so the decrement below still
                    // starts from the removed index.
                    if (!this.MoveCurrentToPosition(findIndex))
                    {
                        this.CurrentPosition -= this.currentlyRemovingAdjustment;
                    }
                }
                finally
                {
                    // Reset in finally so that an exception from a handler or ThrowIfDeferred
                    // cannot leave CurrentItem reading one row off.
                    this.currentlyRemovingAdjustment = 0;
                }
            }

            // A removal at or above the current row moves it up one place: with current 7,
            // removing row 2 gives 6.
            if (index <= this.CurrentPosition)
            {
                this.CurrentPosition--;
            }

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        /// <summary>
        /// The current item follows its move; other moves that cross the current position shift
        /// CurrentPosition so that the same item stays current.
        /// </summary>
        private void OnItemMoved(int oldIndex, int newIndex, TItem item)
        {
            // For example, with current 4, moving row 2 to 6 makes it 3, and moving row 6 to 2
            // makes it 5.
            if (oldIndex == this.CurrentPosition)
            {
                this.CurrentPosition = newIndex;
            }
            else if (oldIndex < this.CurrentPosition && newIndex >= this.CurrentPosition)
            {
                this.CurrentPosition--;
            }
            else if (oldIndex > this.CurrentPosition && newIndex <= this.CurrentPosition)
            {
                this.CurrentPosition++;
            }

            // The arguments go as new index then old index, matching the
            // NotifyCollectionChangedEventArgs constructor.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }

        /// <summary>
        /// Both events are private and are exposed only through the explicit interface
        /// implementations below, so subscribers must go through INotifyPropertyChanged or
        /// INotifyCollectionChanged.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private event NotifyCollectionChangedEventHandler CollectionChanged;

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            this.CollectionChanged?.Invoke(this, e);
        }

        private void OnCollectionReset()
        {
            this.OnCollectionChanged(GroupCollectionView<TItem, TGroup>.collectionReset);
        }

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add
            {
                this.CollectionChanged += value;
            }
            remove
            {
                this.CollectionChanged -= value;
            }
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                this.PropertyChanged += value;
            }
            remove
            {
                this.PropertyChanged -= value;
            }
        }

        CultureInfo ICollectionView.Culture
        {
            get
            {
                return this.cultureInfo;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // Compared by reference, so assigning a different but equal CultureInfo instance
                // still raises the Culture change.
                if (!object.ReferenceEquals(this.cultureInfo, value))
                {
                    this.cultureInfo = value;
                    this.OnPropertyChanged(GroupCollectionView<TItem, TGroup>.culturePropertyChanged);
                }
            }
        }

        public IEnumerable SourceCollection
        {
            get { return this.list; }
        }

        /// <summary>
        /// Filtering, sorting and grouping descriptions are not offered: the Can flags are false,
        /// the description collections are null, and setting Filter throws.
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

        public bool CanFilter
        {
            get { return false; }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get { return null; }
        }

        public bool CanSort
        {
            get { return false; }
        }

        public bool CanGroup
        {
            get { return false; }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get { return null; }
        }

        public ReadOnlyObservableCollection<object> Groups
        {
            get { return null; }
        }

        public bool IsEmpty
        {
            get { return this.list.Count == 0; }
        }

        object ICollectionView.CurrentItem
        {
            get { return this.CurrentItem; }
        }

        int ICollectionView.CurrentPosition
        {
            get { return this.CurrentPosition; }
        }

        public object CurrentItem
        {
            get
            {
                TItem result;
                // Subtracting currentlyRemovingAdjustment lets a position raised during a removal
                // still index a real row. Any position outside the list, including -1, gives null.
                if (this.CurrentPosition > -1 && (this.CurrentPosition - currentlyRemovingAdjustment) < this.list.Count)
                {
                    result = this.list[this.CurrentPosition - currentlyRemovingAdjustment];
                }
                else
                {
                    result = default;
                }
                return result;
            }
            set
            {
                // Casts directly, so a value that is not a TItem throws instead of clearing the
                // selection.
                this.MoveCurrentTo((TItem)value);
            }
        }

        /// <summary>
        /// A plain auto-property: writes here raise no CurrentChanging or CurrentChanged, so the
        /// index callbacks above shift it silently. Moves that should notify go through
        /// MoveCurrentToIndex.
        /// </summary>
        public int CurrentPosition { get; set; }

        public bool IsCurrentAfterLast
        {
            // Compares with Count, so an empty view at position -1 counts as before first but not
            // after last.
            get { return this.CurrentPosition >= this.Count; }
        }

        public bool IsCurrentBeforeFirst
        {
            get { return this.CurrentPosition < 0; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public int Count
        {
            get { return this.list?.Count ?? 0; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Read-only; the IList indexer forwards here, so setting through it also throws.
        /// </summary>
        public TItem this[int index]
        {
            get { return this.list[index]; }
            set { throw new NotSupportedException(); }
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Null and values that are not a TItem are reported as absent without reaching the list.
        /// </summary>
        public bool Contains(object item)
        {
            bool result = false;
            if (item != null)
            {
                var typedItem = item as TItem;
                if (typedItem != null)
                {
                    result = this.list.Contains(typedItem);
                }
            }
            return result;
        }

        public void CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        IDisposable ICollectionView.DeferRefresh()
        {
            // Deferrals nest. Ending one does not call Refresh; it only lowers the count that
            // ThrowIfDeferred checks.
            this.deferRefreshCount++;
            return new RefreshDeferrer(() =>
           {
               this.deferRefreshCount--;
           });
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            // Reads Count and the indexer on every step instead of taking a snapshot, so rows
            // added or removed during enumeration are seen by the loop.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Anything that is not a non-null TItem gives -1.
        /// </summary>
        public int IndexOf(object item)
        {
            int result = -1;
            if (item != null)
            {
                var typedItem = item as TItem;
                if (typedItem != null)
                {
                    result = this.list.IndexOf(typedItem);
                }
            }
            return result;
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException("The list is sorted. You cannot insert at arbitrary position. Use add method");
        }

        bool IsRefreshDeferred
        {
            get { return this.deferRefreshCount > 0; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TItem)value; }
        }

        private void ThrowIfDeferred()
        {
            if (this.IsRefreshDeferred)
            {
                throw new Exception("Can't do this while CollectionView refresh is deferred.");
            }
        }

        bool ICollectionView.MoveCurrentTo(object item)
        {
            // Unlike the public MoveCurrentTo, this raises the change events even when the item is
            // already current, and it returns true only when the item was found.
            this.ThrowIfDeferred();
            var itemAsTItem = item as TItem;
            int index = this.IndexOf(itemAsTItem);
            return this.MoveCurrentToPosition(index) && index >= 0;
        }

        bool ICollectionView.MoveCurrentToFirst()
        {
            this.ThrowIfDeferred();
            return this.MoveCurrentToFirst();
        }

        bool ICollectionView.MoveCurrentToLast()
        {
            this.ThrowIfDeferred();
            return this.MoveCurrentToLast();
        }

        /// <summary>
        /// There is no deferral check here, but a move within range still throws through
        /// OnCurrentChanging while a refresh is deferred.
        /// </summary>
        bool ICollectionView.MoveCurrentToNext()
        {
            return this.MoveCurrentToNext();
        }

        bool ICollectionView.MoveCurrentToPosition(int position)
        {
            return this.MoveCurrentToPosition(position);
        }

        bool ICollectionView.MoveCurrentToPrevious()
        {
            this.ThrowIfDeferred();
            return this.MoveCurrentToPrevious();
        }

        public bool MoveCurrentTo(TItem item)
        {
            // Moving to the item already current returns true without raising change events; an
            // item not in the view moves before the first and returns false.
            int index = this.IndexOf(item);
            return (object)item == this.CurrentItem || (this.MoveCurrentToIndex(index) && index >= 0);
        }

        public bool MoveCurrentToPosition(int index)
        {
            return this.MoveCurrentToIndex(index);
        }

        /// <summary>
        /// Starts the search at 0, so row 0 is chosen when it is not an expanded group.
        /// </summary>
        public bool MoveCurrentToFirst()
        {
            // On an empty list FindNextItem returns -1, so this moves to before first and returns
            // true.
            return MoveCurrentToIndex(FindNextItem(-1));
        }

        public bool MoveCurrentToLast()
        {
            // Takes the last row as it is, even when that row is an expanded group, because no
            // search is made here.
            return this.MoveCurrentToIndex(this.list.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            // At the last row, FindNextItem returns the current index, so Next re-selects that row
            // and returns true rather than moving past the end.
            return this.MoveCurrentToIndex(FindNextItem(CurrentPosition));
        }

        public bool MoveCurrentToPrevious()
        {
            return this.MoveCurrentToIndex(FindPreviousItem(CurrentPosition));
        }

        /// <summary>
        /// Starts one row above currentIndex, clamped to 0, and walks toward row 0 to the first row
        /// that is not an expanded group; if none is found, the start row is returned unchanged.
        /// From row 0 the result is 0, so Previous stays on the first row. On an empty list it
        /// returns 0, which MoveCurrentToIndex rejects.
        /// </summary>
        private int FindPreviousItem(int currentIndex)
        {
            int result = Math.Max(0, currentIndex - 1);
            for (int x = result; x >= 0 && x < this.list.Count; x--)
            {
                if (this.IsNotExpandedGroup(x))
                {
                    result = x;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Starts one row below currentIndex, clamped to the last row, and walks toward the end for
        /// the first row that is not an expanded group, returning the start row if none is found.
        /// For example, from -1 with row 0 an expanded group and row 1 an item, the search starts
        /// at 0 and returns 1.
        /// </summary>
        private int FindNextItem(int currentIndex)
        {
            int result = Math.Min(this.list.Count - 1, currentIndex + 1);

            if (result >= 0)
            {
                for (int x = result; x < this.list.Count; x++)
                {
                    if (this.IsNotExpandedGroup(x))
                    {
                        result = x;
                        break;
                    }
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool IsNotExpandedGroup(int index)
        {
            if (this.list[index] is TGroup group)
            {
                return group.IsExpanded == false;
            }
            return true;
        }

        private bool MoveCurrentToIndex(int i)
        {
            if (this.list == null)
            {
                return false;
            }

            // Accepts -1 (before first) up to the last row, or one further while
            // currentlyRemovingAdjustment is 1; any other index returns false without raising
            // events.
            if (i < -1 || i >= this.list.Count + currentlyRemovingAdjustment)
            {
                return false;
            }

            // A CurrentChanging handler can veto the move by setting Cancel, which leaves the
            // position untouched.
            var e = new CurrentChangingEventArgs();
            this.OnCurrentChanging(e);
            if (e.Cancel)
            {
                return false; // can't move after CurrentChanging is canceled.
            }

            this.CurrentPosition = i;
            this.OnCurrentChanged();

            return true;
        }

        private void OnCurrentChanged()
        {
            this.ThrowIfDeferred();
            this.CurrentChanged?.Invoke(this, EventArgs.Empty);
            // Also raises PropertyChanged for CurrentItem so that bindings to it refresh.
            this.OnPropertyChanged("CurrentItem");
        }

        private void OnCurrentChanging(CurrentChangingEventArgs e)
        {
            this.ThrowIfDeferred();
            this.CurrentChanging?.Invoke(this, e);
        }

        public void Refresh()
        {
            // Only raises a Reset notification; the underlying list is not re-read or re-sorted.
            this.OnCollectionReset();
        }

        private sealed class RefreshDeferrer : IDisposable
        {
            readonly Action action;
            public RefreshDeferrer(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                // Runs the action on every Dispose call, so disposing one handle twice lowers the
                // deferral count twice.
                this.action();
            }
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException("The list is sorted. You cannot remove at arbitrary position. Use add method");
        }

        public int IndexOf(TItem item)
        {
            return this.list.IndexOf(item);
        }

        public void Insert(int index, TItem item)
        {
            throw new NotSupportedException("The list is sorted. You cannot insert at arbitrary position. Use add method");
        }

        /// <summary>
        /// The list chooses where the item goes; the caller gives no position.
        /// </summary>
        public void Add(TItem item)
        {
            this.list.Add(item);
        }

        public bool Contains(TItem item)
        {
            return this.list.Contains(item);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public bool Remove(TItem item)
        {
            return this.list.Remove(item);
        }

        public void UpdateItem<TContext>(TItem item, TContext context, Action<TItem, TContext> updateAction)
        {
            this.list.UpdateItem(item, context, updateAction);
        }

        public IEnumerator<TItem> GetDataEnumerator()
        {
            return list.GetDataEnumerator();
        }

        public IEnumerable<TItem> GetChildren(TItem group)
        {
            return this.list.GetChildren(group);
        }

        public int Add(object value)
        {
            ((IList<TItem>)this).Add((TItem)value);
            // The position is read back by search after the typed Add, because the list decides
            // where the item lands. A value that is not a TItem throws on the cast.
            return ((IList)this).IndexOf(value);
        }

        public void Remove(object value)
        {
            ((IList<TItem>)this).Remove((TItem)value);
        }
    }
}
