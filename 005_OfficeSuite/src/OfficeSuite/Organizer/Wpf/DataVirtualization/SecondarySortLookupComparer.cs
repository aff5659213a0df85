/*
 * Compares rows that are laid out by the primary sort properties, using a different, secondary
 * list of properties. The constructor maps each secondary property to the slot of the first
 * primary property with the same Type, so Compare reads that slot from both rows and the first
 * nonzero result wins.
 */
using OfficeSuite.Organizer.Core;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class SecondarySortLookupComparer : IComparer<IComparable[]>
    {
        private readonly SortProperty[] secondarySortProperties;
        private int[] lookupIndices;
        private readonly int expectedComparablesLength;

        public SecondarySortLookupComparer(SortProperty[] primarySortProperties, SortProperty[] secondarySortProperties)
        {
            this.expectedComparablesLength = primarySortProperties.Length;
            this.secondarySortProperties = secondarySortProperties;

            this.lookupIndices = new int[secondarySortProperties.Length];
            // Example: primary [ReceivedDate, Id] and secondary [Id] give lookupIndices [1]. A
            // secondary type with no match keeps the array's default 0 and reads slot 0.
            for (int i = 0; i < secondarySortProperties.Length; i++)
            {
                for (int j = 0; j < primarySortProperties.Length; j++)
                {
                    if (secondarySortProperties[i].Type == primarySortProperties[j].Type)
                    {
                        this.lookupIndices[i] = j;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Both rows must use the primary layout; an empty secondary list makes every pair equal.
        /// </summary>
        public int Compare(IComparable[] left, IComparable[] right)
        {
            int result = 0;

            for (int i = 0; i < this.secondarySortProperties.Length; i++)
            {
                result = this.secondarySortProperties[i].Compare(left[this.lookupIndices[i]], right[this.lookupIndices[i]]);

                if (result != 0)
                {
                    return result;
                }
            }

            return result;
        }
    }
}
