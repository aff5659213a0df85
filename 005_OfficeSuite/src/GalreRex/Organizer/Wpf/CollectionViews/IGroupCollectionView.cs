/*
 * Declares the grouped collection view contract, which adds a child lookup for a group, and an
 * Expandable holder that starts expanded and reports each real state change to a Grouping.
 */
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace GalreRex.Organizer.Wpf.CollectionViews
{
	public interface IGroupCollectionView<TItem, TGroup> : IReadOnlyGroupCollection<TItem>, IListCollectionView<TItem>, ISupportItemUpdates<TItem>
		where TItem : class
		where TGroup : IGroup<TItem>, TItem
	{
		IEnumerable<TItem> GetChildren(TItem group);
	}

	internal sealed class Expandable<TGroup>
	{
		private readonly TGroup group;
		private readonly Grouping<TGroup> groupObserver;
		private bool isExpanded = true;

		public Expandable(TGroup group, Grouping<TGroup> groupObserver)
		{
			this.group = group;
			this.groupObserver = groupObserver;
		}

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}

			set
			{
				// Assigning the value it already holds does nothing, so listeners see only real
				// changes.
				if (isExpanded != value)
				{
					isExpanded = value;
					if (isExpanded)
					{
						groupObserver.OnExpanded(group);
					}
					else
					{
						groupObserver.OnCollapsed(group);
					}
				}
			}
		}
	}
}
