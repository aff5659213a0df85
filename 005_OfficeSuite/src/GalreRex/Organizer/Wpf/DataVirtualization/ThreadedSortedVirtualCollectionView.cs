using System;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
	class ThreadedSortedVirtualCollectionView : SortedVirtualCollectionView
	{
		public ThreadedSortedVirtualCollectionView(System.Collections.Generic.IComparer<VirtualItem> comparer, int capacity)
			: base(comparer, capacity)
		{
		}

		/// <summary>
		/// Thread-aware choice of the new current item after the current one is removed; only
		/// message-level removals that are neither at the top nor past the end are adjusted.
		/// </summary>
		protected override int CalculateNewCurrentWhenCurrentIsRemoved(int index, VirtualItem itemRemoved)
		{
			int result = base.CalculateNewCurrentWhenCurrentIsRemoved(index, itemRemoved);

			// Reads this[index - 1], which is why index must be above zero.
			if (index < Count && index > 0 && itemRemoved.Level == 2)
			{
				if (this[index].Level == 0)
				{
					// this is for when only the thread root remains, but we want to select
					// the old deleted message
					result = Math.Max(0, result - 2);
				}
				else if (this[index].Level == 1 && this[index - 1].Level >= 1)
				{
					// this is for when the removed one was the last item in thread
					// so we want to select the message, but not the thread
					result--;
				}
			}

			return result;
		}
	}
}
