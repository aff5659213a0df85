/*
 * Chains comparers into one ordering. Compare asks each comparer in list order and returns the
 * first nonzero result, so earlier comparers act as primary keys and later ones break ties. With
 * an empty list, every pair compares equal.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    public abstract class CompositeComparer<T> : IComparer<T>
        where T : IAccountItem
    {
        protected readonly List<IComparer<T>> comparers;

        public CompositeComparer(IEnumerable<IComparer<T>> comparers)
        {
            // The list is copied here, so adding to the caller's collection later does not change
            // the chain.
            this.comparers = new List<IComparer<T>>(comparers);
        }

        public int Compare(T x, T y)
        {
            int result = 0;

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
