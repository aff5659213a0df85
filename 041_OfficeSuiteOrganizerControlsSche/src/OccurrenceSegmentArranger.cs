/*
 * Lays out the visible parts of occurrences in a weeks-by-days grid of cells. It decides how many
 * one-slot rows fit in each cell, which segments fit, and where each one goes. Calculate must run
 * first: it builds the cell grid that CellsWithExpanders, CalculateArrangeBounds,
 * CalculateTotalHeight and the other cell queries read, and it sets each shown segment's width,
 * height and offset. CalculateArrangeBounds then grows segments into free slots from their
 * containers' desired heights, and CalculateTotalHeight sums the resulting heights per row. A
 * segment spanning several days is the same object in every cell it covers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OfficeSuite.Framework.Wpf;
using QuareFen;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class OccurrenceSegmentArranger
    {
        private readonly double slotsTopMargin;
        private readonly int weeksCount;
        private readonly int daysPerWeekCount;
        private readonly DevicePixelSnap devicePixelSnap;
        /// <summary>
        /// Holds the segments that passed the fit check in the latest Calculate, in input order.
        /// </summary>
        private List<MonthsViewOccurrenceSegment> visibleOccurrenceSegments = new List<MonthsViewOccurrenceSegment>();
        /// <summary>
        /// Holds one cell per week and day. It is null until the first Calculate, so members that
        /// read it with ! fail before then.
        /// </summary>
        private ArrangeCell[,]? cells;

        public double SlotHeight { get; private set; }
        public double ExpanderContainerHeight { get; private set; }
        public double AvailableSlotsHeight { get; private set; }

        public OccurrenceSegmentArranger(
            double slotsTopMargin,
            int weeksCount,
            int daysPerWeekCount,
            DevicePixelSnap devicePixelSnap)
        {
            this.slotsTopMargin = slotsTopMargin;
            this.weeksCount = weeksCount;
            this.daysPerWeekCount = daysPerWeekCount;
            this.devicePixelSnap = devicePixelSnap;
        }

        public IEnumerable<MonthsViewOccurrenceSegment> VisibleOccurrenceSegments
            => this.visibleOccurrenceSegments;

        public IEnumerable<(int weekIndex, int dayIndex)> CellsWithExpanders
        {
            get
            {
                for (int rowIndex = 0; rowIndex < weeksCount; rowIndex++)
                {
                    for (int columnIndex = 0; columnIndex < daysPerWeekCount; columnIndex++)
                    {
                        if (cells![rowIndex, columnIndex].HasExpander)
                        {
                            yield return (rowIndex, columnIndex);
                        }
                    }
                }
            }
        }

        private void UpdateHeights(double appointmentContainerMinHeight)
        {
            // At a one-to-one pixel snap, a minimum height of 20 gives slots of 20 and an expander
            // area of 16.
            SlotHeight = devicePixelSnap.SnapValue(appointmentContainerMinHeight);
            ExpanderContainerHeight = devicePixelSnap.SnapValue(appointmentContainerMinHeight * 0.8);
        }

        [ExcludeFromCodeCoverage]
        private void CalculateVisibleOccurrenceSegmentProperties(MonthsViewOccurrenceSegment occurrenceSegment, ILayoutCalculations horizontalLayoutCalculations, double occurrenceSegmentEndMargin, double occurrenceSegmentEndDoesNotContainMargin)
        {
            var occurrenceSegmentWidth = 0.0;
            // The segment is registered in every column it spans, and its width is the sum of
            // those column widths.
            for (int i = occurrenceSegment.StartColIndex; i <= occurrenceSegment.EndColIndex; i++)
            {
                cells![occurrenceSegment.WeekIndex, i].Add(occurrenceSegment);
                occurrenceSegmentWidth += horizontalLayoutCalculations.GetLength(i);
            }

            // Segments that contain the occurrence's end lose the larger margin: columns 100 and
            // 101 wide with a margin of 10 give 191. The width never drops below zero.
            var endMargin = occurrenceSegment.ContainsEndOfOccurrence ? occurrenceSegmentEndMargin : occurrenceSegmentEndDoesNotContainMargin;
            occurrenceSegment.Width = Math.Max(0, occurrenceSegmentWidth - endMargin);
            occurrenceSegment.Height = SlotHeight;
            // Slots stack below the snapped top margin: with a margin of 18 and a slot height of
            // 20, slot 2 starts at 58.
            occurrenceSegment.OffsetY = devicePixelSnap.SnapValue(slotsTopMargin) + occurrenceSegment.SlotIndex * SlotHeight;
        }

        [ExcludeFromCodeCoverage]
        public void Clear()
        {
            this.visibleOccurrenceSegments.Clear();
        }

        [ExcludeFromCodeCoverage]
        public void Calculate(ISlotCountProvider slotCountProvider, ILayoutCalculations verticalLayoutCalculations, ILayoutCalculations horizontalLayoutCalculations, double appointmentContainerMinHeight, IEnumerable<MonthsViewOccurrenceSegment> occurrenceSegments)
        {
            //Margins
            var occurrenceSegmentEndMargin = devicePixelSnap.SnapValue(10);
            var occurrenceSegmentEndDoesnotContainMargin = devicePixelSnap.SnapValue(1);

            // The grid and the visible list are rebuilt from scratch on each call, so segments
            // placed earlier are forgotten.
            this.cells = new ArrangeCell[this.weeksCount, this.daysPerWeekCount];
            this.visibleOccurrenceSegments.Clear();

            double cellHeight = double.MaxValue;

            for (int weekIndex = 0; weekIndex < weeksCount; weekIndex++)
            {
                // Every cell uses the height of the shortest week row, so all rows get the same
                // slot count.
                cellHeight = Math.Min(verticalLayoutCalculations.GetLength(weekIndex), cellHeight);
            }

            UpdateHeights(appointmentContainerMinHeight);

            var availableHeight = cellHeight;
            availableHeight -= devicePixelSnap.SnapValue(this.slotsTopMargin);
            AvailableSlotsHeight = availableHeight;

            // Adding one device pixel absorbs a snapping shortfall: 59 available, a pixel of 1 and
            // a slot of 20 give floor(60 / 20) = 3 slots, where 59 alone would give 2.
            var availableSlotsCount = Math.Max((int)Math.Floor((availableHeight + devicePixelSnap.PixelSize) / SlotHeight), 0);

            for (int rowIndex = 0; rowIndex < weeksCount; rowIndex++)
            {
                for (int columnIndex = 0; columnIndex < daysPerWeekCount; columnIndex++)
                {
                    // A cell shows an expander when the provider reports more slots for it than
                    // fit.
                    var hasExpander = slotCountProvider.GetSlotsCount(rowIndex, columnIndex) > availableSlotsCount;
                    int visibleSlots;
                    if (hasExpander)
                    {
                        //Check if lastSlotStartsBeforeCellEnd with expander

                        if (QuareFen.DoubleUtil.GreaterThan(availableSlotsCount * SlotHeight + ExpanderContainerHeight, availableHeight))
                        {
                            // If the last slot plus the expander would overrun the cell, one slot
                            // gives way: 60 available, slots of 20 and an expander of 16 give 3 *
                            // 20 + 16 = 76 > 60, so 2 slots stay visible.
                            visibleSlots = Math.Max(availableSlotsCount - 1, 0);
                        }
                        else
                        {
                            visibleSlots = availableSlotsCount;
                        }
                    }
                    else
                    {
                        visibleSlots = availableSlotsCount;
                    }

                    cells[rowIndex, columnIndex] = new ArrangeCell(hasExpander, visibleSlots);

                }
            }

            foreach (var occurrenceSegment in occurrenceSegments)
            {
                // Segments are tried in input order, so earlier ones take slots first. A segment
                // is shown only if every column it spans still has a free slot, so one full day
                // hides a multi-day segment entirely.
                var shouldBeDisplayed = true;

                for (int colIndex = occurrenceSegment.StartColIndex; colIndex <= occurrenceSegment.EndColIndex; colIndex++)
                {
                    var cell = cells[occurrenceSegment.WeekIndex, colIndex];
                    if (cell.VisibleOccurrenceSegments.Count >= cell.VisibleSlotsCount)
                    {
                        shouldBeDisplayed = false;
                        break;
                    }
                }

                if (shouldBeDisplayed)
                {
                    CalculateVisibleOccurrenceSegmentProperties(occurrenceSegment, horizontalLayoutCalculations, occurrenceSegmentEndMargin, occurrenceSegmentEndDoesnotContainMargin);
                    this.visibleOccurrenceSegments.Add(occurrenceSegment);
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public int GetMaxNumberOfVisibleOccurrenceSegmentsInAnyCell()
        {
            // Returns 0 when no cell holds a visible segment.
            var maxSegments = 0;
            for (int weekIndex = 0; weekIndex < weeksCount; weekIndex++)
            {
                for (int dayIndex = 0; dayIndex < daysPerWeekCount; dayIndex++)
                {
                    _ = cells![weekIndex, dayIndex];
                    maxSegments = Math.Max(maxSegments, cells![weekIndex, dayIndex].VisibleOccurrenceSegments.Count);
                }
            }

            return maxSegments;
        }

        [ExcludeFromCodeCoverage]
        public bool IsOccurrenceVisible(Occurrence occurrence)
        {
            // True when any shown segment belongs to the occurrence, matched with Equals on the
            // occurrence.
            return visibleOccurrenceSegments.Any(x => x.Occurrence.Equals(occurrence));
        }

        [ExcludeFromCodeCoverage]
        public int GetSlotIndex(OccurrenceId occurrenceId)
        {
            // Gives the slot of the first shown segment with that id, in input order, or -1 when
            // none is shown.
            var slotIndex = -1;
            var results = visibleOccurrenceSegments.Where(x => x.Occurrence.Id.Equals(occurrenceId));

            if (results.Any())
            {
                slotIndex = results.First().SlotIndex;
            }

            return slotIndex;
        }

        [ExcludeFromCodeCoverage]
        public void CalculateArrangeBounds(IOccurrenceContainerProvider occurrenceContainerProvider)
        {
            for (int weekIndex = 0; weekIndex < weeksCount; weekIndex++)
            {
                for (int dayIndex = 0; dayIndex < daysPerWeekCount; dayIndex++)
                {
                    var cell = cells![weekIndex, dayIndex];
                    // Only cells that show something and still have unused slots are grown; full
                    // or empty cells keep their one-slot segments.
                    if (cell.VisibleOccurrenceSegments.Count > 0 && cell.VisibleOccurrenceSegments.Count < cell.VisibleSlotsCount)
                    {
                        // Try to increase segment height
                        DistrubuteHeightBetweenSegments(cell, occurrenceContainerProvider);
                    }
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public double CalculateTotalHeight()
        {
            // Each row counts as its tallest cell: the snapped top margin plus the heights of that
            // cell's segments. A margin of 18 with cells holding 20 + 40 and 20 gives a row of 78.
            // Heights grown by CalculateArrangeBounds are included when it ran before.
            var totalHeight = 0.0;
            for (int rowIndex = 0; rowIndex < cells!.GetLength(0); rowIndex++)
            {
                var rowHeight = 0.0;
                for (int columnIndex = 0; columnIndex < cells!.GetLength(1); columnIndex++)
                {
                    var cell = cells[rowIndex, columnIndex];
                    var sumOfSlotHeights = (double)devicePixelSnap.SnapValue(slotsTopMargin);
                    var cellSegments = cell.VisibleOccurrenceSegments;
                    for (int i = 0; i < cellSegments.Count; i++)
                        sumOfSlotHeights += cellSegments[i].Height;

                    rowHeight = Math.Max(rowHeight, sumOfSlotHeights);
                }

                totalHeight += rowHeight;
            }

            return totalHeight;
        }

        public int GetVisibleSlotsInCell(int weekIndex, int dayIndex) => cells![weekIndex, dayIndex].VisibleSlotsCount;

        /// <summary>
        /// Holds per-cell bookkeeping: the slot budget, the expander flag, and the shown segments,
        /// kept both in insertion order and ordered by slot index.
        /// </summary>
        private class ArrangeCell
        {
            private List<MonthsViewOccurrenceSegment> visibleOccurrenceSegments;
            private SortedList<int, MonthsViewOccurrenceSegment> sortedVisibleOccurrenceSegmentBySlotIndex;

            public ArrangeCell(bool hasExpander, int visibleSlots)
            {
                VisibleSlotsCount = visibleSlots;
                HasExpander = hasExpander;
                visibleOccurrenceSegments = new List<MonthsViewOccurrenceSegment>(Math.Min(VisibleSlotsCount, 50));
                sortedVisibleOccurrenceSegmentBySlotIndex = new SortedList<int, MonthsViewOccurrenceSegment>();
            }

            public void Add(MonthsViewOccurrenceSegment occurrenceSegment)
            {
                visibleOccurrenceSegments.Add(occurrenceSegment);
                // SortedList.Add throws ArgumentException on a repeated key, so two segments shown
                // in one cell must not share a SlotIndex.
                sortedVisibleOccurrenceSegmentBySlotIndex.Add(occurrenceSegment.SlotIndex, occurrenceSegment);
            }

            public IReadOnlyList<MonthsViewOccurrenceSegment> VisibleOccurrenceSegments => visibleOccurrenceSegments;

            #region Estimate
            /// <summary>
            /// Walks the segments in slot order and lazily yields each run of consecutive
            /// expandable segments, together with the slots that run may still take.
            /// </summary>
            public IEnumerable<ExpanableSegmentSet> GetExpandableSegmentSets()
            {
                IList<MonthsViewOccurrenceSegment> segments = sortedVisibleOccurrenceSegmentBySlotIndex.Values;

                for (var startIndex = 0; startIndex < segments.Count; startIndex++)
                {
                    MonthsViewOccurrenceSegment currentSegment = segments[startIndex];
                    if (currentSegment.IsExpanable)
                    {
                        var expandableSegmentStartIndex = startIndex;
                        var expandableSegmentStartSlotIndex = currentSegment.SlotIndex; //SlotIndex

                        // A run that reaches the last segment may grow up to the cell's slot
                        // budget; otherwise it stops at the slot of the next non-expandable
                        // segment.
                        var expandableSegmentEndSlotIndex = this.VisibleSlotsCount;

                        while (startIndex < segments.Count)
                        {
                            if (!segments[startIndex].IsExpanable)
                            {
                                expandableSegmentEndSlotIndex = segments[startIndex].SlotIndex; //SlotIndex
                                break;
                            }
                            startIndex++;
                        }

                        // Free slots are the span the run may occupy minus one slot per segment. A
                        // budget of 5, with expandable segments at slots 0 and 1 and a fixed one
                        // at 3, gives 3 - 0 - 2 = 1. Runs without free slots yield nothing.
                        var freeSlotsToDistribute = expandableSegmentEndSlotIndex - expandableSegmentStartSlotIndex - (startIndex - expandableSegmentStartIndex);
                        if (freeSlotsToDistribute > 0)
                        {
                            var expandableSegments = new List<MonthsViewOccurrenceSegment>(startIndex - expandableSegmentStartIndex);
                            for (int i = expandableSegmentStartIndex; i < startIndex; i++)
                                expandableSegments.Add(segments[i]);

                            yield return new ExpanableSegmentSet(freeSlotsToDistribute, expandableSegments);
                        }
                    }
                }
            }

            public readonly struct ExpanableSegmentSet
            {
                public ExpanableSegmentSet(int freeSlotsToDistribute, IEnumerable<MonthsViewOccurrenceSegment> segments)
                {
                    FreeSlotsToDistribute = freeSlotsToDistribute;
                    Segments = segments;
                }

                public int FreeSlotsToDistribute { get; }
                public IEnumerable<MonthsViewOccurrenceSegment> Segments { get; }
            }
            #endregion

            public int VisibleSlotsCount { get; }
            public bool HasExpander { get; }
        }

        #region Arrange
        /// <summary>
        /// Hands out free slots round-robin, one slot per segment per pass, to segments whose
        /// container wants more than one slot and more than their current height. It stops when the
        /// slots run out or a pass grows nothing. With slots of 20, two free slots and desired
        /// heights of 50 and 15, the first segment grows to 40 and then 60, and the second stays at
        /// 20. Segments without a container are skipped in the pass.
        /// </summary>
        private double ExpandSegmentsToFillFreeSlots(int freeSlotsToDistribute, IEnumerable<MonthsViewOccurrenceSegment> segments, IOccurrenceContainerProvider occurrenceContainerProvider)
        {
            var offsetY = segments.First().OffsetY;

            while (freeSlotsToDistribute > 0)
            {
                bool anyChangeDone = false;
                foreach (var occurrenceSegment in segments)
                {
                    if (occurrenceContainerProvider.TryFindOccurrenceContainerForSegment(occurrenceSegment, out var container))
                    {
                        if (container.DesireSizeForUnboundedHeight.Height > SlotHeight)
                        {
                            // Cannot grow to infinity
                            if (container.DesireSizeForUnboundedHeight.Height > occurrenceSegment.Height)
                            {
                                occurrenceSegment.Height += SlotHeight;
                                anyChangeDone = true;

                                freeSlotsToDistribute--;
                            }
                        }

                        if (freeSlotsToDistribute == 0)
                        {
                            break;
                        }
                    }
                    else
                        DebugHelper.Assert(false, "This should not happened. There always must be container for segment");
                }

                if (anyChangeDone == false)
                {
                    // We cannot grow anymore, because all occurrences are full
                    break;
                }
            }

            // Restacks the run from the first segment's original offset, so grown segments push
            // the later ones down. The return value is the y just below the last segment.
            foreach (var item in segments)
            {
                item.OffsetY = offsetY;
                offsetY += item.Height;
            }

            return offsetY;
        }

        [ExcludeFromCodeCoverage]
        private void DistrubuteHeightBetweenSegments(ArrangeCell cell, IOccurrenceContainerProvider occurrenceContainerProvider)
        {
            DebugHelper.AssertWithoutMessage(cell.VisibleOccurrenceSegments.Count > 0);

            // Each run is grown on its own, with its own count of free slots.
            foreach (var expandableSegmentSet in cell.GetExpandableSegmentSets())
            {
                this.ExpandSegmentsToFillFreeSlots(expandableSegmentSet.FreeSlotsToDistribute, expandableSegmentSet.Segments, occurrenceContainerProvider);
            }
        }
        #endregion
    }
}
