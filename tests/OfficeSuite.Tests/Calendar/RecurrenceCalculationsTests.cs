using System;
using System.Linq;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    public class RecurrenceCalculationsTests
    {
        // Joined as the calendar's registrations join them: factory, information provider, v2 interval calculator.
        private static readonly RecurrenceFactory Factory =
            new RecurrenceFactory(new RecurrenceInformationProvider(new RecurringIntervalCalculator()));

        private static DateTime Utc(int year, int month, int day, int hour = 9) => new DateTime(year, month, day, hour, 0, 0, DateTimeKind.Utc);

        private static DateTime[] Starts(RecurringPattern pattern) => Factory.CreateRecurrence(pattern).Select(o => o.Start).ToArray();

        [Fact]
        public void DailyRuleWithCountGivesEveryOtherDay()
        {
            var pattern = new DailyPattern { Start = Utc(2024, 1, 1), Interval = 2, Duration = TimeSpan.FromHours(1), OccurrencesCount = 3 };

            var occurrences = Factory.CreateRecurrence(pattern).ToArray();

            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 3), Utc(2024, 1, 5) }, occurrences.Select(o => o.Start));
            Assert.All(occurrences, o => Assert.Equal(o.Start.Ticks, o.RecurrenceId));
            Assert.Equal(Utc(2024, 1, 1, 10), occurrences[0].End);
        }

        [Fact]
        public void WeeklyRuleByDayStopsAtUntil()
        {
            // 1 January 2024 is a Monday.
            var pattern = new WeeklyPattern
            {
                Start = Utc(2024, 1, 1), Interval = 2, DaysOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Thursday },
                FirstDayOfWeek = DayOfWeek.Monday, RecursUntil = Utc(2024, 1, 15).Ticks,
            };

            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 4), Utc(2024, 1, 15) }, Starts(pattern));
        }

        [Fact]
        public void MonthlyRuleBySetPositionGivesLastWorkdayOfTheMonth()
        {
            var pattern = new MonthlyWeekDayPattern { Start = Utc(2024, 1, 1), Interval = 1, WeekDay = WeekDay.Weekday, Modifier = -1, OccurrencesCount = 4 };

            // 31 Jan (Wed), 29 Feb (Thu), 29 Mar (Fri, the 31st is a Sunday), 30 Apr (Tue).
            Assert.Equal(new[] { Utc(2024, 1, 31), Utc(2024, 2, 29), Utc(2024, 3, 29), Utc(2024, 4, 30) }, Starts(pattern));
        }

        [Fact]
        public void MonthlyRuleByNthWeekdayGivesSecondTuesday()
        {
            var pattern = new MonthlyWeekDayPattern { Start = Utc(2024, 1, 1), Interval = 1, WeekDay = WeekDay.Tuesday, Modifier = 1, OccurrencesCount = 3 };

            Assert.Equal(new[] { Utc(2024, 1, 9), Utc(2024, 2, 13), Utc(2024, 3, 12) }, Starts(pattern));
        }

        [Fact]
        public void MonthlyRuleOnTheThirtyFirstFallsOnTheLastDayOfShorterMonths()
        {
            var pattern = new MonthlyFixedDayPattern { Start = Utc(2024, 1, 31), Interval = 1, Day = 31, OccurrencesCount = 3 };

            Assert.Equal(new[] { Utc(2024, 1, 31), Utc(2024, 2, 29), Utc(2024, 3, 31) }, Starts(pattern));
        }

        [Fact]
        public void YearlyRulesByDayAndByWeekday()
        {
            var fixedDay = new YearlyFixedDayPattern { Start = Utc(2024, 1, 1), Interval = 1, Month = 7, Day = 4, OccurrencesCount = 2 };
            // The fourth Thursday of November.
            var weekDay = new YearlyWeekDayPattern { Start = Utc(2024, 1, 1), Interval = 1, Month = 11, WeekDay = WeekDay.Thursday, Modifier = 3, OccurrencesCount = 2 };

            Assert.Equal(new[] { Utc(2024, 7, 4), Utc(2025, 7, 4) }, Starts(fixedDay));
            Assert.Equal(new[] { Utc(2024, 11, 28), Utc(2025, 11, 27) }, Starts(weekDay));
        }

        [Fact]
        public void DeletedOccurrenceIsSkippedButStillCounts()
        {
            var pattern = new DailyPattern { Start = Utc(2024, 1, 1), Interval = 1, OccurrencesCount = 3, DeletedOccurrences = new[] { Utc(2024, 1, 2).Ticks } };

            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 3) }, Starts(pattern));
            Assert.Equal(new[] { Utc(2024, 1, 1).Ticks, Utc(2024, 1, 3).Ticks }, Factory.CreateSimpleRecurrence(pattern).ToArray());
        }

        [Fact]
        public void OverriddenOccurrenceTakesThePlaceOfTheRegularOne()
        {
            var moved = new Occurrence2 { RecurrenceId = Utc(2024, 1, 2).Ticks, Start = Utc(2024, 1, 2, 15), Duration = TimeSpan.FromHours(1) };
            var pattern = new DailyPattern { Start = Utc(2024, 1, 1), Interval = 1, Duration = TimeSpan.FromHours(1), OccurrencesCount = 3, OverriddenOccurrences = new[] { moved } };

            var occurrences = Factory.CreateRecurrence(pattern).ToArray();

            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 2, 15), Utc(2024, 1, 3) }, occurrences.Select(o => o.Start));
            Assert.True(occurrences[1].IsOverridden);
        }

        [Fact]
        public void WindowAndReverseOrder()
        {
            var pattern = new DailyPattern { Start = Utc(2024, 1, 1), Interval = 1, Duration = TimeSpan.FromHours(1) };
            var recurrence = Factory.CreateRecurrence(pattern);

            Assert.Equal(new[] { Utc(2024, 3, 1), Utc(2024, 3, 2) }, recurrence.GetOccurrences(Utc(2024, 3, 1, 0), Utc(2024, 3, 3, 0)).Select(o => o.Start));
            Assert.Equal(new[] { Utc(2024, 3, 2), Utc(2024, 3, 1) }, recurrence.GetOccurrencesReverse(Utc(2024, 3, 1, 0), Utc(2024, 3, 3, 0)).Select(o => o.Start));
        }

        [Fact]
        public void ZonedRuleKeepsItsWallClockTimeAcrossDaylightSaving()
        {
            // 09:00 in Berlin is 08:00 UTC in winter and 07:00 UTC after 31 March 2024.
            var pattern = new DailyPattern { Start = Utc(2024, 3, 30, 8), Interval = 1, StartTimeZone = "Europe/Berlin", EndTimeZone = "Europe/Berlin", OccurrencesCount = 3 };

            Assert.Equal(new[] { Utc(2024, 3, 30, 8), Utc(2024, 3, 31, 7), Utc(2024, 4, 1, 7) }, Starts(pattern));

            // Ending at 09:00 in London, which moves to summer time the same night, the 31st's hour is still 07:00-08:00 UTC.
            var twoZones = new DailyPattern { Start = Utc(2024, 3, 30, 8), Interval = 1, Duration = TimeSpan.FromHours(1), StartTimeZone = "Europe/Berlin", EndTimeZone = "Europe/London", OccurrencesCount = 2 };
            Assert.Equal(Utc(2024, 3, 31, 8), Factory.CreateRecurrence(twoZones).Last().End);
        }

        [Fact]
        public void ConflictsBetweenTwoRules()
        {
            var service = new RecurrenceService(Factory);
            var daily = new DailyPattern { Start = Utc(2024, 1, 1), Interval = 1, Duration = TimeSpan.FromHours(1), OccurrencesCount = 5 };
            var other = new DailyPattern { Start = Utc(2024, 1, 1, 9), Interval = 2, Duration = TimeSpan.FromMinutes(30), OccurrencesCount = 10 };

            var conflicts = service.GetConflicts(daily, Utc(2024, 1, 3, 9).AddMinutes(30), Utc(2024, 1, 3, 11)).ToArray();

            Assert.Equal(Utc(2024, 1, 3), Assert.Single(conflicts).Occurrence1StartTime);
            Assert.Equal(new[] { Utc(2024, 1, 1), Utc(2024, 1, 3), Utc(2024, 1, 5) }, service.GetConflicts(daily, other).Select(c => c.Occurrence1StartTime).OrderBy(d => d));
        }

        [Fact]
        public void WeeklyRuleWithoutDaysIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new WeeklyPattern { Start = Utc(2024, 1, 1), Interval = 1, DaysOfWeek = new DayOfWeek[0] });
        }
    }
}
