using System;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class ScheduleViewTests
    {
        [Fact]
        public void ExpandToFullDays_WidensAPartialSpanToTheMidnightsAroundIt()
        {
            var span = new DateTimeSpan(new DateTime(2024, 1, 1, 10, 0, 0), new DateTime(2024, 1, 2, 9, 0, 0));

            Assert.Equal(new DateTimeSpan(new DateTime(2024, 1, 1), new DateTime(2024, 1, 3)), span.ExpandToFullDays());
        }

        [Fact]
        public void ExpandToFullDays_KeepsWholeDaysAndAMidnightEnd()
        {
            var wholeDays = new DateTimeSpan(new DateTime(2024, 1, 1), new DateTime(2024, 1, 3));
            Assert.Equal(wholeDays, wholeDays.ExpandToFullDays());

            var endingAtMidnight = new DateTimeSpan(new DateTime(2024, 1, 1, 22, 0, 0), new DateTime(2024, 1, 2));
            Assert.Equal(new DateTimeSpan(new DateTime(2024, 1, 1), new DateTime(2024, 1, 2)), endingAtMidnight.ExpandToFullDays());
        }

        [Fact]
        public void ExpandToFullDays_ClampsTheLastDayAtMaxValue()
        {
            var lastDay = DateTime.MaxValue.Date;
            var span = new DateTimeSpan(lastDay.AddHours(1), lastDay.AddHours(2));

            Assert.Equal(new DateTimeSpan(lastDay, DateTime.MaxValue), span.ExpandToFullDays());
        }

        [Fact]
        public void OccurrenceSegmentId_TellsTheDaysOfOneOccurrenceApart()
        {
            var occurrence = new OccurrenceId(null, 7, 0);
            var monday = new DateTimeSpan(new DateTime(2024, 1, 1), new DateTime(2024, 1, 2));
            var tuesday = new DateTimeSpan(new DateTime(2024, 1, 2), new DateTime(2024, 1, 3));

            Assert.True(new OccurrenceSegmentId(occurrence, monday) == new OccurrenceSegmentId(occurrence, monday));
            Assert.Equal(new OccurrenceSegmentId(occurrence, monday).GetHashCode(), new OccurrenceSegmentId(occurrence, monday).GetHashCode());
            Assert.True(new OccurrenceSegmentId(occurrence, monday) != new OccurrenceSegmentId(occurrence, tuesday));
            Assert.NotEqual(new OccurrenceSegmentId(occurrence, monday), new OccurrenceSegmentId(new OccurrenceId(null, 8, 0), monday));
        }

        [Fact]
        public void DipsUtil_ComparesLayoutValuesWithinAThousandthOfADip()
        {
            Assert.True(DipsUtil.Equal(10.0004, 10));
            Assert.False(DipsUtil.Equal(10.002, 10));
            Assert.True(DipsUtil.LessThanOrEqual(10.0004, 10));
            Assert.True(DipsUtil.LessThanOrEqual(9, 10));
            Assert.False(DipsUtil.LessThanOrEqual(10.002, 10));
        }
    }
}
