/*
 * Computes the vertical layout of a day's time cells. The row height starts from a 24-DIP baseline
 * snapped to device pixels, and is widened to fill the available height when the rows would
 * otherwise fall short; ticks per pixel are derived from the resulting total height. Calculate
 * stores these values in its public properties and returns a LayoutCalculations object. That
 * object is reused as long as the row height, ticks per pixel and cell count stay the same.
 */
using QuareFen;
using QuareFen.Diagnostics;

using OfficeSuite.Framework.Wpf;

using System;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class DaysViewRows
	{
		private const double numDIPsPerCellIn100PercentZoom = 24.0;

		private readonly DevicePixelSnap devicePixelSnap;

		private double lastRowHeight;
		private double lastCellsPerDay;
		private double lastTicksPerPixel;
		private LayoutCalculations lastLayoutCalculations;

		public DaysViewRows(DevicePixelSnap devicePixelSnap)
		{
			this.devicePixelSnap = devicePixelSnap;
		}

		public double TicksPerPixel { get; private set; }
		public double RowHeight { get; private set; }
		public double TotalHeight { get; private set; }

		/// <summary>
		/// Returns the height left below the last whole row; e.g. 96 cells in 3000 DIPs get 31-DIP
		/// rows, leaving 3000 % 31 = 24.
		/// </summary>
		public double GetDelta(double height, int cellsPerDay)
		{
			var (rowHeight, _) = CalculateRowAndTotalHeight(height, cellsPerDay);
			return height % rowHeight;
		}

		private (double RowHeight, double TotalHeight) CalculateRowAndTotalHeight(double availableHeight, int cellsPerDay)
		{
			double rowHeight = devicePixelSnap.SnapValue(numDIPsPerCellIn100PercentZoom);
			double totalHeight = cellsPerDay * rowHeight;

			// Rows grow only when the baseline total is short of the space: 96 cells at 24 DIPs
			// give 2304, so 3000 available yields 31.25 floored to 31 per row at 100% scale and
			// 2976 in total, while a smaller space keeps 24 and the content is taller than the
			// space.
			if (totalHeight.LessThan(availableHeight))
			{
				rowHeight = devicePixelSnap.FloorValue(availableHeight / cellsPerDay);
				totalHeight = cellsPerDay * rowHeight;

				DebugHelper.Assert(DipsUtil.LessThanOrEqual(totalHeight, availableHeight), "TotalHeight is expected to be less than availableHeight, because of FloorValue");
			}

			return (rowHeight, totalHeight);
		}

		public IDaysViewCellsCalculations Calculate(double availableHeight, int cellsPerDay)
		{
			(RowHeight, TotalHeight) = CalculateRowAndTotalHeight(availableHeight, cellsPerDay);

			DebugHelper.Assert(DipsUtil.Equal(devicePixelSnap.SnapValue(TotalHeight), TotalHeight), "Total Height must be rounded on pixel");

			// One day's ticks spread over the grid height, e.g. 864,000,000,000 / 2976 ≈
			// 290,322,581 ticks per DIP.
			TicksPerPixel = TimeSpan.TicksPerDay / TotalHeight;

			if (RowHeight != lastRowHeight || TicksPerPixel != lastTicksPerPixel || cellsPerDay != lastCellsPerDay)
			{
				lastLayoutCalculations = new LayoutCalculations(cellsPerDay, RowHeight, TicksPerPixel);
			}

			lastCellsPerDay = cellsPerDay;
			lastRowHeight = RowHeight;
			lastTicksPerPixel = TicksPerPixel;
			return lastLayoutCalculations;
		}

		/// <summary>
		/// Rows are uniform: every index below cellsPerDay has the same length, and its offset is
		/// index times RowHeight, e.g. index 4 with 31-DIP rows starts at 124.
		/// </summary>
		private class LayoutCalculations : IDaysViewCellsCalculations
		{
			private readonly int cellsPerDay;

			public LayoutCalculations(int cellsPerDay, double rowHeight, double ticksPerPixel)
			{
				this.cellsPerDay = cellsPerDay;
				RowHeight = rowHeight;
				TicksPerPixel = ticksPerPixel;
			}

			public double TicksPerPixel { get; }
			public double RowHeight { get; }

			public double GetLength(int index)
			{
				if (index >= cellsPerDay)
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}

				return RowHeight;
			}

			public double GetOffset(int index)
			{
				if (index >= cellsPerDay)
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}

				return RowHeight * index;
			}
		}
	}
}
