/*
 * Supplies DateGrouping with StartDateGroup headers. For each range handed to CreateGroup, it
 * builds a header bound to this grouping that covers that range.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.CollectionView.Groups;

namespace OfficeSuite.Calendar.Wpf.CollectionView.Groups
{
    public sealed class StartDateGrouping : DateGrouping<StartDateGroup, AppointmentLight>
    {
        public StartDateGrouping(DateTime today, SortDirection sortDirection,
            IComparer<AppointmentLight> comparer) : base(today, sortDirection, comparer)
        {
        }

        protected override AppointmentLight CreateGroup(
            DateTime startDate,
            DateTime endDate,
            SortDirection direction,
            DateGroupType type)
        {
            return new StartDateGroup(this,
                type,
                direction == SortDirection.Ascending ? startDate : endDate,
                new TimeRange(startDate, endDate));
        }
    }
}
