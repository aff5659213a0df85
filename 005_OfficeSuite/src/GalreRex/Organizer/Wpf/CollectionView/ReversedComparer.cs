/*
 * Negates another comparer's result, turning ascending order into descending for sorting and
 * binary searches.
 */
using System.Collections.Generic;

namespace GalreRex.Organizer.Wpf.CollectionView
{
	public class ReversedComparer<T> : IComparer<T>
	{
		private readonly IComparer<T> comparer;

		public ReversedComparer(IComparer<T> comparer)
		{
			this.comparer = comparer;
		}

		public int Compare(T x, T y)
		{
			return -comparer.Compare(x, y);
		}
	}
}
