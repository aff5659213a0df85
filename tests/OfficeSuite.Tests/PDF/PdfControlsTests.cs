using global::PDF.Controls;
using Xunit;
using Destination = global::PDF.Destination;
using Matrix = global::PDF.Matrix;
using Point = global::PDF.Point;

namespace OfficeSuite.Tests.PDF
{
    public class PdfControlsTests
    {
        [Fact]
        public void NavigationGoesBackAndForwardAndANewDestinationDropsTheForwardOnes()
        {
            var history = new NavigationHistory();
            Destination first = new Destination(), second = new Destination(), third = new Destination();

            history.Push(first);
            history.Push(second);
            history.Push(second);
            history.MoveBack();
            Assert.Same(first, history.Destination);
            Assert.False(history.CanMoveBack);
            Assert.True(history.CanMoveForward);

            history.Push(third);
            Assert.False(history.CanMoveForward);
            history.MoveBack();
            Assert.Same(first, history.Destination);
            history.MoveForward();
            Assert.Same(third, history.Destination);
        }

        [Fact]
        public void PagePointsAreMovedByTheTranslationAndVectorsOnlyScaledAndTurned()
        {
            // A quarter turn with a move by (10, 20): (x, y) goes to (-y + 10, x + 20).
            var turn = new Matrix(0, 1, -1, 0, 10, 20);

            Point point = turn.ConvertPoint(new Point(2, 3));
            Point byOperator = new Point(2, 3) * turn;
            Point vector = turn.ConvertVector(new Point(2, 3));

            Assert.Equal(7, point.x);
            Assert.Equal(22, point.y);
            Assert.Equal(point.x, byOperator.x);
            Assert.Equal(point.y, byOperator.y);
            Assert.Equal(-3, vector.x);
            Assert.Equal(2, vector.y);
        }
    }
}
