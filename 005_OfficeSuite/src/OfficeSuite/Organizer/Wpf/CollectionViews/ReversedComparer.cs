/*
 * Negates a wrapped comparer's result, so sorting or binary searching with it gives the reverse
 * order.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.CollectionViews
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
