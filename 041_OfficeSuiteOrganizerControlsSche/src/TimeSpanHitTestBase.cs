/*
 * Base for hit tests that map a point to a DateTimeSpan; derived classes implement
 * GetTimeSpanAtPosition and can use IsWithinCellIndex to test a coordinate against a cell's extent
 * from layout calculations.
 */
using System.Windows;
using QuareFen;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal abstract class TimeSpanHitTestBase : ITimeSpanHitTest
    {
        public abstract DateTimeSpan GetTimeSpanAtPosition(Point position);

        /// <summary>
        /// A cell runs from its offset up to, but not including, the next cell's offset; the last
        /// cell instead ends at its offset plus its length, inclusive. Comparisons use DoubleUtil's
        /// tolerance. Example: three cells at offsets 0, 50 and 100, each 50 long. x=50 misses cell
        /// 0 and hits cell 1, and x=150 still hits cell 2.
        /// </summary>
        protected bool IsWithinCellIndex(ILayoutCalculations layoutCalculations, int cellIndex, double pointCoordinate, int cellsCount)
        {
            var isWithinCell = false;
            var offset = layoutCalculations.GetOffset(cellIndex);
            if (DoubleUtil.GreaterThanOrClose(pointCoordinate, offset))
            {
                if (cellIndex >= cellsCount - 1)
                {
                    isWithinCell = DoubleUtil.LessThanOrClose(pointCoordinate, offset + layoutCalculations.GetLength(cellIndex));
                }
                else
                {
                    isWithinCell = DoubleUtil.LessThan(pointCoordinate, layoutCalculations.GetOffset(cellIndex + 1));
                }
            }

            return isWithinCell;
        }
    }
}
