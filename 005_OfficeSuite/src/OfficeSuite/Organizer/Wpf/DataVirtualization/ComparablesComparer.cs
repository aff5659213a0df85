/*
 * Orders rows of comparable values by a list of sort properties, where slot i of each row is
 * compared by sort[i]. The first slot that differs decides, and rows equal in every slot compare
 * as 0.
 */
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class ComparablesComparer : IComparer<IComparable[]>
    {
        private readonly SortProperty[] sort;

        public ComparablesComparer(SortProperty[] sort)
        {
            this.sort = sort;
        }

        /// <summary>
        /// Each row must have at least as many slots as sort has entries, or indexing throws; an
        /// empty sort makes every pair of rows equal.
        /// </summary>
        private static int Compare(SortProperty[] sort, IComparable[] left, IComparable[] right)
        {
            int result = 0;
            for (int i = 0; i < sort.Length; i++)
            {
                result = sort[i].Compare(left[i], right[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return result;
        }

        public int Compare(IComparable[] x, IComparable[] y)
        {
            return Compare(sort, x, y);
        }
    }
}
