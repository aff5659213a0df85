/*
 * Splits a fixed height into one pixel-snapped row per week and exposes each row's height and top
 * offset through ILayoutCalculations. Calculate keeps the previous call's arrays and returns the
 * previous result object whenever the new heights and offsets match them, so an unchanged layout
 * yields the same instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OfficeSuite.Framework.Wpf;
using QuareFen.Wpf.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewRows
    {
        private readonly DevicePixelSnap devicePixelSnap;
        private double[]? rowsHeights;
        private double[]? rowsOffsets;
        private LayoutCalculations? lastLayoutCalculations;

        public MonthsViewRows(DevicePixelSnap devicePixelSnap)
        {
            this.devicePixelSnap = devicePixelSnap;
        }

        [ExcludeFromCodeCoverage]
        public ILayoutCalculations Calculate(double height, int weeksCount)
        {
            // Infinite or NaN height is rejected with NotSupportedException; a negative height is
            // clamped to zero on the next line.
            if (double.IsInfinity(height) || double.IsNaN(height))
            {
                throw new NotSupportedException("We support only fixed height");
            }

            height = Math.Max(0.0, height);

            int rowsCount = weeksCount;
            var lastRowsHeights = rowsHeights;
            var lastRowsOffsets = rowsOffsets;
            rowsHeights = Calculations.DistributeLengthToPixelSnappedParts(height, rowsCount, devicePixelSnap);

            // Offsets are running sums of the heights: heights 100, 101, 100 give offsets 0, 100,
            // 201.
            rowsOffsets = new double[rowsCount];
            var offset = 0.0;
            for (int i = 0; i < rowsCount; i++)
            {
                rowsOffsets[i] = offset;
                offset += rowsHeights[i];
            }

            // Fresh arrays are built on every call, so an earlier LayoutCalculations keeps its own
            // arrays. It is reused only when both sequences compare exactly equal, and it is
            // always built on the first call.
            if (lastRowsHeights is null ||
                lastRowsOffsets is null ||
                !rowsHeights.SequenceEqual(lastRowsHeights) ||
                !rowsOffsets.SequenceEqual(lastRowsOffsets))
            {
                lastLayoutCalculations = new LayoutCalculations(rowsHeights, rowsOffsets);
            }

            return lastLayoutCalculations!;
        }

        private class LayoutCalculations : ILayoutCalculations
        {
            private double[] rowsHeights;
            private double[] rowsOffsets;

            public LayoutCalculations(double[] rowsHeights, double[] rowsOffsets)
            {
                this.rowsHeights = rowsHeights;
                this.rowsOffsets = rowsOffsets;
            }

            public double GetLength(int index) => rowsHeights[index];
            public double GetOffset(int index) => rowsOffsets[index];
        }
    }
}
