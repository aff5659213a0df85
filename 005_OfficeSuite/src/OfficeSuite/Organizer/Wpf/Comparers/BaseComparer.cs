/*
 * Base class for comparers that know their sort direction. Subclasses supply an ascending
 * comparison in CompareInternal, and Compare flips its sign for descending order, then breaks ties
 * by putting groups ahead of other items.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Organizer.Wpf.Comparers
{
    public abstract class BaseComparer<T> : System.Collections.Generic.IComparer<T> where T : IHasAccount
    {
        public OfficeSuite.Framework.SortDirection SortDirection { get; }

        private readonly int sortDirectionCoeficient;

        public BaseComparer(OfficeSuite.Framework.SortDirection sortDirection)
        {
            this.SortDirection = sortDirection;

            // Any value other than Ascending is treated as descending (-1).
            sortDirectionCoeficient = sortDirection == OfficeSuite.Framework.SortDirection.Ascending ? 1 : -1;
        }

        public int Compare(T x, T y)
        {
            int result = this.CompareInternal(x, y);

            result *= this.sortDirectionCoeficient;

            // The tie-break runs after the sign flip, so groups come first in both directions. For
            // example, descending with CompareInternal returning 0 and x a group gives -1.
            if (result == 0)
            {
                if (x is IGroup && !(y is IGroup))
                {
                    result = -1;
                }
                else if (y is IGroup && !(x is IGroup))
                {
                    result = 1;
                }
            }

            return result;
        }

        protected abstract int CompareInternal(T x, T y);
    }
}
