/*
 * Divides each displayed day into equal time cells whose length depends on zoom, and maps times
 * and selections onto that grid. Calculate must run first: it fills the day list, sets the cell
 * size and count, and builds the sorted table of cell start offsets that the lookup methods
 * binary-search. Selections are either snapped to cell starts or widened to at least one cell, and
 * day positions are found by a linear scan.
 */
using QuareFen.Diagnostics;

using OfficeSuite.Organizer.Common;

using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class DaysViewTimeGrid : IDaysViewTimeGrid
    {
        /// <summary>
        /// Every size divides 60, so the cells tile an hour exactly: 6 minutes gives 10 cells per
        /// hour and 5 gives 12.
        /// </summary>
        private static readonly int[] rowSizeInMinutes = new[] {60, 30, 15, 10, 6 , 5 };

        const int hoursPerDay = 24;
        const int minutesPerHour = 60;

        private List<Day> internalDays;
        private TimeSpan[] rowsTimeOffset;

        public void Calculate(IReadOnlyList<DateOnly> days, double zoomLevel)
        {
            // The same list is cleared and refilled, so a reference taken from Days reflects each
            // new calculation.
            if (internalDays == null)
            {
                internalDays = new List<Day>(days.Count);
            }
            else
            {
                internalDays.Clear();
            }

            for (int i = 0; i < days.Count; i++)
            {
                internalDays.Add(new Day(days[i].ToDateTime(TimeOnly.MinValue)));
            }

            // For zoom 1.15 this gives 15-minute rows: 4 cells per hour, a 9,000,000,000-tick cell
            // and 96 cells per day, which the assertion checks add up to exactly one day.
            CellsPerHour = GetCellsPerHour(zoomLevel);
            CellTimeSpan = TimeSpan.FromTicks(TimeSpan.TicksPerHour / CellsPerHour);
            CellsPerDay = CellsPerHour * hoursPerDay;

            DebugHelper.AssertWithoutMessage(CellTimeSpan.Ticks * CellsPerDay == TimeOnly.MaxValue.Ticks + 1);

            // The offset table is reallocated only when the cell count changes; otherwise it is
            // overwritten in place.
            if (rowsTimeOffset == null || rowsTimeOffset.Length != CellsPerDay)
            {
                rowsTimeOffset = new TimeSpan[CellsPerDay];
            }

            var intervalInTicks = TimeSpan.TicksPerHour / CellsPerHour;
            // the very first cell starts at 00:00:00
            var offset = TimeSpan.Zero;

            // Offsets rise strictly from 00:00 in cell steps, e.g. 00:00, 00:15 … 23:45, which
            // keeps the table sorted for BinarySearch.
            for (int i = 0; i < rowsTimeOffset.Length; i++)
            {
                rowsTimeOffset[i] = offset;
                offset = offset.Add(TimeSpan.FromTicks(intervalInTicks));
            }

            DebugHelper.AssertWithoutMessage(offset.Ticks == TimeSpan.TicksPerDay);
        }

        public DateTimeSpan ExpandToMinTimeInterval(DateTimeSpan timeOnlyPeriod)
        {
            // final operation to avoid small selection interfering with the row heights
            if (timeOnlyPeriod.Interval < CellTimeSpan)
            {
                // The start is first moved down to the grid line at or before it. Only if the
                // period is still shorter than a cell is the end moved up to the line at or after
                // it; e.g. on a 15-minute grid 09:20–09:25 becomes 09:15–09:25, then 09:15–09:30.
                var closestStartingTime = FindClosestGridTime(timeOnlyPeriod.Start, true);
                timeOnlyPeriod = new DateTimeSpan(timeOnlyPeriod.Start.StartOfDay() + closestStartingTime, timeOnlyPeriod.End);

                if (timeOnlyPeriod.Interval < CellTimeSpan)
                {
                    var closestEndingTime = FindClosestGridTime(timeOnlyPeriod.End, false);
                    timeOnlyPeriod = new DateTimeSpan(timeOnlyPeriod.Start, timeOnlyPeriod.End.StartOfDay() + closestEndingTime);
                }
            }

            return timeOnlyPeriod;
        }

        private TimeSpan FindClosestGridTime(DateTime dateTime, bool chooseStart)
        {
            // An exact match returns that line. Otherwise the complement is the first line after
            // the time: a start steps back to the line before it, while an end keeps the line
            // after. An end past 23:45 on a 15-minute grid yields one day, which is the next
            // midnight once added to the date.
            var cellIndex = rowsTimeOffset.BinarySearch(dateTime.TimeOfDay);

            if (cellIndex < 0)
            {
                cellIndex = ~cellIndex;

                if (cellIndex > 0)
                {
                    if (chooseStart)
                    {
                        cellIndex--;
                    }
                }
            }

            if (cellIndex >= rowsTimeOffset.Length)
            {
                return TimeSpan.FromDays(1);
            }
            else
            {
                return rowsTimeOffset[cellIndex];
            }
        }

        /// <summary>
        /// A time between grid lines maps to the cell containing it. Times
        /// past the last line clamp to the last cell.
        /// </summary>
        public int FindCellIndex(TimeSpan TimeOfDay)
        {
            // On a 15-minute grid, 09:20 is not found and its insertion point is 38 (09:30).
            // Stepping back gives cell 37, which starts at 09:15.
            var cellIndex = rowsTimeOffset.BinarySearch(TimeOfDay);

            if (cellIndex < 0)
            {
                cellIndex = ~cellIndex;

                if (cellIndex > 0)
                {
                    cellIndex--;
                }
            }

            if (cellIndex >= rowsTimeOffset.Length)
            {
                cellIndex = rowsTimeOffset.Length - 1;
            }

            return cellIndex;
        }

        public DateTimeSpan ExpandTimeSpanToGrid(DateTimeSpan dateTimeSpan)
        {
            // Both ends round down to the start of the cell that contains them, so an end lying
            // exactly on a line stays where it is.
            var startCellStart = dateTimeSpan.Start.Date + FindClosestGridTime(dateTimeSpan.Start, true);
            var endCellStart = dateTimeSpan.End.Date + FindClosestGridTime(dateTimeSpan.End, true);

            if (startCellStart < endCellStart)
            {
                // snap to the grid
                return new DateTimeSpan(startCellStart, endCellStart);
            }
            else
            {
                // At this point, start time and end time could be equal, if both points
                // belong to the same cell.
                // In this case, we expand the selection by one cell
                // e.g for time 09:05:00 - 09:09:00, both points belong to the same
                // cell which starts at 09:00:00, in this case we also need to span this range to
                // the next cell which starts at 09:10:00

                return new DateTimeSpan(startCellStart, startCellStart + CellTimeSpan);
            }
        }

        public DateTimeSpan GetCellDateTimeSpan(Day day, int cellIndex)
        {
            // cellIndex must be below CellsPerDay, because it indexes the offset table directly.
            var start = day.TimeSpan.Start + rowsTimeOffset[cellIndex];
            return new DateTimeSpan(start, start + CellTimeSpan);
        }

        private int GetCellsPerHour(double zoomLevel)
        {
            return minutesPerHour / GetRowSizeInMinutes(zoomLevel);
        }

        private int GetRowSizeInMinutes(double zoomLevel)
        {
            // Zoom bands pick the row size; e.g. 1.25 falls in [1.2, 1.3) and gives 10 minutes.
            // NaN matches no band and reaches the exception.
            if (zoomLevel < 1)
            {
                return rowSizeInMinutes[0];
            }
            else if (zoomLevel >= 1 && zoomLevel < 1.1)
            {
                return rowSizeInMinutes[1];
            }
            else if (zoomLevel >= 1.1 && zoomLevel < 1.2)
            {
                return rowSizeInMinutes[2];
            }
            else if (zoomLevel >= 1.2 && zoomLevel < 1.3)
            {
                return rowSizeInMinutes[3];
            }
            else if (zoomLevel >= 1.3 && zoomLevel < 1.4)
            {
                return rowSizeInMinutes[4];
            }
            else if (zoomLevel >= 1.4)
            {
                return rowSizeInMinutes[5];
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public int CellsPerHour { get; private set; }
        public int CellsPerDay { get; private set; }

        public TimeSpan CellTimeSpan
        {
            get;
            private set;
        }

        public DateOnly FirstDay
        {
            get;
            private set;
        }

        public TimeSpan GetTimeOffsetFromDayStart(int cellIndex)
        {
            return rowsTimeOffset[cellIndex];
        }

        public IReadOnlyList<Day> Days => internalDays;

        public int GetDayIndex(DateTime date)
        {
            // Returns the index of the first day whose Contains accepts the date's midnight, or -1
            // when no day does.
            for (int i = 0; i < internalDays.Count; i++)
            {
                if (internalDays[i].Contains(date.Date))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
