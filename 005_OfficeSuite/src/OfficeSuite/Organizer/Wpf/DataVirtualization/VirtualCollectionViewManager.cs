/*
 * Keeps a sorted list of every loaded list entry and a sorted view built from it, in which group
 * headers (level 0) sit in front of their members and members of collapsed groups are left out.
 * Initialize loads key arrays for each account in parallel, builds the sorted data list, picks a
 * group lookup from the first primary sort property, and walks the data once to fill the view.
 * Later adds, removes and key updates are applied to the data list and then mirrored into the view
 * with binary searches, adding or dropping group headers as groups gain their first member or lose
 * their last. Entry contents are loaded lazily: when the view reads an entry whose Data is null, a
 * page of nearby entries is handed to the subclass to fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QuareFen;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    /// <summary>
    /// Base for the sorted, grouped, lazily loaded list managers; Initialize must run before any
    /// other member, because data, View and Comparer are only created there.
    /// </summary>
    public abstract class VirtualCollectionViewManager<TEntity> : IVirtualCollectionViewManager, IVirtualItemsSource, IDisposable, IVirtualItemCollection, IEnumerable<VirtualItem>, IListDataManager
        where TEntity : class, IHasUid, IHasAccount
    {
        /// <summary>
        /// What the UI binds to: group headers plus the entries of expanded groups, kept in
        /// Comparer order.
        /// </summary>
        internal SortedVirtualCollectionView View;

        /// <summary>
        /// Stays null when grouping is off, and many branches below test it for that; when set, it
        /// maps an entry to its level-0 group header and tells whether an entry belongs to a
        /// header.
        /// </summary>
        private IGroupLookup groupLookup;

        /// <summary>
        /// Every entry in Comparer order, with no group headers, including entries hidden under
        /// collapsed groups.
        /// </summary>
        protected SortedVirtualItemCollection data;
        private readonly DateTime today;
        private readonly bool hasGrops;
        /// <summary>
        /// Number of entries requested per lazy-load window in View_ReadingItemAtIndex.
        /// </summary>
        private const int pageSize = 50;
        private bool disposedValue;

        protected readonly ILogger logger;
        protected readonly IDispatcher dispatcher;
        private readonly IThreadPoolDispatcher threadPoolDispatcher;
        protected readonly ListQueryOptions options;

        /// <summary>
        /// Level given to every entry built from the key arrays loaded in Initialize.
        /// </summary>
        protected abstract int DefaultItemLevel { get; }

        public abstract void LoadItemsData(IEnumerable<VirtualItem> items);
        protected abstract ListItemId GetId(IComparable[] comparables);
        public abstract VirtualItem FindParent(VirtualItem virtualItem);
        protected abstract List<IComparable[]> LoadItems(IAccount account, QueryOptions queryOptions);
        protected abstract Task<IEnumerable<ListItemId>> GetItemIdsMatchingSearchAsync(IAccount account, ListQueryOptions listQueryOptions);
        protected abstract IEnumerable<ListItemId> SatisfiesSearch(IAccount account, IReadOnlyList<ListItemId> itemIds, ListQueryOptions options);

        protected abstract IAccount GetAccount(Account account);

        protected abstract IEnumerable<TEntity> ExecuteFilterAsync(IEnumerable<TEntity> entities,
            QueryOptions queryOptions,
            bool includeFilterColumns);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected abstract ListItemId CreateAccountItem(Account account, TEntity entity);

        public abstract void LoadData(IEnumerable<VirtualItem> items);

        /// <summary>
        /// Forwards to data, so subscribing before Initialize has created data throws.
        /// </summary>
        public event EventHandler<EventArgs> CountChanged
        {
            add { data.CountChanged += value; }
            remove { data.CountChanged -= value; }
        }

        protected IComparer<VirtualItem> Comparer { get; private set; }

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public VirtualCollectionViewManager(ILogger logger, IDispatcher dispatcher, IThreadPoolDispatcher threadPoolDispatcher, Sort primarySort, Sort secondarySort, ListQueryOptions options, DateTime today, bool hasGrops)
        {
            this.today = today;
            this.hasGrops = hasGrops;
            this.logger = logger;
            this.dispatcher = dispatcher;
            this.threadPoolDispatcher = threadPoolDispatcher;
            this.options = options;
            PrimarySort = primarySort;
            SecondarySort = secondarySort;
        }

        public Sort PrimarySort { get; }
        public Sort SecondarySort { get; }

        /// <summary>
        /// Order matters here: Comparer must exist before CreateSortedVirtualItemCollection, since
        /// the sorted collection is built with it, and the view is sized from data.Count. The
        /// stopwatch starts after the database load, so the logged time covers sorting, grouping
        /// and view filling only, and is only logged when there is at least one entry.
        /// </summary>
        public void Initialize()
        {
            var comparables = LoadFromDatabase();

            var sw = Stopwatch.StartNew();

            // Entries are ordered by the primary sort and, when a secondary sort is given, by it
            // next.
            Comparer = new VirtualItemComparer(SecondarySort == null ? new[] { PrimarySort } : new[] { PrimarySort, SecondarySort });

            data = CreateSortedVirtualItemCollection(comparables);
            View = CreateSortedVirtualCollectionView(Comparer, data.Count);

            View.CollectionChanged += View_CollectionChanged;
            View.ReadingItemAtIndex += View_ReadingItemAtIndex;

            var sortType = PrimarySort;
            var firstType = sortType.SortProperties[0].Type;

            // The first property of the primary sort decides how entries are bucketed into
            // headers; any property type not listed here throws NotImplementedException when
            // grouping is on.
            if (hasGrops)
            {
                if (firstType == SortPropertyType.ReceivedDate)
                {
                    groupLookup = new DateGroupLookup(today, sortType, firstType, Comparer, true);
                }
                else if (firstType == SortPropertyType.Size)
                {
                    groupLookup = new SizeGroupLookup(sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.Subject ||
                         firstType == SortPropertyType.From ||
                         firstType == SortPropertyType.DisplayName)
                {
                    groupLookup = new StringGroupLookup(sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.Unread ||
                         firstType == SortPropertyType.HasAttachments ||
                         firstType == SortPropertyType.Flagged ||
                         firstType == SortPropertyType.IsDraft)
                {
                    groupLookup = new BooleanGroupLookup(sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.Importance)
                {
                    groupLookup = new EnumGroupLookup(typeof(MailImportance), sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.To)
                {
                    groupLookup = new StringGroupLookup(sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.AppointmentType)
                {
                    groupLookup = new EnumGroupLookup(typeof(Calendar.Storage.Enums.AppointmentLightType), sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.EventStartDate || firstType == SortPropertyType.EventEndDate)
                {
                    // Event dates are bucketed against the current clock rather than the today
                    // value passed to the constructor.
                    groupLookup = new DateGroupLookup(DateTime.Now, sortType, firstType, Comparer, false);
                }
                else if (firstType == SortPropertyType.AttendeeStatus)
                {
                    groupLookup = new EnumGroupLookup(typeof(ParticipationStatusLight), sortType, firstType, Comparer);
                }
                else if (firstType == SortPropertyType.ContactName)
                {
                    groupLookup = new StringGroupLookup(sortType, firstType, Comparer);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            if (data.Count > 0)
            {
                try
                {
                    VirtualItem group = null;
                    // Single pass in sorted order: a new header is looked up and added whenever
                    // the entry does not belong to the current one. For example, with data [a1,
                    // a2, b1] the view becomes [A, a1, a2, B, b1].
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (hasGrops)
                        {
                            if (group == null || !groupLookup.Contains(group, data[i]))
                            {
                                group = groupLookup.FindGroup(data[i]);
                                View.AddNoEvents(group);
                                // The add hook is called directly beside each AddNoEvents call, so
                                // group headers get their expand and collapse handler here.
                                OnItemAddedToView(group);
                            }
                        }
                        View.AddNoEvents(data[i]);
                        OnItemAddedToView(data[i]);
                    }
                }
                catch (Exception)
                {
                }

                sw.Stop();
                logger.LogInfo($"Add items to collectionView: {sw.ElapsedMilliseconds}ms");
            }

            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Each key array becomes an entry at DefaultItemLevel whose id comes from the primary keys
        /// alone, since the secondary keys are null.
        /// </summary>
        protected virtual SortedVirtualItemCollection CreateSortedVirtualItemCollection(List<IComparable[]> comparables)
        {
            var result = new SortedVirtualItemCollection(new List<VirtualItem>(comparables.Count), Comparer);
            for (int i = 0; i < comparables.Count; i++)
            {
                var dataItem = new VirtualItem(DefaultItemLevel, GetId(comparables[i], null), comparables[i], null);
                result.Add(dataItem);
            }
            return result;
        }

        protected virtual SortedVirtualCollectionView CreateSortedVirtualCollectionView(IComparer<VirtualItem> comparer, int count)
        {
            return new SortedVirtualCollectionView(comparer, count);
        }


        /// <summary>
        /// Keeps the header subscriptions in step with view changes that are raised as events, by
        /// running the add and remove hooks for every item in the change.
        /// </summary>
        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    OnItemAddedToView((VirtualItem)e.NewItems[i]);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    OnItemRemovedFromView((VirtualItem)e.OldItems[i]);
                }
            }
        }

        /// <summary>
        /// Looks for the first view item with the given level and id, makes it the view's current
        /// item and returns it; returns null when it is not in the view, for example because its
        /// group is collapsed.
        /// </summary>
        public VirtualItem SetSelected(int level, ListItemId accountItem)
        {
            VirtualItem virtualItem = null;

            var item = View.Items.FirstOrDefault(x => x.Level == level && x.ListItemId == accountItem);

            if (item != null)
            {
                var index = View.IndexOf(item);
                if (index >= 0)
                {
                    View.MoveCurrentToPosition(index);
                    virtualItem = (VirtualItem)((IList)View)[index];
                }
            }
            return virtualItem;
        }

        public void SelectFirstNonGroupItem()
        {
            View.MoveCurrentToFirst();
        }

        /// <summary>
        /// Inserts into data first; a negative result from data.Add stops before the view is
        /// touched.
        /// </summary>
        public void Add(VirtualItem item)
        {
            if (data.Add(item) < 0)
                return;

            var keys = groupLookup?.FindGroup(item);

            // The binary search is expected to miss, so its bitwise complement is the insertion
            // point in the view.
            var insert = View.BinarySearch(item);
            insert = ~insert;

            if (groupLookup != null)
            {
                // A header is inserted when the slot is at the top or the view entry just before
                // it is outside this group, meaning the entry is its group's first visible member;
                // the post-increment puts the entry itself after the header.
                if (insert == 0 || !groupLookup.Contains(keys, View[insert - 1]))
                {
                    View.InsertUnsafe(insert++, keys);
                }
            }

            // Under a collapsed group the entry stays only in data.
            if (groupLookup == null || keys.IsExpanded)
            {
                View.InsertUnsafe(insert++, item);
            }
        }

        /// <summary>
        /// Removes an entry and its deeper-level children from data and from the view, and drops
        /// its group header when it was the group's last member. Returns true only when the entry
        /// was found in the view, so an entry hidden under a collapsed group returns false even
        /// though it left data.
        /// </summary>
        public virtual bool Remove(VirtualItem item)
        {
            if (item.Level == 0)
            {
                throw new InvalidOperationException(
                    "You can't delete groups. A group is deleted when all items inside are removed");
            }

            bool removed = false;

            int index = data.BinarySearch(item);

            if (index >= 0)
            {
                //id could be changed
                item = data[index];

                //remove children first
                RemoveChildren(data, index, item.Level);

                data.RemoveAt(index);

                // Children of an expanded entry are visible in the view and are removed there as
                // well.
                if (item.IsExpanded)
                {
                    int itemIndexView = View.BinarySearch(item);
                    RemoveChildren(View, itemIndexView, item.Level);
                }

                VirtualItem group = null;
                bool shouldRemoveGroup = false;

                if (groupLookup != null)
                {
                    group = groupLookup?.FindGroup(item);
                    // ShouldRemoveGroup is called after RemoveAt, so index now names the entry
                    // that followed the removed one, and the neighbours checked are the ones left
                    // around the gap.
                    shouldRemoveGroup = ShouldRemoveGroup(index, group);
                }


                if (groupLookup == null || group.IsExpanded)
                {
                    index = View.BinarySearch(item);
                    if (index >= 0)
                    {
                        removed = true;
                        View.RemoveAt(index);
                        if (shouldRemoveGroup)
                        {
                            // When the group becomes empty its header is taken to sit directly
                            // before the removed entry, at index - 1.
                            View.RemoveAt(index - 1);
                        }
                    }
                }
                else if (shouldRemoveGroup)
                {
                    // Group is collapsed, no children exist in the View
                    index = View.BinarySearch(group);
                    View.RemoveAt(index);
                }
            }

            return removed;
        }

        public ICollectionView CollectionView => View;

        public int Count => data.Count;
        IVirtualItemList IVirtualCollectionViewManager.View => View;

        public VirtualItem this[int index] => throw new NotImplementedException();

        /// <summary>
        /// Only group headers are watched, and only when grouping is on, so that changes to
        /// IsExpanded reach OnGroupExpanded or OnGroupCollapsed.
        /// </summary>
        protected virtual void OnItemAddedToView(VirtualItem item)
        {
            if (groupLookup != null && item.Level == 0)
            {
                item.PropertyChanged += VirtualItem_PropertyChanged;
            }
        }

        protected virtual void OnItemRemovedFromView(VirtualItem item)
        {
            if (groupLookup != null && item.Level == 0)
            {
                item.PropertyChanged -= VirtualItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Collapsing removes the run of deeper-level entries that follow the item in the view;
        /// data keeps them.
        /// </summary>
        protected void CollapseItem(VirtualItem item)
        {
            RemoveChildren(View, item);
        }

        private void RemoveChildren(IVirtualItemList collection, VirtualItem item)
        {
            var index = collection.IndexOf(item);
            if (index >= 0)
            {
                RemoveChildren(collection, index, item.Level);
            }
        }

        /// <summary>
        /// Returns the index of the last entry in the run that follows index with levels deeper
        /// than level. Returns index itself when the next entry is at the same or a shallower
        /// level, and Count - 1 when the run reaches the end; for levels [0, 1, 1, 0], index 0 and
        /// level 0 give 2.
        /// </summary>
        protected int FindLastChildIndex(IVirtualItemList collection, int index, int level)
        {
            var lastIndex = collection.Count - 1;
            for (int i = index + 1; i < collection.Count; i++)
            {
                if (collection[i].Level <= level)
                {
                    lastIndex = i - 1;
                    break;
                }
            }
            return lastIndex;
        }

        /// <summary>
        /// Finds the same run as FindLastChildIndex, then removes it from the back so that the
        /// indices still to be removed do not shift.
        /// </summary>
        private void RemoveChildren(IVirtualItemList collection, int index, int level)
        {
            var lastIndex = collection.Count - 1;
            for (int i = index + 1; i < collection.Count; i++)
            {
                if (collection[i].Level <= level)
                {
                    lastIndex = i - 1;
                    break;
                }
            }

            for (int i = lastIndex; i >= index + 1; i--)
            {
                collection.RemoveAt(i);
            }
        }

        /// <summary>
        /// True when the entries left on both sides of the gap at removedElementIndex in data are
        /// outside the group, or the gap sits at the start or end. For example, with data [a1, a2,
        /// b1], after b1 at index 2 is removed, the index equals Count and a2 is not in B, so B's
        /// header must go. Always false without grouping.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool ShouldRemoveGroup(int removedElementIndex, VirtualItem group)
        {
            if (groupLookup != null)
            {
                return (removedElementIndex == 0 ||
                        !groupLookup.Contains(group, data[removedElementIndex - 1])) &&
                       (removedElementIndex == data.Count ||
                        !groupLookup.Contains(group, data[removedElementIndex]));
            }

            return false;
        }

        /// <summary>
        /// Builds a probe entry from the keys and searches data with it; -1 when there is no match.
        /// </summary>
        protected int FindItemIndex(int level, ListItemId accountItem, IComparable[] primaryKeys, IComparable[] secondaryKeys)
        {
            var virtualItem = new VirtualItem(level, accountItem, primaryKeys, secondaryKeys);
            return FindItemIndex(virtualItem);
        }

        protected int FindItemIndex(VirtualItem item)
        {
            var index = data.BinarySearch(item);

            if (index < 0)
                return -1;

            return index;
        }

        protected VirtualItem FindItem(int level, ListItemId accountItem, IComparable[] primaryKeys, IComparable[] secondaryKeys)
        {
            var index = FindItemIndex(level, accountItem, primaryKeys, secondaryKeys);
            if (index < 0)
            {
                return null;
            }

            return data[index];
        }

        /// <summary>
        /// Updates the entry found under the old keys, or adds a new one built from the new keys
        /// when none matches.
        /// </summary>
        public virtual void UpdateOrAddItem(int level, ListItemId accountItem, IComparable[] oldPrimary, IComparable[] oldSecondary, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            var dataIndex = FindItemIndex(level, accountItem, oldPrimary, oldSecondary);
            if (dataIndex >= 0)
            {
                UpdateItemInternal(dataIndex, newPrimary, newSecondary);
            }
            else
            {
                Add(new VirtualItem(level, GetId(newPrimary, newSecondary), newPrimary, newSecondary, false));
            }
        }

        public virtual void UpdateItem(int level, ListItemId accountItem, IComparable[] oldPrimary, IComparable[] oldSecondary, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            var dataIndex = FindItemIndex(level, accountItem, oldPrimary, oldSecondary);
            if (dataIndex >= 0)
            {
                UpdateItemInternal(dataIndex, newPrimary, newSecondary);
            }
        }

        /// <summary>
        /// Moves an entry to the sorted place for its new keys. The view is changed without events
        /// during the move, and one moved, added or removed notification is raised at the end,
        /// depending on whether the entry was visible before and after. Header changes come last
        /// through View.Remove and View.Add, so they raise ordinary events and the subscription
        /// hooks.
        /// </summary>
        protected void UpdateItemInternal(int dataIndex, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            VirtualItem newGroup = null;
            VirtualItem oldGroup = null;

            var shouldRemoveOldGroup = false;
            var shouldAddNewGroup = false;

            var viewOldIndex = -1;
            var viewNewIndex = -1;

            if (dataIndex >= 0)
            {
                var item = data[dataIndex];

                var isCurrentItem = View.CurrentItem == item;

                // The entry leaves data before the group check, so ShouldRemoveGroup looks at its
                // neighbours as they will be once it is gone.
                data.RemoveAt(dataIndex);
                oldGroup = groupLookup?.FindGroup(item);

                shouldRemoveOldGroup = ShouldRemoveGroup(dataIndex, oldGroup);

                // if a grouping item is removed, don't delete the child
                if (oldGroup?.IsExpanded ?? true)
                {
                    viewOldIndex = View.BinarySearch(item);
                    View.RemoveAtNoEvents(viewOldIndex);
                }


                item.UpdateKeys(newPrimary, newSecondary);
                dataIndex = data.Add(item);

                if (dataIndex >= 0)
                {
                    newGroup = groupLookup?.FindGroup(item);

                    var itemIndex = View.BinarySearch(item);
                    itemIndex = ~itemIndex;

                    if (groupLookup != null)
                    {
                        // Staying in the same group keeps the old header even when the entry's old
                        // neighbours were outside the group.
                        if (newGroup.Equals(oldGroup))
                        {
                            shouldRemoveOldGroup = false;
                        }
                        else if (itemIndex == 0 || !groupLookup.Contains(newGroup, View[itemIndex - 1]))
                        {
                            shouldAddNewGroup = true;
                        }
                    }

                    if (groupLookup == null || newGroup.IsExpanded)
                    {
                        viewNewIndex = itemIndex;
                        View.InsertNoEvents(viewNewIndex, item);
                    }
                }

                if (viewNewIndex >= 0 && viewOldIndex >= 0)
                {
                    View.RaiseItemMoved(viewOldIndex, viewNewIndex, item);
                }
                else if (viewNewIndex >= 0 && viewOldIndex < 0)
                {
                    View.RaiseItemAdded(viewNewIndex, item);
                }
                else if (viewOldIndex >= 0 && viewNewIndex < 0)
                {
                    View.RaiseItemRemoved(viewOldIndex, item);
                }

                // If the moved entry was the current one, its new group is expanded and it is made
                // current again, so the selection follows it.
                if (isCurrentItem && newGroup != null)
                {
                    newGroup.IsExpanded = true;
                    View.CurrentItem = item;
                }

                if (shouldRemoveOldGroup)
                {
                    View.Remove(oldGroup);
                }

                if (shouldAddNewGroup)
                {
                    View.Add(newGroup);
                }
            }
        }

        /// <summary>
        /// Runs only for level-0 headers, which are the only items subscribed in OnItemAddedToView.
        /// </summary>
        private void VirtualItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var group = (VirtualItem)sender;
            if (e.PropertyName == nameof(group.IsExpanded))
            {
                if (group.IsExpanded)
                {
                    OnGroupExpanded(group);
                }
                else
                {
                    OnGroupCollapsed(group);
                }
            }
        }

        /// <summary>
        /// When the view reads an entry whose Data is null, loads the entries still lacking data in
        /// a window starting up to 25 entries before it. For example, index 100 with 1000 entries
        /// gives start 75 and range 50.
        /// </summary>
        private void View_ReadingItemAtIndex(int index)
        {
            if (index >= 0 && index < View.Items.Count && View[index].Data == null)
            {
                var lookAround = 25;

                var start = Math.Max(0, index - lookAround);
                var range = Math.Min(pageSize, View.Count - 1 - start);

                var itemsForLoad = View.GetRange(start, range).Where(item => item.Data == null);

                if (itemsForLoad.Any())
                {
                    LoadItemsInternal(itemsForLoad);
                }
            }
        }

        private void LoadItemsInternal(IEnumerable<VirtualItem> itemsForLoad)
        {
            LoadItemsData(itemsForLoad);
        }

        protected virtual void OnItemUnloaded(VirtualItem item)
        {
        }

        /// <summary>
        /// Ids come from the secondary keys when they are given and from the primary keys
        /// otherwise.
        /// </summary>
        protected ListItemId GetId(IComparable[] primary, IComparable[] secondary)
        {
            if (secondary != null)
            {
                return GetId(secondary);
            }

            return GetId(primary);
        }

        private void OnGroupCollapsed(VirtualItem item)
        {
            CollapseItem(item);
        }

        /// <summary>
        /// Reinserts into the view, right after the header, the run of data entries that belong to
        /// the group. A header is not itself in data, so a missed binary search is turned into its
        /// insertion point, where the group's members begin.
        /// </summary>
        private void OnGroupExpanded(VirtualItem group)
        {
            var index = View.BinarySearch(group);

            if (index >= 0)
            {
                var dataIndex = data.BinarySearch(group);
                if (dataIndex < 0)
                {
                    dataIndex = ~dataIndex;
                }

                VirtualItem item = null;
                for (int i = dataIndex; i < data.Count; i++)
                {
                    item = data[i];
                    if (!groupLookup.Contains(group, item))
                    {
                        break;
                    }

                    View.InsertUnsafe(++index, item);
                }
            }
        }

        /// <summary>
        /// Collects the data entries belonging to a level-0 header by the same scan as
        /// OnGroupExpanded; returns an empty list for any other level.
        /// </summary>
        public IEnumerable<VirtualItem> GetGroupChildren(VirtualItem item)
        {
            var items = new List<VirtualItem>();
            if (item.Level == 0)
            {
                var index = data.BinarySearch(item);
                if (index < 0)
                {
                    index = ~index;
                }

                for (int i = index; i < data.Count; i++)
                {
                    if (!groupLookup.Contains(item, data[i]))
                    {
                        break;
                    }

                    items.Add(data[i]);
                }
            }

            return items;
        }

        /// <summary>
        /// Cancels pending thread-pool work and disposes the held disposables once; later calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    threadPoolDispatcher?.Cancel();
                    disposables.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in "Dispose(bool disposing)" method.
            Dispose(disposing: true);
        }


        bool IVirtualItemCollection.Remove(VirtualItem virtualItem)
        {
            return Remove(virtualItem);
        }


        public IEnumerator<VirtualItem> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public event EventHandler<(int, IComparable[], IComparable[], object)> ItemCreated;
        public event EventHandler<(int, IComparable[], IComparable[])> ItemDeleted;
        public event EventHandler<List<(int, IComparable[], IComparable[])>> ItemsDeleted;
        public event EventHandler<VirtualItemUpdated> ItemUpdated;
        public event EventHandler<VirtualItemDataUpdated> ItemDataUpdated;

        /// <summary>
        /// Each of these raisers passes this, not the given sender, as the event source.
        /// </summary>
        protected void RaiseItemCreated(object sender, (int level, IComparable[] primary, IComparable[] secondary, object data) e)
        {
            ItemCreated?.Invoke(this, (e.level, e.primary, e.secondary, e.data));
        }

        protected void RaiseItemDeleted(object sender, (int level, IComparable[] primary, IComparable[] secondary) e)
        {
            ItemDeleted?.Invoke(this, (e.level, e.primary, e.secondary));
        }

        protected void RaiseItemsDeleted(object sender, List<(int level, IComparable[] primary, IComparable[] secondary)> e)
        {
            ItemsDeleted?.Invoke(this, e);
        }

        protected void RaiseItemDeleted(object sender, VirtualItem item)
        {
            RaiseItemDeleted(this, (item.Level, item.PrimaryKeys, item.SecondaryKeys));
        }

        /// <summary>
        /// ItemUpdated is raised only when either key array is given and differs element by element
        /// from its old value, a null old array counting as empty. ItemDataUpdated is always
        /// raised, carrying the new keys after a key change and the old ones otherwise. For
        /// example, newPrimary [5] with oldPrimary [5] and newSecondary null raises only
        /// ItemDataUpdated, with the old keys.
        /// </summary>
        protected void RaiseItemUpdated(
            int level,
            IComparable[] newPrimary,
            IComparable[] oldPrimary,
            IComparable[] newSecondary,
            IComparable[] oldSecondary,
            object data,
            bool canAddItem = true)
        {
            bool updateItem = false;
            if (newPrimary != null && !newPrimary.SequenceEqual(oldPrimary ?? Array.Empty<IComparable>()) ||
                newSecondary != null && !newSecondary.SequenceEqual(oldSecondary ?? Array.Empty<IComparable>()))
            {
                updateItem = true;

                var itemUpdated = new VirtualItemUpdated
                {
                    Level = level,
                    OldPrimaryKeys = oldPrimary,
                    OldSecondaryKeys = oldSecondary,
                    NewPrimaryKeys = newPrimary,
                    NewSecondaryKeys = newSecondary,
                    Data = data,
                    CanAddItem = canAddItem
                };

                ItemUpdated?.Invoke(this, itemUpdated);
            }

            var itemDataUpdated = new VirtualItemDataUpdated
            {
                Level = level,
                PrimaryKeys = updateItem ? newPrimary : oldPrimary,
                SecondaryKeys = updateItem ? newSecondary : oldSecondary,
                Data = data,
                CanAddItem = canAddItem
            };

            ItemDataUpdated?.Invoke(this, itemDataUpdated);
        }

        /// <summary>
        /// Starts one load per account, blocks until all of them finish, and concatenates the
        /// results in account order; it blocks the calling thread and must not be awaited.
        /// </summary>
        public List<IComparable[]> LoadFromDatabase()
        {
            var tasks = new List<Task<List<IComparable[]>>>();

            using (new PerformanceMonitor(logger, "DataManager Create - first batch load"))
            {
                foreach (var account in options.Accounts)
                {
                    var queryOptions = QueryOptionsFactory.CreateQueryOptions(account, options, Enumerable.Empty<ListItemId>(), null);

                    tasks.Add(LoadAsync(account, queryOptions, options));
                }

                Task.WaitAll(tasks.ToArray());
            }

            return tasks.SelectMany(x => x.Result).ToList();
        }

        /// <summary>
        /// Returns an empty list when the account cannot be resolved. With search text set, the
        /// query options are rebuilt from the ids that match the search before the items are
        /// loaded; the work runs on the thread pool.
        /// </summary>
        private async Task<List<IComparable[]>> LoadAsync(Account account, QueryOptions queryOptions, ListQueryOptions listQueryOptions)
        {
            var acc = GetAccount(account);
            List<IComparable[]> res = null;

            if (acc != null)
            {
                res = await Task.Run(async () =>
                {
                    if (!string.IsNullOrEmpty(listQueryOptions.SearchText))
                    {
                        var items = await GetItemIdsMatchingSearchAsync(acc, listQueryOptions);

                        queryOptions = QueryOptionsFactory.CreateQueryOptions(account, listQueryOptions, Enumerable.Empty<ListItemId>(), items);
                    }

                    return LoadItems(acc, queryOptions);
                }).ConfigureAwait(false);
            }

            return res ?? new List<IComparable[]>();
        }

        /// <summary>
        /// Builds query options for the given entities. With search text set and a resolvable
        /// account, the options are rebuilt on the thread-pool dispatcher from the ids that pass
        /// SatisfiesSearch, and that work can be cancelled through Dispose. The filter itself then
        /// runs with the resulting options.
        /// </summary>
        protected async Task<IEnumerable<TEntity>> FilterItemsAsync(Account account, IEnumerable<TEntity> items, bool includeFilterColumns)
        {
            var accountItems = items.Select(x => CreateAccountItem(account, x)).ToList();

            var options = QueryOptionsFactory.CreateQueryOptions(account, this.options, accountItems, null);
            if (!string.IsNullOrEmpty(this.options.SearchText))
            {
                var acc = GetAccount(account);

                if (acc != null)
                {
                    options = await threadPoolDispatcher.PostAsync(cancellationToken =>
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var ss = SatisfiesSearch(acc, accountItems, this.options);

                        return QueryOptionsFactory.CreateQueryOptions(account, this.options, accountItems, ss);
                    }).ConfigureAwait(false);
                }
            }

            return ExecuteFilterAsync(items, options, includeFilterColumns);
        }
    }

    /// <summary>
    /// Sent when an entry's sort keys change; CanAddItem starts as true.
    /// </summary>
    public class VirtualItemUpdated : EventArgs
    {
        public int Level { get; set; }
        public IComparable[] OldPrimaryKeys { get; set; }
        public IComparable[] OldSecondaryKeys { get; set; }
        public IComparable[] NewPrimaryKeys { get; set; }
        public IComparable[] NewSecondaryKeys { get; set; }
        public object Data { get; set; }
        public bool CanAddItem { get; set; } = true;
    }

    /// <summary>
    /// Sent on every data change for an entry, carrying its current keys; CanAddItem starts as
    /// true.
    /// </summary>
    public class VirtualItemDataUpdated : EventArgs
    {
        public int Level { get; set; }
        public IComparable[] PrimaryKeys { get; set; }
        public IComparable[] SecondaryKeys { get; set; }
        public object Data { get; set; }
        public bool CanAddItem { get; set; } = true;
    }
}
