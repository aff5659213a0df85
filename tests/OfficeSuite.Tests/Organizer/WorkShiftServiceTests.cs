using System;
using System.Linq;
using OfficeSuite.Organizer.Common;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class WorkShiftServiceTests
    {
        private sealed class Shifts : IWorkShiftDefinition
        {
            private readonly Func<DateOnly, WorkShift> shiftOf;
            public Shifts(Func<DateOnly, WorkShift> shiftOf) => this.shiftOf = shiftOf;
            public WorkShift GetWorkShift(DateOnly date) => shiftOf(date);
        }

        private static WorkShift Shift(int startHour, int hours) => new(TimeOnly.FromTimeSpan(TimeSpan.FromHours(startHour)), TimeSpan.FromHours(hours));

        private static readonly DateOnly Monday = DateOnly.FromDateTime(new DateTime(2024, 3, 4));

        [Fact]
        public void DayShift_IsOneSpanFromStartToEnd()
        {
            var hours = new WorkShiftService().GetWorkingHours(new Shifts(_ => Shift(9, 8)), Monday).ToList();

            Assert.Equal(new[] { new DateTimeSpan(new DateTime(2024, 3, 4, 9, 0, 0), new DateTime(2024, 3, 4, 17, 0, 0)) }, hours);
        }

        [Fact]
        public void NightShifts_AreCutAtMidnightAndTheTailComesWithTheNextDay()
        {
            var hours = new WorkShiftService().GetWorkingHours(new Shifts(_ => Shift(22, 8)), Monday).ToList();

            Assert.Equal(new[]
            {
                new DateTimeSpan(new DateTime(2024, 3, 4), new DateTime(2024, 3, 4, 6, 0, 0)),
                new DateTimeSpan(new DateTime(2024, 3, 4, 22, 0, 0), new DateTime(2024, 3, 5)),
            }, hours);
        }

        [Fact]
        public void RestDay_KeepsOnlyYesterdaysNightShiftTail()
        {
            var definition = new Shifts(date => date == Monday ? WorkShift.RestDay : Shift(20, 12));

            Assert.Equal(new[] { new DateTimeSpan(new DateTime(2024, 3, 4), new DateTime(2024, 3, 4, 8, 0, 0)) },
                new WorkShiftService().GetWorkingHours(definition, Monday).ToList());
            Assert.Empty(new WorkShiftService().GetWorkingHours(new Shifts(_ => WorkShift.RestDay), Monday));
        }

        [Fact]
        public void FirstDayOfTheCalendar_HasNoDayBefore()
        {
            var hours = new WorkShiftService().GetWorkingHours(new Shifts(_ => Shift(22, 8)), DateOnly.MinValue).ToList();

            Assert.Equal(new[] { new DateTimeSpan(new DateTime(1, 1, 1, 22, 0, 0), new DateTime(1, 1, 2)) }, hours);
        }

        [Fact]
        public void ShiftEndingAtMidnight_IsNoNightShift()
        {
            Assert.False(Shift(16, 8).IsNightShift);
            Assert.True(Shift(16, 9).IsNightShift);
            Assert.Equal(TimeSpan.FromHours(30), Shift(22, 8).End);
        }
    }
}
