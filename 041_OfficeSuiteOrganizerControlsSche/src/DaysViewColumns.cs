/*
 * Splits a total width into per-day column widths snapped to device pixels and builds running
 * offsets from them. It then hands out a lookup object that reads both arrays. Calculate must run
 * before any lookup exists. When widths and offsets come out equal to the previous call, the
 * earlier lookup object is returned again.
 */
using OfficeSuite.Framework.Wpf;
using System;
using System.Linq;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

class DaysViewColumns
{
    readonly DevicePixelSnap devicePixelSnap;

    double[] columnsWidths;
    double[] columnsOffsets;
    LayoutCalculations lastLayoutCalculations;

    public DaysViewColumns(DevicePixelSnap devicePixelSnap)
    {
        this.devicePixelSnap = devicePixelSnap;
    }

    public ILayoutCalculations Calculate(double width, int daysCount)
    {
        var oldWidths = columnsWidths;
        var oldOffsets = columnsOffsets;

        columnsWidths = Calculations.DistributeLengthToPixelSnappedParts(width, daysCount, devicePixelSnap);

        columnsOffsets = new double[columnsWidths.Length];
        double offset = 0;
        // Each offset is the sum of all earlier widths: widths 33, 33, 34 give offsets 0, 33, 66.
        for (int i = 0; i < daysCount; i++)
        {
            columnsOffsets[i] = offset;
            offset += columnsWidths[i];
        }

        if (// This check is to optimize against creating a new LayoutCalculations object if the values are configured the same as before
            oldWidths == null ||
            oldOffsets == null ||
            !columnsWidths.SequenceEqual(oldWidths) ||
            !columnsOffsets.SequenceEqual(oldOffsets))
            lastLayoutCalculations = new LayoutCalculations(columnsWidths, columnsOffsets);

        return lastLayoutCalculations;
    }

    /// <summary>
    /// Keeps references to the arrays. Calculate assigns new arrays on every call, so a lookup
    /// handed out earlier keeps its own values.
    /// </summary>
    class LayoutCalculations : ILayoutCalculations
    {
        double[] columnsWidths;
        double[] columnsOffsets;

        public LayoutCalculations(double[] columnsWidths, double[] columnsOffsets)
        {
            this.columnsWidths = columnsWidths;
            this.columnsOffsets = columnsOffsets;
        }

        /// <summary>
        /// Valid indexes run from zero to the column count minus one. Any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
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
