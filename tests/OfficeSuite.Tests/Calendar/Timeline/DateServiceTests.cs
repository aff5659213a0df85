using System;
using OfficeSuite.Calendar.Controls.Timeline;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Timeline
{
    public class DateServiceTests
    {
        // 2024-01-05 is a Friday, 2024-01-06/07 the weekend, 2024-01-08 a Monday.
        private static readonly DateService Workweek = new DateService(TimeSpan.FromHours(8), TimeSpan.FromHours(18), TimeSpan.FromHours(1), false);

        [Fact]
        public void CountsWorkingCellsAcrossTheWeekendBothWays()
        {
            var friday = new DateTime(2024, 1, 5, 9, 0, 0);
            var monday = new DateTime(2024, 1, 8, 10, 0, 0);

            Assert.Equal(11, Workweek.GetIntervalAtDate(friday, monday));
            Assert.Equal(monday, Workweek.GetValueAtInterval(friday, 11));
            Assert.Equal(-3, Workweek.GetIntervalAtDate(new DateTime(2024, 1, 8, 9, 0, 0), new DateTime(2024, 1, 5, 16, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 5, 16, 0, 0), Workweek.GetValueAtInterval(new DateTime(2024, 1, 8, 9, 0, 0), -3));
            Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), Workweek.GetValueAtNextInterval(new DateTime(2024, 1, 5, 17, 0, 0)));
        }

        [Fact]
        public void WorkdayIsWidenedToWholeCells()
        {
            var service = new DateService(new TimeSpan(8, 20, 0), new TimeSpan(17, 10, 0), TimeSpan.FromMinutes(30), true);

            Assert.Equal(TimeSpan.FromHours(8), service.WorkdayStart);
            Assert.Equal(new TimeSpan(17, 30, 0), service.WorkdayEnd);
            Assert.Equal(19, service.IntervalsDuringAWorkDay);
            Assert.Equal(TimeSpan.FromHours(17), service.LastIntervalTimeOfDay);
        }

        [Fact]
        public void EndBeforeStartIsANightShiftAndAWholeDayIsMidnightToMidnight()
        {
            var night = new DateService(TimeSpan.FromHours(22), TimeSpan.FromHours(6), TimeSpan.FromHours(1), true);
            Assert.True(night.IsNightShift);
            Assert.True(night.HasRolloverIntervals);
            Assert.Equal(8, night.IntervalsDuringAWorkDay);
            Assert.Equal(TimeSpan.FromHours(6), night.WorkdayEndTimeOfDay);

            var wholeDay = new DateService(TimeSpan.FromHours(8), TimeSpan.FromHours(8), TimeSpan.FromHours(1), true);
            Assert.Equal(TimeSpan.Zero, wholeDay.WorkdayStart);
            Assert.Equal(TimeSpan.FromDays(1), wholeDay.WorkdayEnd);
            Assert.False(wholeDay.IsNightShift);
        }

        [Fact]
        public void NightShiftCellsRunPastMidnightIntoTheNextShift()
        {
            var night = new DateService(TimeSpan.FromHours(22), TimeSpan.FromHours(6), TimeSpan.FromHours(1), true);
            var wednesdayLate = new DateTime(2024, 1, 3, 23, 0, 0);

            Assert.Equal(new DateTime(2024, 1, 4, 3, 0, 0), night.RoundDateInterval(new DateTime(2024, 1, 4, 3, 40, 0)));
            Assert.Equal(4, night.GetIntervalAtDate(wednesdayLate, new DateTime(2024, 1, 4, 3, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 4, 3, 0, 0), night.GetValueAtInterval(wednesdayLate, 4));
            Assert.Equal(new DateTime(2024, 1, 4, 23, 0, 0), night.GetValueAtInterval(wednesdayLate, 8));
        }

        [Fact]
        public void RoundDateIntervalSnapsToACellInsideWorkingHours()
        {
            Assert.Equal(new DateTime(2024, 1, 3, 9, 0, 0), Workweek.RoundDateInterval(new DateTime(2024, 1, 3, 9, 40, 0)));
            Assert.Equal(new DateTime(2024, 1, 3, 17, 0, 0), Workweek.RoundDateInterval(new DateTime(2024, 1, 3, 19, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 3, 18, 0, 0).AddTicks(-1), Workweek.RoundDateInterval(new DateTime(2024, 1, 3, 19, 0, 0), false));
            Assert.Equal(new DateTime(2024, 1, 3, 8, 0, 0), Workweek.RoundDateInterval(new DateTime(2024, 1, 3, 6, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 8, 10, 0, 0), Workweek.RoundDateInterval(new DateTime(2024, 1, 6, 10, 30, 0)));
        }

        [Fact]
        public void RoundDateMovesOutsideTimesToTheNearestWorkingEdge()
        {
            Assert.Equal(new DateTime(2024, 1, 4, 8, 0, 0), Workweek.RoundDate(new DateTime(2024, 1, 3, 19, 0, 0), true));
            Assert.Equal(new DateTime(2024, 1, 3, 18, 0, 0).AddTicks(-1), Workweek.RoundDate(new DateTime(2024, 1, 3, 19, 0, 0), false));
            Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), Workweek.RoundDate(new DateTime(2024, 1, 7, 12, 0, 0), true));
            Assert.Equal(new DateTime(2024, 1, 5, 18, 0, 0).AddTicks(-1), Workweek.RoundDate(new DateTime(2024, 1, 7, 12, 0, 0), false));
        }

        [Fact]
        public void PeriodWithinASkippedWeekendCollapsesToItsNextStart()
        {
            var normalized = Workweek.NormalizePeriod(new DateTimePeriod(new DateTime(2024, 1, 6, 10, 0, 0), new DateTime(2024, 1, 6, 12, 0, 0)));

            Assert.Equal(new DateTime(2024, 1, 8, 8, 0, 0), normalized.Start);
            Assert.Equal(normalized.Start, normalized.End);
        }
    }
}
