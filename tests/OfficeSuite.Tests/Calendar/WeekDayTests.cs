using System;
using OfficeSuite.Calendar.Domain;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    public class WeekDayTests
    {
        [Fact]
        public void WritesOffsetThenDayNumber()
        {
            Assert.Equal("-1;1", new WeekDay(DayOfWeek.Monday, OcurrenceFrequency.Last).ToString());
        }
    }
}
