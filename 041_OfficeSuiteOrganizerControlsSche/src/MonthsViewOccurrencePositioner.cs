/*
 * Lays out occurrences on a months grid by splitting each one into per-week segments and stacking
 * those segments in numbered slots. Calculate first resets the shared cell table. Then, for every
 * occurrence and every week where it is visible, it finds the contiguous run of day columns the
 * occurrence covers and reserves the lowest slot that is free across that run. Slots are handed
 * out greedily in input order, so earlier occurrences get lower slots. Afterwards the segments can
 * be enumerated and per-cell slot counts and occupancy queried, while VisibleOccurrences lists
 * each occurrence that produced at least one segment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using static QuareFen.Diagnostics.DebugHelper;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewOccurrencePositioner : IEnumerable<MonthsViewOccurrenceSegment>, ISlotCountProvider
    {
        private readonly IMonthsViewTimeService timeGrid;
        private readonly int weeksCount;
        private readonly int daysPerWeekCount;
        private readonly MonthsViewMode monthsViewMode;
        private List<MonthsViewOccurrenceSegment> segments = new List<MonthsViewOccurrenceSegment>();
        /// <summary>
        /// Holds one Cell per week and day column; it is allocated by InitStorage, so Calculate
        /// must run before the slot queries.
        /// </summary>
        private MonthsViewOccurrencePositioner.Cell[,] cells = null!;

        public List<Occurrence> VisibleOccurrences { get; } = new List<Occurrence>();


        public MonthsViewOccurrencePositioner(IMonthsViewTimeService timeGrid, int weeksCount, int daysPerWeekCount, MonthsViewMode monthsViewMode)
        {
            this.timeGrid = timeGrid;
            this.weeksCount = weeksCount;
            this.daysPerWeekCount = daysPerWeekCount;
            this.monthsViewMode = monthsViewMode;
        }


        /// <summary>
        /// Tracks which stacking slots in one day cell are taken, where list index i is slot i.
        /// </summary>
        private struct Cell
        {
            private List<bool> occupiedSlots;

            /// <summary>
            /// Needed because a default Cell has no list, which is why InitStorage assigns new
            /// Cell() to every element.
            /// </summary>
            public Cell()
            {
                this.occupiedSlots = new List<bool>(5);
            }

            public bool IsOccupied(int slotIndex) => slotIndex < occupiedSlots.Count && occupiedSlots[slotIndex];

            /// <summary>
            /// One past the highest slot occupied since the last Clear, not the number of taken
            /// slots.
            /// </summary>
            public int SlotsCount => this.occupiedSlots.Count;

            /// <summary>
            /// Pads with free entries up to the index, so Occupy(3) on an empty cell yields free,
            /// free, free, taken.
            /// </summary>
            public void Occupy(int index)
            {
                if (index >= this.occupiedSlots.Count)
                {
                    for (int i = this.occupiedSlots.Count; i < index + 1; i++)
                    {
                        this.occupiedSlots.Add(false);
                    }
                }
                this.occupiedSlots[index] = true;
            }

            /// <summary>
            /// Keeps the list instance, so its capacity is reused across Calculate calls.
            /// </summary>
            public void Clear()
            {
                this.occupiedSlots.Clear();
            }
        }

        public void Calculate(IEnumerable<Occurrence> occurrences)
        {
            AssertWithoutMessage(weeksCount > 0);
            AssertWithoutMessage(daysPerWeekCount > 0);

            InitStorage();

            foreach (var o in occurrences)
            {
                var visible = false;
                for (int iWeek = 0; iWeek < weeksCount; iWeek++)
                {
                    if (timeGrid.IsVisible(iWeek, o.TimeSpan))
                    {
                        var s = this.CalculateSegment(iWeek, o, this.weeksCount);
                        this.segments.Add(s);
                        visible = true;
                    }
                }
                // Added once even when the occurrence yields segments in several weeks.
                if (visible)
                {
                    this.VisibleOccurrences.Add(o);
                }
            }
        }

        public int GetSlotsCount(int weekIndex, int dayIndex)
        {
            return cells[weekIndex, dayIndex].SlotsCount;
        }

        public bool IsSlotOccupied(int weekIndex, int dayIndex, int slotIndex)
        {
            return cells[weekIndex, dayIndex].IsOccupied(slotIndex);
        }

        private MonthsViewOccurrenceSegment CalculateSegment(int weekIndex, Occurrence occurrence, int weeksCount)
        {
            var occTs = occurrence.TimeSpan;
            int startColIndex = -1;
            int endColIndex = -1;

            for (int iDay = 0; iDay < this.daysPerWeekCount; iDay++)
            {
                var cuurentDayTs = timeGrid.GetDayTimeSpan(weekIndex, iDay);

                // The start column is the first day that intersects the occurrence. The end then
                // extends over consecutive intersecting days, and the scan stops at the first gap
                // after the start.
                if (startColIndex < 0 && cuurentDayTs.Intersects(occTs))
                {
                    startColIndex = iDay;
                }

                if (startColIndex > -1)
                {
                    if (!cuurentDayTs.Intersects(occTs))
                    {
                        break;
                    }
                    else
                    {
                        endColIndex = iDay;
                    }
                }
            }

            int slotIndex = ReserveSlots(weekIndex, startColIndex, endColIndex);

            var segment = new MonthsViewOccurrenceSegment(timeGrid.CalculateTimeSpan(weekIndex, startColIndex, endColIndex), occurrence, this.monthsViewMode)
            {
                WeekIndex = weekIndex,
                StartColIndex = startColIndex,
                EndColIndex = endColIndex,
                SlotIndex = slotIndex,
                IsFirst = (weekIndex == 0),
                IsLast = (weekIndex == weeksCount - 1),
            };
            return segment;
        }

        private int ReserveSlots(int weekIndex, int startColIndex, int endColIndex)
        {
            DebugHelper.Assert(endColIndex >= startColIndex, "Column indexes are wrong!");
            int reservedSlot = -1;
            // Searches slot numbers upward for the lowest one free in every column of the range,
            // ending because slots past a cell's list count as free. For example, columns 2–4 with
            // slot 0 taken in column 3 and slot 1 free everywhere give slot 1.
            for (int slot = 0; ; slot++)
            {
                for (int col = startColIndex; col < endColIndex + 1; col++)
                {
                    if (!cells[weekIndex, col].IsOccupied(slot))
                    {
                        reservedSlot = slot;
                        continue;
                    }
                    else
                    {
                        reservedSlot = -1;
                        break;
                    }
                }

                if (reservedSlot >= 0)
                {
                    break;
                }
            }

            // Marks the chosen slot in every column of the range, so later segments in those cells
            // stack above it.
            for (int col = startColIndex; col < endColIndex + 1; col++)
            {
                cells[weekIndex, col].Occupy(reservedSlot);
            }
            return reservedSlot;
        }

        private void InitStorage()
        {
            this.segments.Clear();
            this.VisibleOccurrences.Clear();
            // Reallocated only when missing or of a different size; otherwise each cell is cleared
            // in place, which works because indexing the array reaches the struct element
            // directly.
            if (this.cells == null || this.cells.GetLength(0) != this.weeksCount || this.cells.GetLength(1) != this.daysPerWeekCount)
            {
                this.cells = new Cell[this.weeksCount, this.daysPerWeekCount];
                for (int r = 0; r < this.weeksCount; r++)
                {
                    for (int c = 0; c < this.daysPerWeekCount; c++)
                    {
                        this.cells[r, c] = new Cell();
                    }
                }
            }

            for (int r = 0; r < this.cells.GetLength(0); r++)
            {
                for (int c = 0; c < this.cells.GetLength(1); c++)
                {
                    this.cells[r, c].Clear();
                }
            }
        }

        public IEnumerator<MonthsViewOccurrenceSegment> GetEnumerator()
        {
            return this.segments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
