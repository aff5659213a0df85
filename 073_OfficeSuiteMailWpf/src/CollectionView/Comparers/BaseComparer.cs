/*
 * Base comparer for account items. Subclasses give an ascending comparison in CompareInternal.
 * Compare multiplies that result by +1 or -1 for the chosen direction. It then breaks any
 * remaining tie by putting IGroup items ahead of non-group items.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Mail.Wpf.CollectionView.Comparers
{
    internal abstract class BaseComparer<T> : IComparer<T> where T : IAccountItem
    {
        private readonly int sortDirectionCoeficient;

        public SortDirection SortDirection { get; }

        public BaseComparer(SortDirection sortDirection)
        {
            this.SortDirection = sortDirection;
            // Ascending keeps the sign of CompareInternal; any other SortDirection value reverses
            // it. For example, 1 becomes -1.
            this.sortDirectionCoeficient =
                                sortDirection == SortDirection.Ascending ? 1 : -1;
        }

        protected abstract int CompareInternal(T x, T y);

        public int Compare(T x, T y)
        {
            int result = CompareInternal(x, y);
            result *= this.sortDirectionCoeficient;

            // This tie-break runs after the sign flip, so a group sorts ahead of an equal
            // non-group item in both directions. Two groups, or two non-groups, stay equal.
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
    }
}
