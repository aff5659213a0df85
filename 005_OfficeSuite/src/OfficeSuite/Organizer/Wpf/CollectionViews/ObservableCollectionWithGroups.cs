/*
 * Keeps items sorted in one list and builds a flattened view in which each group's header is
 * followed by its items while the group is expanded. The constructor fills the view from presorted
 * data and subscribes to the grouping's Expanded and Collapsed events, which insert or remove a
 * group's items. Add and Remove update both lists, adding a header for a new group and dropping it
 * with its last item. Every lookup is a binary search, so the comparer must sort each group just
 * before its own items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Organizer.Wpf.CollectionViews
{
    public class ObservableCollectionWithGroups<TItem, TGroup> : IReadOnlyList<TItem>
     where TItem : class
     where TGroup : IGroup<TItem>, TItem
    {
        /// <summary>
        /// Every item, without headers, in comparer order, whatever the state of its group.
        /// </summary>
        protected List<TItem> data;
        /// <summary>
        /// Headers plus the items of expanded groups; this is what Count, the indexer and
        /// enumeration expose.
        /// </summary>
        protected List<TItem> viewData;
        protected readonly IComparer<TItem> comparer;
        protected readonly CollectionView.IGrouping<TGroup, TItem> grouping;
        private readonly Action<int, TItem> OnItemAdded;
        private readonly Action<int, TItem> OnItemRemoved;
        private readonly Action<int, int, TItem> OnItemMoved;

        public ObservableCollectionWithGroups(List<TItem> sortedData, IComparer<TItem> comparer, GroupContext<TItem, TGroup> context)
        {
            this.comparer = comparer;
            OnItemAdded = context.OnItemAdded;
            OnItemRemoved = context.OnItemRemoved;
            OnItemMoved = context.OnItemMoved;
            data = sortedData;
            grouping = context.Grouping;
            grouping.Expanded += Grouping_Expanded;
            grouping.Collapsed += Grouping_Collapsed;
            viewData = new List<TItem>(data.Count);
            TItem item;
            // With empty data the loop never runs, so this default is never dereferenced.
            TGroup group = default;
            if (data.Count > 0)
            {
                group = grouping.Get(data[0]);
                viewData.Add(group);
            }
            for (int i = 0; i < data.Count; i++)
            {
                item = data[i];
                // A header is added whenever an item leaves the current group; e.g. [a1, a2, b1]
                // with both groups expanded gives [A, a1, a2, B, b1].
                if (!group.Contains(item))
                {
                    group = grouping.Get(item);
                    viewData.Add(group);
                }
                // Items are added only when their group is expanded, so a collapsed group starts
                // with just its header shown.
                if (group.IsExpanded)
                {
                    viewData.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes the entries between the header and the next header or the end, walking backward
        /// so lower indices stay valid. E.g. [G1, a, b, G2, c] gives index 1 and lastIndex 2,
        /// leaving [G1, G2, c]; an empty span gives lastIndex = index - 1 and removes nothing.
        /// </summary>
        private void Grouping_Collapsed(object sender, GroupEventArgs<TGroup> e)
        {
            int index = viewData.BinarySearch(e.Group, comparer);
            if (index >= 0)
            {
                index += 1;
                var lastIndex = viewData.Count - 1;
                for (int i = index; i < viewData.Count; i++)
                {
                    if (viewData[i] is TGroup)
                    {
                        lastIndex = i - 1;
                        break;
                    }
                }
                for (int i = lastIndex; i >= index; i--)
                {
                    RemoveItemCore(i);
                }
            }
        }

        /// <summary>
        /// The group is searched in data only for its sort position: the complement of a missed
        /// search points at its first child, and each following item the group contains is inserted
        /// right after the header.
        /// </summary>
        private void Grouping_Expanded(object sender, GroupEventArgs<TGroup> e)
        {
            int index = viewData.BinarySearch(e.Group, comparer);
            if (index >= 0)
            {
                int dataIndex = data.BinarySearch(e.Group, comparer);
                if (dataIndex < 0)
                {
                    dataIndex = ~dataIndex;
                }
                TItem item = default;
                for (int i = dataIndex; i < data.Count; i++)
                {
                    item = data[i];
                    if (!e.Group.Contains(item))
                    {
                        break;
                    }
                    AddItemCore(++index, item);
                }
            }
        }

        /// <summary>
        /// Ignores an item already in data. A header is inserted first when the item would start
        /// the view or follow an entry outside its group, and the post-increment then places the
        /// item after it. The item shows only if its group is expanded.
        /// </summary>
        public void Add(TItem item)
        {
            int index = data.BinarySearch(item, comparer);
            if (index < 0)
            {
                index = ~index;
                data.Insert(index, item);
                TGroup group = grouping.Get(item);
                int viewIndex = viewData.BinarySearch(item, comparer);
                viewIndex = ~viewIndex;
                if (viewIndex == 0 || !group.Contains(viewData[viewIndex - 1]))
                {
                    AddItemCore(viewIndex++, group);
                }
                if (group.IsExpanded)
                {
                    AddItemCore(viewIndex, item);
                }
            }
        }

        /// <summary>
        /// Returns true only when the item left the view; an item of a collapsed group is removed
        /// from data, and possibly its header too, yet false is returned.
        /// </summary>
        public bool Remove(TItem item)
        {
            if (item is TGroup group)
            {
                throw new InvalidOperationException("You can't delete groups. A group is deleted when all items inside are removed");
            }
            bool removed = false;
            int index = data.BinarySearch(item, comparer);
            if (index >= 0)
            {
                data.RemoveAt(index);
                group = grouping.Get(item);
                bool removeGroup = ShouldRemoveGroup(index, group);
                if (group.IsExpanded)
                {
                    index = viewData.BinarySearch(item, comparer);
                    if (index >= 0)
                    {
                        removed = true;
                        if (removeGroup)
                        {
                            RemoveItemCore(index);
                            // A sole item's header sits just before it, so it is at index - 1 once
                            // the item is gone.
                            RemoveItemCore(index - 1);
                        }
                        else
                        {
                            RemoveItemCore(index);
                        }
                    }
                }
                else if (removeGroup)
                {
                    index = viewData.BinarySearch(group, comparer);
                    RemoveItemCore(index);
                }
            }
            return removed;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool ShouldRemoveGroup(int removedElementIndex, TGroup group)
        {
            return (removedElementIndex == 0 || !group.Contains(data[removedElementIndex - 1]))
                   &&
                   (removedElementIndex == data.Count || !group.Contains(data[removedElementIndex]));
        }

        /// <summary>
        /// viewData changes before the callback, so handlers see the list already holding the item
        /// at the reported index.
        /// </summary>
        private void AddItemCore(int index, TItem item)
        {
            viewData.Insert(index, item);
            OnItemAdded(index, item);
        }

        private void RemoveItemCore(int index)
        {
            TItem removedItem = viewData[index];
            viewData.RemoveAt(index);
            OnItemRemoved(index, removedItem);
        }

        /// <summary>
        /// Searches the view, so headers are found and items of collapsed groups give -1.
        /// </summary>
        public int IndexOf(TItem item)
        {
            int index = -1;
            if (item != null)
            {
                index = viewData.BinarySearch(item, comparer);
            }
            return index < 0 ? -1 : index;
        }

        public bool Contains(TItem item)
        {
            return IndexOf(item) >= 0;
        }

        public int Count => viewData.Count;

        public TItem this[int index] => viewData[index];

        public IEnumerator<TItem> GetEnumerator()
        {
            return viewData.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TItem> GetDataEnumerator()
        {
            return data.GetEnumerator();
        }

        /// <summary>
        /// Yields the run of data the group contains, starting where the group would sort; a
        /// non-group argument yields nothing.
        /// </summary>
        public IEnumerable<TItem> GetChildren(TItem groupItem)
        {
            int start = data.BinarySearch(groupItem, comparer);
            if (start < 0)
            {
                start = ~start;
            }
            for (int i = start; i < data.Count; i++)
            {
                if (groupItem is TGroup group && group.Contains(data[i]))
                {
                    yield return data[i];
                }
                else
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Compares a sorted copy with items position by position, by reference.
        /// </summary>
        private bool CheckSort(List<TItem> items)
        {
            List<TItem> sortedItems = new List<TItem>(items);
            sortedItems.Sort(comparer);
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != sortedItems[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
