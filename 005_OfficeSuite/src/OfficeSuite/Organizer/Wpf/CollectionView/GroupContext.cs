/*
 * Carries a grouping together with the three callbacks that a grouped list uses to report row
 * changes by index; GroupCollectionView supplies its own handlers here.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public sealed class GroupContext<TItem, TGroup>
        where TItem : class
        where TGroup : IGroup<TItem>
    {
        public GroupContext(IGrouping<TGroup, TItem> grouping, Action<int, TItem> onItemAdded, Action<int, TItem> onItemRemoved,
            Action<int, int, TItem> onItemMoved)
        {
            this.Grouping = grouping;
            this.OnItemAdded = onItemAdded;
            this.OnItemRemoved = onItemRemoved;
            this.OnItemMoved = onItemMoved;
        }

        public IGrouping<TGroup, TItem> Grouping { get; }

        public Action<int, TItem> OnItemAdded { get; }

        public Action<int, TItem> OnItemRemoved { get; }

        /// <summary>
        /// The arguments are old index, new index, then the item.
        /// </summary>
        public Action<int, int, TItem> OnItemMoved { get; }
    }
}
