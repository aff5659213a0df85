/*
 * Keeps a flat, sorted list of mail items in which thread roots (level 1) can be expanded so their
 * messages (level 2) follow them. Expanding and collapsing are driven by each root's IsExpanded
 * property. Roots are subscribed while they are in the view, and a change either loads the
 * children into data and View or removes them again. expandedThreadsMap is shared by expand,
 * collapse, unload and removal, and records which threads are open and which messages belong to
 * each. Updates move a root together with its children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public abstract class ThreadedVirtualCollectionViewManager<TEntity> : VirtualCollectionViewManager<TEntity> where TEntity : class, IHasUid, IHasAccount
    {
        /// <summary>
        /// Several scans below treat the run of level-2 items right after a root in data as that
        /// root's children.
        /// </summary>
        protected const int ThreadRootLevel = 1;
        protected const int MailMessageLevel = 2;

        protected readonly ExpandedThreadsMap expandedThreadsMap;

        /// <summary>
        /// Invoked with the root item after its children have been added or removed and after the
        /// map has been updated.
        /// </summary>
        public EventHandler<VirtualItem> ThreadIsExpandedChanged;
        protected override int DefaultItemLevel => ThreadRootLevel;

        public IEnumerable<VirtualItem> ExpandedThreads => expandedThreadsMap.ExpandedThreads;

        protected ThreadedVirtualCollectionViewManager(ILogger logger, IApplication application, IDispatcher dispatcher, IThreadPoolDispatcher threadPoolDispatcher, Sort primarySort, Sort secondarySort, ListQueryOptions options, DateTime today)
            : base(logger, dispatcher, threadPoolDispatcher, primarySort, secondarySort, options, today, true)
        {
            expandedThreadsMap = new ExpandedThreadsMap();
        }

        /// <summary>
        /// The threaded view changes which item becomes current when a message is removed, based on
        /// the levels of the neighbouring items.
        /// </summary>
        protected override SortedVirtualCollectionView CreateSortedVirtualCollectionView(IComparer<VirtualItem> comparer, int count)
        {
            return new ThreadedSortedVirtualCollectionView(comparer, count);
        }

        protected abstract List<IComparable[]> LoadThreadChildren(VirtualItem threadItemRoot);

        /// <summary>
        /// Runs when a subscribed root's IsExpanded becomes true. Each child is built one level
        /// below the root, reuses the root's primary keys and takes its own secondary keys from
        /// LoadThreadChildren.
        /// </summary>
        private void OnThreadExpanded(VirtualItem item)
        {
            var childSecondaryKeys = LoadThreadChildren(item);

            int childrenLevel = item.Level + 1;
            for (int i = 0; i < childSecondaryKeys.Count; i++)
            {
                var listItemId = GetId(item.PrimaryKeys, childSecondaryKeys[i]);

                VirtualItem child = new VirtualItem(childrenLevel, listItemId, item.PrimaryKeys, childSecondaryKeys[i], false);

                // if an item with the same id as our list item id is already in data, do not add it
                if (data.Add(child) >= 0)
                {
                    // Only items that data accepted reach View and the map, so a message whose id
                    // is already present is not shown twice.
                    View.Add(child);

                    expandedThreadsMap.AddMessage(item.ListItemId, child.ListItemId);
                }
            }

            // The thread is recorded even when every child was a duplicate and none was added.
            expandedThreadsMap.AddThread(item.ListItemId, item);

            ThreadIsExpandedChanged?.Invoke(this, item);
        }

        /// <summary>
        /// Keeps the map in step when an item leaves. A root drops its whole entry, and a message
        /// is taken out of the entry whose thread id is built from its primary keys alone.
        /// </summary>
        protected override void OnItemUnloaded(VirtualItem item)
        {
            base.OnItemUnloaded(item);

            if (item.Level == ThreadRootLevel)
            {
                expandedThreadsMap.RemoveThread(item.ListItemId);
            }
            else if (item.Level == MailMessageLevel)
            {
                expandedThreadsMap.RemoveMessage(GetId(item.PrimaryKeys, null), item.ListItemId);
            }
        }

        public override bool Remove(VirtualItem item)
        {
            bool result = base.Remove(item);
            if (result)
            {
                OnItemUnloaded(item);

                if (item.Level == MailMessageLevel)
                {
                    // check if item parent have latest expanded state
                    var threadRoot = new VirtualItem(ThreadRootLevel, GetId(item.PrimaryKeys, null), item.PrimaryKeys, null);
                    int parentIndex = data.IndexOf(threadRoot);
                    int threadLastIndex = FindLastChildIndex(data, parentIndex, ThreadRootLevel);

                    // When the last child index found is the slot right after the root, the root's
                    // IsExpanded is cleared. For a root in the view that reports the change,
                    // VirtualItem_PropertyChanged then runs the collapse path.
                    if (threadLastIndex == (parentIndex + 1))
                    {
                        data[parentIndex].IsExpanded = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks the item up by its old keys. If found, it and any children move to the new keys;
        /// otherwise a new item whose id comes from the new keys is added at the given level.
        /// </summary>
        public override void UpdateOrAddItem(int level, ListItemId accountItem, IComparable[] oldPrimary, IComparable[] oldSecondary, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            var virtualItem = new VirtualItem(level, accountItem, oldPrimary, oldSecondary);
            var dataIndex = data.BinarySearch(virtualItem);
            if (dataIndex >= 0)
            {
                UpdateItem(dataIndex, level, newPrimary, newSecondary);
            }
            else
            {
                Add(new VirtualItem(level, GetId(newPrimary, newSecondary), newPrimary, newSecondary, false));
            }
        }

        /// <summary>
        /// Same lookup as UpdateOrAddItem, but an item that is not found is left alone.
        /// </summary>
        public override void UpdateItem(int level, ListItemId accountItem, IComparable[] oldPrimary, IComparable[] oldSecondary, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            var virtualItem = new VirtualItem(level, accountItem, oldPrimary, oldSecondary);

            var dataIndex = data.BinarySearch(virtualItem);
            if (dataIndex >= 0)
            {
                UpdateItem(dataIndex, level, newPrimary, newSecondary);
            }
        }

        /// <summary>
        /// Children are collected before the root is updated, because the update can move the root
        /// and the slots after it would no longer hold its children. For example, a root at 10 with
        /// children at 11 and 12 gives lastChild 12 and two collected items. Each child is then
        /// found again by binary search and given the root's new primary keys while keeping its own
        /// secondary keys.
        /// </summary>
        protected void UpdateItem(int dataIndex, int level, IComparable[] newPrimary, IComparable[] newSecondary)
        {
            var childrenPrimaryKeys = new List<VirtualItem>();
            var lastChild = FindLastChildIndex(data, dataIndex, level);
            if (lastChild > dataIndex)
            {
                for (int i = dataIndex + 1; i <= lastChild; i++)
                {
                    childrenPrimaryKeys.Add(data[i]);
                }
            }

            UpdateItemInternal(dataIndex, newPrimary, newSecondary);

            foreach (var child in childrenPrimaryKeys)
            {
                dataIndex = data.BinarySearch(child);

                UpdateItemInternal(dataIndex, newPrimary, child.SecondaryKeys);
            }
        }

        /// <summary>
        /// CollapseItem runs first, then the children leave data, then the map entry is dropped,
        /// and only then are listeners told.
        /// </summary>
        private void OnThreadCollapsed(VirtualItem item)
        {
            CollapseItem(item);

            RemoveThreadChildrenFromData(item);

            expandedThreadsMap.RemoveThread(item.ListItemId);

            ThreadIsExpandedChanged?.Invoke(this, item);
        }

        private void RemoveThreadChildrenFromData(VirtualItem thread)
        {
            int dataIndex = data.BinarySearch(thread);
            if (dataIndex >= 0)
            {
                int childrenLevel = thread.Level + 1;
                if (dataIndex >= 0)
                {
                    int lastChildIndex = dataIndex + 1;

                    // find end of group
                    int finalIndex = data.Count - 1;
                    // The group ends just before the first item whose level is below the
                    // children's level, or at the end of data if there is none. Example: a root at
                    // 3, level-2 items at 4 and 5 and a level-1 item at 6 give finalIndex 5.
                    for (int i = lastChildIndex; i < data.Count; i++)
                    {
                        if (childrenLevel > data[i].Level)
                        {
                            finalIndex = i - 1;
                            break;
                        }
                    }

                    if (lastChildIndex <= finalIndex)
                    {
                        // Removing from the back keeps the lower indices valid. Each removed
                        // message is unloaded so that the map forgets it.
                        for (int i = finalIndex; i >= lastChildIndex; i--)
                        {
                            var messageToBeRemoved = data[i];
                            data.RemoveAt(i);

                            OnItemUnloaded(messageToBeRemoved);
                        }
                    }
                }
            }
        }

        // view adding/removing
        protected sealed override void OnItemAddedToView(VirtualItem item)
        {
            base.OnItemAddedToView(item);

            // Only roots are watched, so IsExpanded changes on messages start nothing here.
            if (item.Level == ThreadRootLevel)
            {
                item.PropertyChanged += VirtualItem_PropertyChanged;
            }
        }

        protected override void OnItemRemovedFromView(VirtualItem item)
        {
            base.OnItemRemovedFromView(item);

            if (item.Level == ThreadRootLevel)
            {
                // Collapsing before unsubscribing lets the handler still run when the item reports
                // the change, so a root leaving the view takes its children out of data and the
                // map.
                if (item.IsExpanded)
                {
                    item.IsExpanded = false;
                }

                item.PropertyChanged -= VirtualItem_PropertyChanged;
            }
        }

        // on view changed
        private void VirtualItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (VirtualItem)sender;
            // All other property names are ignored.
            if (e.PropertyName == nameof(VirtualItem.IsExpanded))
            {
                if (item.IsExpanded)
                {
                    OnThreadExpanded(item);
                }
                else
                {
                    OnThreadCollapsed(item);
                }
            }
        }

        /// <summary>
        /// Returns an empty list for a non-root item, for a root not in data, or for a root with no
        /// messages after it.
        /// </summary>
        public IEnumerable<VirtualItem> GetThreadChildren(VirtualItem item)
        {
            var children = new List<VirtualItem>();
            if (item.Level == ThreadRootLevel)
            {
                int index = data.BinarySearch(item);
                if (index >= 0)
                {
                    for (int i = index + 1; i < data.Count; i++)
                    {
                        var child = data[i];
                        // Stops at the first item that is not at message level, which is the next
                        // root or the end of data.
                        if (child.Level != MailMessageLevel)
                        {
                            break;
                        }

                        children.Add(child);
                    }
                }
            }

            return children;
        }

    }
}
