/*
 * Splits a fixed width into one pixel-snapped width per day column and computes each column's
 * running offset. The result is wrapped in a lookup object. When neither the widths nor the
 * offsets changed since the last call, the previous object is returned again; otherwise a new one
 * is returned.
 */
using System.Linq;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;
using System;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewColumns
    {
        private double[] columnsWidths;
        private double[] columnsOffsets;
        private readonly DevicePixelSnap devicePixelSnap;

        private LayoutCalculations lastLayoutCalculations;

        public MonthsViewColumns(DevicePixelSnap devicePixelSnap)
        {
            this.devicePixelSnap = devicePixelSnap;
        }

        /// <summary>
        /// Infinite or NaN width throws, and negative width is clamped to 0. Widths [100, 101, 100]
        /// give offsets [0, 100, 201].
        /// </summary>
        public ILayoutCalculations Calculate(double width, int daysPerWeekCount)
        {
            if (Double.IsInfinity(width) || Double.IsNaN(width))
            {
                throw new NotSupportedException("We support only fixed width");
            }
            width = Math.Max(0, width);

            int daysCount = daysPerWeekCount;

            var oldColumnsWidths = columnsWidths;
            var oldColumnsOffsets = columnsOffsets;
            columnsWidths = Calculations.DistributeLengthToPixelSnappedParts(width, daysCount, devicePixelSnap);
            columnsOffsets = new double[daysCount];
            double offset = 0;
            for (int i = 0; i < columnsWidths.Length; i++)
            {
                columnsOffsets[i] = offset;
                offset += columnsWidths[i];
            }

            // On the first call both old arrays are null, so an object is always created.
            if (oldColumnsWidths == null || 
                oldColumnsOffsets == null || 
                !columnsWidths.SequenceEqual(oldColumnsWidths) || 
                !columnsOffsets.SequenceEqual(oldColumnsOffsets))
            {
                lastLayoutCalculations = new(columnsWidths, columnsOffsets);
            }
            return lastLayoutCalculations;
        }

        /// <summary>
        /// Reads the arrays by index, so an index outside 0 to columns - 1 throws.
        /// </summary>
        private class LayoutCalculations : ILayoutCalculations
        {
            private double[] columnsWidths;
            private double[] columnsOffsets;

            public LayoutCalculations(double[] columnsWidths, double[] columnsOffsets)
            {
                this.columnsWidths = columnsWidths;
                this.columnsOffsets = columnsOffsets;
            }

            public double GetLength(int index)
            {
                return columnsWidths[index];
            }

            public double GetOffset(int index)
            {
                return columnsOffsets[index];
            }
        }
    }
}
