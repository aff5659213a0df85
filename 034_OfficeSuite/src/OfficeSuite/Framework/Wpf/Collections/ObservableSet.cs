/*
 * Keeps a sortable observable collection free of items that the comparer treats as equal.
 * Inserting such an item overwrites the existing one at its index, so adding an item equal to 2 to
 * [1, 2] leaves two items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Framework.Wpf.Collections
{
	public class ObservableSet<T> : SortableObservableCollection<T>
	{
		public IEqualityComparer<T> EqualityComparer { get; }

		public ObservableSet(IEqualityComparer<T> equalityComparer)
		{
			EqualityComparer = equalityComparer;
		}

		/// <summary>
		/// Distinct keeps the first of each group of equal items, in their original order.
		/// </summary>
		public ObservableSet(IEnumerable<T> collection, IEqualityComparer<T> equalityComparer)
			: base(collection.Distinct(equalityComparer))
		{
			EqualityComparer = equalityComparer;
		}

		protected override void InsertItem(int index, T item)
		{
			if (!UpdateExisting(item))
			{
				base.InsertItem(index, item);
			}
		}

		protected override void SetItem(int index, T item)
		{
			var indexOfSameItem = this.ToList().FindIndex(x => EqualityComparer.Equals(x, item));
			// Storing an item equal to one held at another index would create a duplicate, so it
			// is rejected.
			if (indexOfSameItem >= 0 && indexOfSameItem != index)
			{
				throw new ArgumentException(nameof(item));
			}

			var containsSameElement = this.All(x => EqualityComparer.Equals(x, item));
			if (!containsSameElement)
			{
				base.SetItem(index, item);
			}
		}

		private bool UpdateExisting(T item)
		{
			var updated = false;

			var existingIndex = this.ToList().FindIndex(x => EqualityComparer.Equals(x, item));
			if (existingIndex >= 0)
			{
				var index = existingIndex;
				if (index >= 0)
				{
					base.SetItem(index, item);
					updated = true;
				}
			}

			return updated;
		}
	}
}
