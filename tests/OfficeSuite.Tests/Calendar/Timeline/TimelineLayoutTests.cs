using System;
using OfficeSuite.Calendar.Controls.Timeline;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Timeline
{
    public class TimelineLayoutTests
    {
        private static readonly DateService Workweek = new DateService(TimeSpan.FromHours(8), TimeSpan.FromHours(18), TimeSpan.FromHours(1), false);

        private static VisualizationInfo Layout(double totalWidth) => new VisualizationInfo(new VisualizationData(
            totalWidth, new DateTime(2024, 1, 5, 16, 30, 0), TimeSpan.FromHours(1), 60, 60, 1, 96, false, Workweek));

        [Fact]
        public void ColumnsFollowWorkingCellsOverTheWeekend()
        {
            var info = Layout(300);

            Assert.Equal(new[] { 0d, 60, 120, 180, 240 }, info.GridColumnInfos.ConvertAll(c => c.Offset));
            Assert.Equal(new[] { new DateTime(2024, 1, 5, 16, 0, 0), new DateTime(2024, 1, 5, 17, 0, 0), new DateTime(2024, 1, 8, 8, 0, 0),
                new DateTime(2024, 1, 8, 9, 0, 0), new DateTime(2024, 1, 8, 10, 0, 0) }, info.GridColumnInfos.ConvertAll(c => c.DateTimePeriod.Start));
            Assert.Equal(new DateTime(2024, 1, 5, 17, 0, 0).AddTicks(-1), info.GridColumnInfos[0].DateTimePeriod.End);
            Assert.Equal(new DateTimePeriod(new DateTime(2024, 1, 5, 16, 30, 0), new DateTime(2024, 1, 8, 11, 0, 0)), info.DateTimePeriod);
            Assert.Equal(60d / TimeSpan.TicksPerHour, info.PixelsPerTick, 15);
        }

        [Fact]
        public void FindsTheColumnOfADate()
        {
            var info = Layout(300);

            Assert.Equal(GridColumnPosition.InsideVisiblePeriod, info.FindContainingGridColumn(new DateTime(2024, 1, 8, 9, 30, 0), out var column));
            Assert.Equal(180, column.Offset);
            Assert.Equal(GridColumnPosition.InsideVisiblePeriod, info.FindContainingGridColumn(new DateTime(2024, 1, 6, 12, 0, 0), out column));
            Assert.Null(column);
            Assert.Equal(GridColumnPosition.BeforeVisiblePeriod, info.FindContainingGridColumn(new DateTime(2024, 1, 5, 15, 0, 0), out _));
            Assert.Equal(GridColumnPosition.AfterVisiblePeriod, info.FindContainingGridColumn(new DateTime(2024, 1, 8, 11, 0, 0), out _));
        }

        [Fact]
        public void FindsTheColumnAtAnOffsetWithTheLastReachingTheTotalWidth()
        {
            var info = Layout(300);

            Assert.Equal(GridColumnPosition.InsideVisiblePeriod, info.FindContainingGridColumn(130d, out var column));
            Assert.Equal(120, column.Offset);
            Assert.Equal(GridColumnPosition.InsideVisiblePeriod, info.FindContainingGridColumn(300d, out column));
            Assert.Equal(240, column.Offset);
            Assert.Equal(GridColumnPosition.AfterVisiblePeriod, info.FindContainingGridColumn(301d, out _));
            Assert.Equal(GridColumnPosition.BeforeVisiblePeriod, info.FindContainingGridColumn(-1d, out _));
        }

        [Fact]
        public void EmptyGridHasNoColumns()
        {
            var info = Layout(0);

            Assert.Empty(info.GridColumnInfos);
            Assert.Equal(DateTime.MaxValue, info.DateTimePeriod.End);
            Assert.Equal(GridColumnPosition.BeforeVisiblePeriod, info.FindContainingGridColumn(new DateTime(2024, 1, 8, 9, 0, 0), out _));
            Assert.Equal(GridColumnPosition.AfterVisiblePeriod, info.FindContainingGridColumn(0d, out _));
        }

        [Fact]
        public void PeriodsIntersectOnlyWhenTheyShareTime()
        {
            DateTimePeriod Hours(int start, int end) => new DateTimePeriod(new DateTime(2024, 1, 3, start, 0, 0), new DateTime(2024, 1, 3, end, 0, 0));

            Assert.True(Hours(9, 11).Intersects(Hours(10, 12)));
            Assert.True(Hours(10, 12).Intersects(Hours(9, 11)));
            Assert.True(Hours(9, 12).Intersects(Hours(10, 11)));
            Assert.True(Hours(10, 11).Intersects(Hours(9, 12)));
            Assert.True(Hours(9, 11).Intersects(Hours(10, 11)));
            Assert.False(Hours(9, 10).Intersects(Hours(10, 11)));
            Assert.False(Hours(11, 12).Intersects(Hours(9, 10)));
            Assert.False(Hours(10, 10).Intersects(Hours(9, 11)));
            Assert.True(Hours(9, 10).Contains(new DateTime(2024, 1, 3, 10, 0, 0)));
        }

        [Fact]
        public void ReversedPeriodCannotBeIntersected()
        {
            var reversed = new DateTimePeriod(new DateTime(2024, 1, 3, 11, 0, 0), new DateTime(2024, 1, 3, 9, 0, 0));

            Assert.Throws<InvalidDateRangeException>(() => reversed.Intersects(new DateTimePeriod(DateTime.MinValue, DateTime.MaxValue)));
        }

        [Fact]
        public void ContainersAreReusedByKeyThenAnyLeft()
        {
            var pool = new ReusableContainerManager<string, object>();
            object first = new object(), second = new object(), other = new object();
            pool.Add("hour", first);
            pool.Add("hour", second);
            pool.Add("day", other);

            Assert.True(pool.TryTakeContainer("hour", out var taken));
            Assert.Same(second, taken);
            Assert.True(pool.TryTakeContainer("hour", out taken));
            Assert.Same(first, taken);
            Assert.False(pool.TryTakeContainer("hour", out taken));
            Assert.Equal(new[] { other }, pool.Values);
            Assert.True(pool.TryTakeNext(out taken));
            Assert.Same(other, taken);
            Assert.False(pool.TryTakeNext(out _));
        }

        [Fact]
        public void PairTakesFromItsLocalPoolBeforeTheShared()
        {
            var shared = new ReusableContainerManager<string, object>();
            object sharedContainer = new object(), localContainer = new object();
            shared.Add("hour", sharedContainer);
            var pair = new ReusableContainerManagerPair<string, object>(shared);
            pair.LocalManager.Add("hour", localContainer);

            Assert.True(pair.TryTakeContainer("hour", out var taken, out bool isFromLocal));
            Assert.Same(localContainer, taken);
            Assert.True(isFromLocal);
            Assert.True(pair.TryTakeNext(out taken, out isFromLocal));
            Assert.Same(sharedContainer, taken);
            Assert.False(isFromLocal);
        }
    }
}
