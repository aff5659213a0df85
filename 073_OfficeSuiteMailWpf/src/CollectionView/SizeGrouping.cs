/*
 * Assigns each mail message summary to one of seven size bands and keeps those bands as sorted
 * group objects. The constructor builds the bands from the bounds in ranges and sorts them with
 * the supplied comparer. Get then finds an item's band. It first tries the band after the last one
 * returned, which suits items arriving in sorted order, and otherwise falls back to a binary
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    internal sealed class SizeGrouping : Grouping<SizeGroup>, Organizer.Wpf.CollectionView.IGrouping<SizeGroup, MailMessageSummaryLight>, IGroupObservable<SizeGroup>
    {
        private const int kbByte = 1024;
        private const int mbByte = 1024 * 1024;

        /// <summary>
        /// Upper bounds of the bands, in bytes; six bounds give seven bands, the last open up to
        /// UInt64.MaxValue.
        /// </summary>
        private static ulong[] ranges = new ulong[]
        {
            10 * kbByte,
            25 * kbByte,
            1 * mbByte,
            5 * mbByte,
            10 * mbByte,
            25 * mbByte
        };
       
        private readonly List<MailMessageSummaryLight> groups = new List<MailMessageSummaryLight>();
        
        private readonly IComparer<MailMessageSummaryLight> comparer;
        private readonly SortDirection sortDirection;
        
        internal IEnumerable<SizeGroup> Groups => groups.Cast<SizeGroup>();
        private int lastIndex = -1;
        
        public SizeGrouping(IComparer<MailMessageSummaryLight> comparer, SortDirection sortDirection)
        {
            SizeGroupType type = SizeGroupType.Tiny;
            // Runs one step past the end to add the open last band; for example, i == 1 gives the
            // band 10241 to 25600 bytes.
            for (int i = 0; i <= ranges.Length; i++)
            {
                ulong start;
                ulong end;
                if (i == 0)
                {
                    start = 0;
                    end = ranges[i];
                }
                else if (i == ranges.Length)
                {
                    start = ranges[i - 1] + 1;
                    end = UInt64.MaxValue;
                }
                else
                {
                    start = ranges[i - 1] + 1;
                    end = ranges[i];
                }

                groups.Add(CreateGroup(start, end, sortDirection, type++));
            }
            
            groups.Sort(comparer);
            
            this.comparer = comparer;
            this.sortDirection = sortDirection;
        }
        
        /// <summary>
        /// The group's start value is the range's lower bound when ascending and its upper bound
        /// otherwise.
        /// </summary>
        private MailMessageSummaryLight CreateGroup(ulong start, ulong end, SortDirection sortDirection, SizeGroupType sizeGroupType)
        {
            return new SizeGroup(
                grouping: this, 
                start: sortDirection == SortDirection.Asc ? start : end,
                range: new ULongRange(start, end), 
                sizeGroupType: sizeGroupType);
        }

        private int IndexOf(MailMessageSummaryLight item)
        {
            var index = groups.BinarySearch(item, comparer);
            // A miss returns the complement of the insertion point; subtracting one picks the
            // group just before the item, which is the band it falls into.
            return index < 0 ? ~index - 1 : index;
        }
        
        public SizeGroup Get(MailMessageSummaryLight item)
        {
            if (lastIndex < groups.Count - 1 && ((SizeGroup)groups[lastIndex + 1]).Contains(item))
            {
                lastIndex++;
                return (SizeGroup)groups[lastIndex];
            }

            lastIndex = IndexOf(item);
            return (SizeGroup)groups[lastIndex];
        }
    }
}
