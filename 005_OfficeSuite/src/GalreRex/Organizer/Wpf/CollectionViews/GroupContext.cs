/*
 * Carries the grouping rules and three index-based callbacks (add, remove, move) from a view into
 * the grouped list it builds; GroupCollectionView supplies its own handlers here.
 */
using System;

namespace GalreRex.Organizer.Wpf.CollectionViews
{
	public sealed class GroupContext<TItem, TGroup>
		where TItem : class
		where TGroup : IGroup<TItem>
	{
		public GroupContext(
			IGrouping<TGroup, TItem> grouping,
			Action<int, TItem> onItemAdded,
			Action<int, TItem> onItemRemoved,
			Action<int, int, TItem> onItemMoved)
		{
			Grouping = grouping;
			OnItemAdded = onItemAdded;
			OnItemRemoved = onItemRemoved;
			OnItemMoved = onItemMoved;
		}

		public IGrouping<TGroup, TItem> Grouping { get; }
		public Action<int, TItem> OnItemAdded { get; }
		public Action<int, TItem> OnItemRemoved { get; }
		public Action<int, int, TItem> OnItemMoved { get; }
	}
}
