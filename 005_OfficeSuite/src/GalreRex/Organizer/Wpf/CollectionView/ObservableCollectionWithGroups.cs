using GalreRex.Framework;
using GalreRex.Organizer.Wpf.CollectionView.Groups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GalreRex.Organizer.Wpf.CollectionView
{
	/// <summary>
	/// Keeps two lists: data holds every item in comparer order, viewData holds each group header
	/// followed by its items when expanded. Both must stay sorted by the same comparer, with every
	/// group ordered before its own items, because every lookup here is a binary search.
	/// </summary>
	public class ObservableCollectionWithGroups<TItem, TGroup> : IReadOnlyList<TItem>
		where TItem : class
		where TGroup : IGroup<TItem>, TItem
	{
		protected List<TItem> data;
		protected List<TItem> viewData;

		protected readonly IComparer<TItem> comparer;
		protected readonly IGrouping<TGroup, TItem> grouping;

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

			// Builds viewData from data, which must already be sorted. A header is added whenever
			// the next item falls outside the current group, so an empty list gives an empty view.
			viewData = new List<TItem>(data.Count);
			TItem item;
			TGroup currentGroup = default;
			if (data.Count > 0)
			{
				currentGroup = grouping.Get(data[0]);
				viewData.Add(currentGroup);
			}
			for (var i = 0; i < data.Count; i++)
			{
				item = data[i];
				if (!currentGroup.Contains(item))
				{
					currentGroup = grouping.Get(item);
					viewData.Add(currentGroup);
				}
				// A collapsed group shows only its header, as in Add.
				if (currentGroup.IsExpanded)
				{
					viewData.Add(item);
				}
			}
		}

		private void Grouping_Collapsed(object sender, GroupEventArgs<TGroup> e)
		{
			// A collapsed group's items are the run of non-group entries right after its header;
			// that run ends at the next header or at the end of the list.
			int index = viewData.BinarySearch(e.Group, comparer);

			if (index >= 0)
			{
				//Remove all items till the next group
				index++;
				var inclusiveMax = viewData.Count - 1;
				for (int i = index; i < viewData.Count; i++)
				{
					if (viewData[i] is TGroup)
					{
						inclusiveMax = i - 1;
						break;
					}
				}

				// Removing from the back keeps the indexes that are still pending valid, and each
				// removal is reported separately.
				for (int i = inclusiveMax; i >= index; i--)
				{
					RemoveItemCore(i);
				}
			}
		}

		private void Grouping_Expanded(object sender, GroupEventArgs<TGroup> e)
		{
			int groupIndex = viewData.BinarySearch(e.Group, comparer);
			if (groupIndex >= 0)
			{
				// The group itself is not in data, so the search usually lands on the insertion
				// point, which is where the group's first item would sit.
				int dataIndex = data.BinarySearch(e.Group, comparer);
				if (dataIndex < 0)
				{
					dataIndex = ~dataIndex;
				}
				TItem item = default;
				for (int i = dataIndex; i < data.Count; i++)
				{
					item = data[i];

					if (e.Group.Contains(item))
					{
						// Items are inserted one by one right after the header and keep their data
						// order. The loop stops at the first item outside the group.
						AddItemCore(++groupIndex, item);
					}
					else
					{
						break;
					}
				}
			}
		}

		public void Add(TItem item)
		{
			var index = data.BinarySearch(item, comparer);
			if (index >= 0)
			{
				//item already in the list
				return;
			}
			else
			{
				index = ~index;
				data.Insert(index, item);

				var group = grouping.Get(item);

				// The item is not in viewData yet, so the search always yields a complement, which
				// is the insertion point.
				var viewIndex = viewData.BinarySearch(item, comparer);
				//All groups must come before the items
				//We ensure that with a negative sign
				viewIndex = ~viewIndex;
				/* If we have the same group already existing or the item should be placed at the beginning of the list
				 * we don't add the group
				 * Since the binary search returns the index where the item would have to be,
				 * we check if the previous item is in the same group (viewIndex - 1)
				 */
				if (viewIndex == 0 || !group.Contains(viewData[viewIndex - 1]))
				{
					// The header goes in first, and the item index moves past it.
					AddItemCore(viewIndex++, group);
				}

				// A collapsed group gets only its header; the item exists in data alone.
				if (group.IsExpanded)
				{
					AddItemCore(viewIndex, item);
				}
			}
		}

		public bool Remove(TItem item)
		{
			if (item is TGroup group)
			{
				throw new InvalidOperationException("You can't delete groups. A group is deleted when all items inside are removed");
			}
			else
			{
				var groupRemoved = false;
				int dataIndex = data.BinarySearch(item, comparer);
				if (dataIndex >= 0)
				{
					data.RemoveAt(dataIndex);
					group = grouping.Get(item);

					// This must be worked out after the item leaves data, so that the neighbours
					// now at dataIndex-1 and dataIndex are checked.
					var shouldRemoveGroup = ShouldRemoveGroup(dataIndex, group);
					if (group.IsExpanded)
					{
						int viewIndex = viewData.BinarySearch(item, comparer);
						if (viewIndex >= 0)
						{
							groupRemoved = true;
							if (shouldRemoveGroup)
							{
								//Remove the empty group
								RemoveItemCore(viewIndex);
								// The item sits right after its header, so once the item is
								// removed at viewIndex, the header is at viewIndex - 1.
								RemoveItemCore(viewIndex - 1);
							}
							else
							{
								RemoveItemCore(viewIndex);
							}
						}
					}
					else if (shouldRemoveGroup)
					{
						//The group has to be removed. The item has already been removed
						var groupIndex = viewData.BinarySearch(group, comparer);
						RemoveItemCore(groupIndex);
					}
				}

				// The return value is true whenever an expanded item was removed from the view,
				// not only when its group was removed.
				return groupRemoved;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool ShouldRemoveGroup(int removedElementIndex, TGroup group)
		{
			// True when neither neighbour left in data belongs to the group, meaning the removed
			// item was the group's last one.
			return (removedElementIndex == 0 || !group.Contains(data[removedElementIndex - 1]))
				&& (removedElementIndex == data.Count || !group.Contains(data[removedElementIndex]));
		}

		private void AddItemCore(int index, TItem item)
		{
			viewData.Insert(index, item);
			OnItemAdded(index, item);
		}

		/// <summary>
		/// Removes the item at the given index. Use only with indexes inside the views collections
		/// </summary>
		private void RemoveItemCore(int index)
		{
			var item = viewData[index];
			viewData.RemoveAt(index);
			OnItemRemoved(index, item);
		}

		public int IndexOf(TItem item)
		{
			// The result is -1 for null or for anything not shown, including items hidden inside
			// collapsed groups.
			int index = -1;
			//Telerik call IndexOf with null values sometimes
			if (item != null)
				index = viewData.BinarySearch(item, comparer);

			if (index < 0)
				return -1;
			return index;
		}

		public bool Contains(TItem item)
		{
			return IndexOf(item) >= 0;
		}

		#region IReadOnlyList
		public int Count
		{
			get
			{
				return viewData.Count;
			}
		}

		public TItem this[int index]
		{
			get
			{
				return viewData[index];
			}
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			return viewData.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region UI
		public IEnumerator<TItem> GetDataEnumerator()
		{
			return data.GetEnumerator();
		}

		/// <summary>
		/// Returns an empty enumeration if the item isn't a group
		/// If the item is a group it returns all child items. Henceforth the name GetChildren
		/// </summary>
		public IEnumerable<TItem> GetChildren(TItem groupItem)
		{
			if (groupItem is not TGroup)
			{
				yield break;
			}

			var viewIndex = viewData.BinarySearch(groupItem, comparer);
			if (viewIndex >= 0)
			{
				++viewIndex;
				// The scan runs to the next header, so a collapsed group yields nothing.
				foreach (var item in viewData.Skip(viewIndex))
				{
					if (item is TGroup)
					{
						yield break;
					}
					else
					{
						yield return item;
					}
				}
			}
		}
		#endregion

		#region Tests

		/// <summary>
		/// Checks that a list matches its comparer-sorted copy by reference equality.
		/// </summary>
		private bool CheckSort(List<TItem> items)
		{
			var clone = new List<TItem>(items);
			clone.Sort(comparer);
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] != clone[i])
					return false;
			}

			return true;
		}

		#endregion
	}
}
