/*
 * Orders items by a chain of comparers. Each comparer is tried in the order given, and the first
 * nonzero result wins, so later comparers only break ties.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public abstract class CompositeComparer<T> : IComparer<T>
    {
        protected readonly List<IComparer<T>> comparers;

        public CompositeComparer(IEnumerable<IComparer<T>> comparers)
        {
            this.comparers = new List<IComparer<T>>(comparers);
        }

        public int Compare(T x, T y)
        {
            // With no comparers the loop never runs, and every pair compares as equal (0).
            int result = default(int);
            foreach (var comparer in this.comparers)
            {
                result = comparer.Compare(x, y);
                if (result != 0)
                {
                    break;
                }
            }

            return result;
        }
    }
}
