/*
 * Splits received dates into consecutive, non-overlapping ranges, each built as a group item by
 * the subclass's CreateGroup. The ranges are: today, each earlier day of the current week, three
 * weekly ranges, the rest of this month, last month, and everything older. The groups are sorted
 * with the supplied comparer, which is kept for later lookups. Get maps a message to its group. It
 * first tries the group after the previous hit, then falls back to a binary search. TimeRange is
 * an inclusive start/end pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionViews;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
    /// <summary>
    /// The DateGrouping constructor creates Today through Older; it never creates None, MonthRange
    /// or Year.
    /// </summary>
    public enum DateGroupType
    {
        None,
        Today,
        Yesterday,
        DayOfWeek,
        OneWeekAgo,
        TwoWeeksAgo,
        ThreeWeeksAgo,
        EarlierThisMonth,
        LastMonth,
        MonthRange,
        Older,
        Year,
    };

    public abstract class DateGrouping<TGroup> : Grouping<TGroup>, IGroupObservable<TGroup> where TGroup : MailMessageSummaryLight, IGroup<MailMessageSummaryLight>
    {
        /// <summary>
        /// Index of the group returned by the last Get. Starting at -1 makes the first fast-path
        /// check test group 0.
        /// </summary>
        private int lastIndex = -1;

        internal IEnumerable<TGroup> Groups => this.groups.Cast<TGroup>();

        /// <summary>
        /// Groups are stored as summaries so that List.BinarySearch and Sort can use the summary
        /// comparer; Groups casts them back to TGroup.
        /// </summary>
        private readonly List<MailMessageSummaryLight> groups = new List<MailMessageSummaryLight>();

        private readonly IComparer<MailMessageSummaryLight> comparer;

        protected abstract MailMessageSummaryLight CreateGroup(DateTime startDate, DateTime endDate, SortDirection direction, DateGroupType type);

        public DateGrouping(DateTime today, SortDirection sortDirection, IComparer<MailMessageSummaryLight> comparer)
        {
            // For example, if the culture's week starts on Monday and today is Wednesday,
            // startOfWeek is this Monday at midnight.
            var startOfWeek = FirstDayOfWeek(today.Date);
            var startOfMonth = new DateTime(today.Year, today.Month, day: 1);

            var lowerBound = DateTime.MaxValue;
            var upperBound = today.Date;

            // CreateGroup takes the earlier bound first. "upperBound" always holds a range's start
            // and "lowerBound" its end, so Today runs from midnight today to DateTime.MaxValue.
            this.groups.Add(this.CreateGroup(upperBound, lowerBound, sortDirection, DateGroupType.Today));
            lowerBound = upperBound;

            // Each pass adds one whole day, ending one tick before the next day starts. The loop
            // stops when lowerBound reaches startOfWeek. On the week's first day it adds nothing,
            // and upperBound stays at today's date.
            var isFirstDayInWeek = true;
            // add Yesterday and previous days of the current week as individual groups
            while (lowerBound > startOfWeek)
            {
                upperBound = lowerBound.AddDays(-1); // the previous day

                this.groups.Add(this.CreateGroup(upperBound, new DateTime(lowerBound.Ticks -1), sortDirection, isFirstDayInWeek ? DateGroupType.Yesterday : DateGroupType.DayOfWeek));
                isFirstDayInWeek = false;
                lowerBound = upperBound;
            }

            // In both cases upperBound now equals startOfWeek, so the weekly ranges start right
            // below it.
            lowerBound = upperBound;

            // add the last 3 week groups
            var type = DateGroupType.OneWeekAgo;
            // This adds three seven-day ranges going back from startOfWeek. The != check always
            // passes because upperBound moves seven days while lowerBound trails it. type++ steps
            // the enum from OneWeekAgo to ThreeWeeksAgo.
            for (int index = 0; index <= 2; index++)
            {
                upperBound = upperBound.AddDays(-7);

                if (upperBound != lowerBound)
                {
                    this.groups.Add(this.CreateGroup(upperBound, new DateTime(lowerBound.Ticks - 1), sortDirection, type++));
                    // 0 - OneWeekAgo, 1 - TwoWeeksAgo, 2 - ThreeWeeksAgo
                    lowerBound = upperBound;
                }
            }

            // Example: today is day 25 and the week began on day 23. The weekly ranges start on
            // days 16, 9 and 2. Because day 2 is after day 1, EarlierThisMonth covers day 1 only.
            // If the third weekly range reaches into last month, this group is skipped.
            if (upperBound > startOfMonth)
            {
                lowerBound = upperBound;
                upperBound = startOfMonth;
                this.groups.Add(this.CreateGroup(startOfMonth, new DateTime(lowerBound.Ticks -1), sortDirection, DateGroupType.EarlierThisMonth));
            }

            // LastMonth ends where the previous range began. That is either the start of this
            // month or the start of the third weekly range.
            lowerBound = upperBound;
            upperBound = startOfMonth.AddMonths(-1);
            this.groups.Add(this.CreateGroup(upperBound, new DateTime(lowerBound.Ticks - 1), sortDirection, DateGroupType.LastMonth));

            lowerBound = upperBound;

            // Older covers everything before the start of last month.
            this.groups.Add(this.CreateGroup(DateTime.MinValue, new DateTime(lowerBound.Ticks - 1), sortDirection, DateGroupType.Older));

            // The sort puts the groups in the comparer's order, so a descending comparer reverses
            // the list built above.
            this.groups.Sort(comparer);

            this.comparer = comparer;
        }

        private int IndexOf(MailMessageSummaryLight item)
        {
            // BinarySearch expects the groups sorted by this same comparer, which the constructor
            // ensures.
            var index = this.groups.BinarySearch(item, this.comparer);

            if (index < 0)
            {
                // When there is no exact match, ~index is the insertion point. Subtracting 1 gives
                // the group just before the item. For example, with an item between groups 1 and
                // 2, BinarySearch returns -3, ~(-3) is 2, and the result is 1.
                return ~index - 1;
            }

            return index;
        }

        public TGroup Get(MailMessageSummaryLight item)
        {
            // This is a fast path for items fed in list order: it tries the group right after the
            // previous hit, using that group's Contains. It does not recheck the previous group
            // itself, so an item in the same group goes through IndexOf.
            if (this.lastIndex < this.groups.Count - 1 && ((IGroup<MailMessageSummaryLight>)this.groups[this.lastIndex + 1]).Contains(item))
            {
                // lastIndex + 1 is also a valid index

                this.lastIndex++;
                return (TGroup)this.groups[this.lastIndex];
            }

            this.lastIndex = this.IndexOf(item);
            return (TGroup)this.groups[this.lastIndex];
        }

        private static DateTime FirstDayOfWeek(DateTime dt)
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // This counts the days back to the culture's first weekday. For example, with Monday
            // (1) as first day and a Sunday (0): (7 + (0 - 1)) % 7 = 6, so it steps back 6 days.
            var diff = (7 + (dt.DayOfWeek - culture.DateTimeFormat.FirstDayOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }

    public class TimeRange
    {
        public DateTime Start { get; }
        public DateTime End { get; }

        public TimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public bool IsWithin(DateTime time)
        {
            // Both ends are inclusive.
            return Start <= time && End >= time;
        }
    }
}
