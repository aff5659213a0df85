using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// This comparer return the following among Occurrence objects that overlaps:
    /// 1. Multi-day events are ordered before Single-day events
    /// 2. Events are ordered by their Start Time (all-day events by their date only)
    /// 3. Events are then ordered by their End Time. The event which ends last, appears first.
    /// 4. If still equal, sorted by occurrence type.
    /// 5. If still equal, sorted by event name.
    /// 6. If still equal, sorted by Id.
    /// </summary>
    class OccurrenceComparer : IComparer<Occurrence>
    {
        // implementing a singleton because this class doesn't have any state
        public static OccurrenceComparer Instance;

        static OccurrenceComparer()
        {
            Instance = new OccurrenceComparer();
        }

        public int Compare(Occurrence x, Occurrence y)
        {
            int result;

            // multi-day events should be placed before single-day events
            bool xIsMultiDay = x.TimeSpan.IsMultiDay;
            bool yIsMultiDay = y.TimeSpan.IsMultiDay;
            
            if ((result = xIsMultiDay.CompareTo(yIsMultiDay)) != 0)
            {
                // bool.CompareTo orders false before true, so negating the result puts multi-day
                // entries ahead of single-day ones.
                return -result;
            }

            // sort all-day events by their date only, so 00:00 hour events do not appear first
            DateTime xStart = x.AllDayEvent ? x.TimeSpan.Start.Date : x.TimeSpan.Start;
            DateTime yStart = y.AllDayEvent ? y.TimeSpan.Start.Date : y.TimeSpan.Start;

            if ((result = xStart.CompareTo(yStart)) != 0)
            {
                return result;
            }

            // even if both are all-day events, the last day needs to be exclusive for comparison
            DateTime xEnd = x.TimeSpan.End;
            // An all-day entry whose end falls on its start date, such as 00:00 to 00:00, is
            // compared as ending at the next midnight, one day after its start date, so it ranks
            // with full-day spans rather than as a zero-length event.
            if (x.AllDayEvent && x.TimeSpan.Start.Date == x.TimeSpan.End.Date)
            {
                xEnd = x.TimeSpan.Start.Date.AddDays(1);
            }

            DateTime yEnd = y.TimeSpan.End;
            if (y.AllDayEvent && y.TimeSpan.Start.Date == y.TimeSpan.End.Date)
            {
                yEnd = x.TimeSpan.Start.Date.AddDays(1);
            }

            // Starts are equal here, so the later end means the longer entry.
            if ((result = xEnd.CompareTo(yEnd)) != 0)
            {
                // Negated so the entry ending last is placed first.
                return -result;
            }

            // still tied, sort by occurrence type
            if ((result = x.OccurrenceType.CompareTo(y.OccurrenceType)) != 0)
            {
                return result;
            }

            // still tied, sort by event name
            if ((result = string.Compare(x.Name, y.Name)) != 0)
            {
                return result;
            }

            // still tied, use Id as tiebreaker
            result = x.Id.CompareTo(y.Id);

            return result;
        }
    }
}
