/*
 * Slices a flat list of whole-day spans into week rows and answers index and overlap queries about
 * them. Calculate must run first, because every other method reads the rows it rebuilds, and each
 * call clears the previous rows. Each row stores its days and a span from the first day's start to
 * the last day's end, so IsVisible and GetWeekIndexAtSpan can test a whole row with one
 * intersection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using QuareFen.Diagnostics;
using QuareFen.Extensions;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewTimeService : IMonthsViewTimeService
    {
        private readonly List<MonthViewRow> monthViewRows = new();
        private IReadOnlyList<DateTimeSpan>? lastVisibleDays;

        [ExcludeFromCodeCoverage]
        public Result Calculate(
            IReadOnlyList<DateTimeSpan> days,
            int daysPerWeekCount,
            int weeksCount)
        {
            monthViewRows.Clear();
            for (var weekIndex = 0; weekIndex < weeksCount; weekIndex++)
            {
                var monthViewDays = new List<DateTimeSpan>();
                for (int i = 0; i < daysPerWeekCount; i++)
                {
                    // Days are read row by row: with 7 days per week, week 2 day 3 is element 17.
                    // The list needs at least weeksCount times daysPerWeekCount items.
                    var day = days[weekIndex * daysPerWeekCount + i];
                    DebugHelper.AssertWithoutMessage(day.Start.StartOfDay() == day.Start);
                    DebugHelper.AssertWithoutMessage(day.Start.EndOfDay() == day.End);
                    monthViewDays.Add(day);
                }

                monthViewRows.Add(new MonthViewRow(monthViewDays));
            }

            // The stored list instance is replaced only when the contents differ, so an equal list
            // keeps the earlier instance in the result.
            if (lastVisibleDays is null ||
                !days.SequenceEqual(lastVisibleDays))
            {
                lastVisibleDays = days;
            }

            // TotalDays is the length of the input list, which can exceed the number of days
            // placed in rows.
            return new Result(days.Count, monthViewRows.Count, lastVisibleDays);
        }

        public DateTimeSpan GetDayTimeSpan(int weekIndex, int dayIndex)
            => monthViewRows[weekIndex].Days[dayIndex];

        public DateTimeSpan GetRowTimeSpan(int weekIndex) => monthViewRows[weekIndex].Span;

        [ExcludeFromCodeCoverage]
        public bool IsVisible(int rowIndex, DateTimeSpan dateTimeSpan)
        {
           if (monthViewRows[rowIndex].Span.Intersects(dateTimeSpan))
           {
                var spans = monthViewRows[rowIndex].Days.Count;

                for (int j = 0; j < spans; j++)
                {
                    if (monthViewRows[rowIndex].Days[j].Intersects(dateTimeSpan))
                    {
                        return true;
                    }
                }
           }

           return false;
        }

        public int GetWeekIndexAtSpan(DateTimeSpan span)
        {
            // Scans every row without stopping, so the last intersecting row wins: a span touching
            // weeks 1 and 2 gives 2. The result is -1 when no row intersects.
            var row = -1;
            for (int i = 0; i < monthViewRows.Count; i++)
            {
                if (monthViewRows[i].Span.Intersects(span))
                {
                    row = i;
                }
            }

            return row;
        }

        public DateTimeSpan CalculateTimeSpan(int weekIndex, int startDayIndex, int endDayIndex)
            => new DateTimeSpan(monthViewRows[weekIndex].Days[startDayIndex].Start, monthViewRows[weekIndex].Days[endDayIndex].End);

        public DateOnly GetDate(int weekIndex, int dayIndex)
            => DateOnly.FromDateTime(monthViewRows[weekIndex].Days[dayIndex].Start);

        private class MonthViewRow
        {
            public MonthViewRow(IReadOnlyList<DateTimeSpan> days)
            {
                // A row needs at least one day, since its span reads the first and last entries.
                DebugHelper.AssertWithoutMessage(days.Count > 0);
                Days = days;
                Span = new DateTimeSpan(Days[0].Start, Days[Days.Count - 1].End);
            }

            public DateTimeSpan Span { get; }
            public IReadOnlyList<DateTimeSpan> Days { get; }
        }

        public readonly record struct Result(int TotalDays, int WeeksCount, IReadOnlyList<DateTimeSpan> VisibleDays);
    }
}
