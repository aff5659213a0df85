/*
 * Adds in-place sorting to an observable collection by moving items one at a time, so each reorder
 * is raised as a Move change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OfficeSuite.Framework.Wpf.Collections
{
	public class SortableObservableCollection<T> : ObservableCollection<T>
	{
		public SortableObservableCollection() : base()
		{ }

		public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
		{ }

    public void Sort<TKey>(Func<T, TKey> keySelector)
		{
			InternalSort(Items.OrderBy(keySelector));
		}

		public void SortDescending<TKey>(Func<T, TKey> keySelector)
		{
			InternalSort(Items.OrderByDescending(keySelector));
		}

		public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
		{
			InternalSort(Items.OrderBy(keySelector, comparer));
		}

		private void InternalSort(IEnumerable<T> sortedItems)
		{
			// The sorted order is taken in full before any Move changes Items.
			var sortedItemsList = sortedItems.ToList();

			for (int i = 0; i < sortedItemsList.Count; i++)
			{
				int oldIndex = i;
				while (!EqualityComparer<T>.Default.Equals(Items[oldIndex], sortedItemsList[i])) oldIndex++;
				Move(oldIndex, i);
			}
		}

	}

}
