/*
 * Lays out appointment occurrences on a grid of week rows and day columns in a month or week view.
 * Each tracked occurrence is a key in a sorted map. MeasureOverride refills the map's segment
 * lists through a positioner and an arranger, creates and measures containers for the visible
 * segments, and builds an expander for each cell whose slots do not all fit. ArrangeOverride then
 * places those containers and expanders, using the arranger that the last layout pass stored.
 * CanAddInlineOccurrence and GetSlotIndex run a trial layout and replace that stored arranger.
 */
using System.Collections.ObjectModel;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView.Extensions;
using OfficeSuite.Framework.Wpf;
using QuareFen.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewAppointments : AppointmentsPanel
    {
        /// <summary>
        /// Rebuilt on every measure and read by ArrangeOverride without a null check, so arrange
        /// relies on an earlier measure or trial layout having set it; CanAddInlineOccurrence and
        /// GetSlotIndex also overwrite it.
        /// </summary>
        private OccurrenceSegmentArranger occurrenceArranger;
        private readonly IMonthsViewTimeService monthsViewTimeService;
        /// <summary>
        /// Source collection that InitializeOccurrences filters to fill the occurrence map.
        /// </summary>
        private readonly ObservableCollection<Occurrence> items;
        /// <summary>
        /// Creates one ExpanderContainer per ExpanderDataContext key passed in from
        /// MeasureOverride.
        /// </summary>
        private readonly ItemContainerGenerator<ExpanderDataContext, ExpanderContainer> expanderContainerGenerator;

        public double SlotsTopMargin
        {
            get => (double)GetValue(SlotsTopMarginProperty);
            set => SetValue(SlotsTopMarginProperty, value);
        }

        /// <summary>
        /// Rebuilt in each measure pass and read in ArrangeOverride; ties each expander to the week
        /// row and day column of its cell.
        /// </summary>
        private Dictionary<ExpanderDataContext, ExpanderArrangeInfo> expanderArrangeInfos = new();
        /// <summary>
        /// Its keys are the tracked occurrences, kept in OccurrenceComparer order, which is also
        /// the order fed to the positioner; the value lists are emptied and refilled on every
        /// measure.
        /// </summary>
        private SortedDictionary<Occurrence, List<MonthsViewOccurrenceSegment>> occurrenceToSegmentMapping =
            new(OccurrenceComparer.Instance);
        private MonthsViewPanel monthsView;

        /// <summary>
        /// New occurrences created in this view default to one all-day day.
        /// </summary>
        public override TimeSpan DefaultOccurrenceDuration { get; } = TimeSpan.FromDays(1);
        public override bool DefaultOccurrenceIsAllDay { get; } = true;

        public MonthsViewAppointments(IMonthsViewTimeService monthsViewTimeService,
            ObservableCollection<Occurrence> items,
            ITimeSpanHitTest timeSpanHitTest,
            ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers,
            EditOccurrenceHandler editOccurrenceHandler)
            : base(appointmentsContainers, editOccurrenceHandler)
        {
            expanderContainerGenerator = new(this);
            this.monthsViewTimeService = monthsViewTimeService;
            this.items = items;
            TimeSpanHitTest = timeSpanHitTest;
        }

        public override ITimeSpanHitTest TimeSpanHitTest { get; }
        public override Orientation Orientation => Orientation.Horizontal;

        /// <summary>
        /// Largest slot count among the columns of week row 0 only, or 0 when nothing is tracked.
        /// </summary>
        public int HighestSlotCount { get; private set; }

        /// <summary>
        /// In MonthView, MeasureOverride adds one slot height when HighestSlotCount is below this
        /// value.
        /// </summary>
        internal int PlaceholderSlotsCount { get; set; }

        /// <summary>
        /// Returns the live list from the last measure, so its contents change on the next layout
        /// pass; untracked occurrences give an empty sequence.
        /// </summary>
        protected override IEnumerable<OccurrenceSegment> GetOccurrenceSegments(Occurrence occurrence)
        {
            IEnumerable<OccurrenceSegment> result = Enumerable.Empty<OccurrenceSegment>();
            if (occurrenceToSegmentMapping.TryGetValue(occurrence, out List<MonthsViewOccurrenceSegment> segments))
            {
                result = segments;
            }
            return result;
        }

        /// <summary>
        /// Reads from the items field and adds each entry that passes OccurrenceFilter.
        /// </summary>
        protected override void InitializeOccurrences(IEnumerable<Occurrence> occurrences)
        {
            IEnumerable<Occurrence> filteredItems = items.Where(OccurrenceFilter);
            foreach (Occurrence occurrence in filteredItems)
            {
                AddOccurrenceInternal(occurrence);
            }
        }

        /// <summary>
        /// Full mode accepts every occurrence; any other mode keeps only those that
        /// MultiDayAreaPredicate counts as multi-day.
        /// </summary>
        public override bool OccurrenceFilter(Occurrence occurrence)
        {
            return MonthsView.MonthsViewMode == MonthsViewMode.Full || MultiDayAreaPredicate.IsMultiDay(occurrence);
        }

        /// <summary>
        /// Tracks the occurrence with an empty list; segments appear only after the next measure,
        /// and an occurrence the comparer counts as equal gets its list replaced.
        /// </summary>
        protected override void AddOccurrenceInternal(Occurrence occurrence)
        {
            occurrenceToSegmentMapping[occurrence] = new List<MonthsViewOccurrenceSegment>();
        }

        /// <summary>
        /// Returns false when the occurrence was not tracked.
        /// </summary>
        protected override bool RemoveOccurrenceInternal(Occurrence occurrence)
        {
            return occurrenceToSegmentMapping.Remove(occurrence);
        }

        protected override void ResetOccurrences()
        {
            occurrenceToSegmentMapping.Clear();
        }

        protected override internal bool ContainsOccurrence(Occurrence occurrence)
        {
            return occurrenceToSegmentMapping.ContainsKey(occurrence);
        }

        /// <summary>
        /// Returns the part of the span beyond whole days, except that a span of exactly one day is
        /// returned whole: 1 day 3 h gives 3 h, 2 days gives 0, 1 day gives 1 day.
        /// </summary>
        private long GetOccurrenceDuration(Occurrence occurrence)
        {
            long span  = occurrence.TimeSpan.End.Ticks - occurrence.TimeSpan.Start.Ticks;
            const long aDayTicks = TimeSpan.TicksPerDay;
            if (span != aDayTicks)
            {
                return span % aDayTicks;
            }
            return span;
        }

        /// <summary>
        /// Moves the chosen boundary to the slot's date and keeps that boundary's time of day; if
        /// the move would put start after end, the original span is returned unchanged.
        /// </summary>
        public override DateTimeSpan GetResizedOccurrenceSpan(Occurrence occurrence, TimeBoundary boundary, DateTimeSpan slotSpan)
        {
            DateTimeSpan newSpan = occurrence.TimeSpan;
            if (boundary == TimeBoundary.Start)
            {
                DateTime newStart = slotSpan.Start.Date.Add(occurrence.TimeSpan.Start.TimeOfDay);
                if (newStart <= occurrence.TimeSpan.End)
                {
                    newSpan = new DateTimeSpan(newStart, occurrence.TimeSpan.End);
                }
            }
            else
            {
                DateTime newEnd;
                // An end at midnight is an exclusive end covering the whole previous day. Dropping
                // an end of day 5 00:00 onto day 7 gives day 8 00:00, so day 7 stays included.
                if (occurrence.TimeSpan.End.TimeOfDay.Ticks == 0)
                {
                    newEnd = slotSpan.Start.Date.AddDays(1);
                }
                else
                {
                    newEnd = slotSpan.Start.Date.Add(occurrence.TimeSpan.End.TimeOfDay);
                }
                // Equal start and end is accepted, which gives a zero-length span.
                if (occurrence.TimeSpan.Start <= newEnd)
                {
                    newSpan = new DateTimeSpan(occurrence.TimeSpan.Start, newEnd);
                }
            }
            return newSpan;
        }

        /// <summary>
        /// Looked up by walking the parent chain and cached once found; OccurrenceFilter and the
        /// layout code dereference it, so the panel is expected to sit inside a MonthsViewPanel.
        /// </summary>
        public MonthsViewPanel MonthsView => monthsView ??= this.FindParent<MonthsViewPanel>();

        /// <summary>
        /// Empties each list but keeps every key, so occurrences stay tracked between layout
        /// passes.
        /// </summary>
        private void ClearOccurrenceSegments()
        {
            foreach (var occurrenceSegmentsPair in occurrenceToSegmentMapping)
            {
                if (occurrenceSegmentsPair.Value.Any())
                {
                    occurrenceSegmentsPair.Value.Clear();
                }
            }
        }

        /// <summary>
        /// Size comes from the arranger's total height, plus fixed extras in MonthView; containers
        /// are measured twice, first at segment width with unbounded height and then at the final
        /// segment size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var size = availableSize;
            // One slot is 22 device-independent units snapped to device pixels; the same value
            // sizes the placeholder row.
            double slotHeight = DevicePixelSnap.SnapValue(22.0);
            int weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);
            int columnsCount = TimePanelProperties.GetColumnsCount(this);
            // A new arranger is built each pass so it picks up the current top margin and grid
            // size.
            occurrenceArranger = new OccurrenceSegmentArranger(SlotsTopMargin, weeksCount, columnsCount, DevicePixelSnap);

            var occurrencePositioner =
                new MonthsViewOccurrencePositioner(monthsViewTimeService, weeksCount, columnsCount, MonthsView.MonthsViewMode);

            ClearOccurrenceContainerAssociations();
            SortedDictionary<Occurrence, List<MonthsViewOccurrenceSegment>>.KeyCollection orderedOccurrences = occurrenceToSegmentMapping.Keys;

            // With nothing tracked, the else branch reports zero content height and passes empty
            // sets to both generators.
            if (orderedOccurrences.Any())
            {
                // Force lazy initialization
                _ = MonthsViewInternalProperties.GetVisibleDays(this);
                occurrencePositioner.Calculate(orderedOccurrences);

                // Cleared after Calculate and before refilling, so each list holds only segments
                // from this pass.
                ClearOccurrenceSegments();
                ItemsCount = occurrencePositioner.VisibleOccurrences.Count;
                foreach (var occurrenceSegment in occurrencePositioner)
                {
                    // The positioner was given exactly these keys, so the indexer finds every
                    // segment's occurrence.
                    occurrenceToSegmentMapping[occurrenceSegment.Occurrence].Add(occurrenceSegment);
                }

                // Flattened in comparer order, which the arranger receives as its segment order.
                IEnumerable<MonthsViewOccurrenceSegment> segments = occurrenceToSegmentMapping.SelectMany(s => s.Value);

                var horizontalCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
                var verticalCalculations = ScheduleViewProperties.GetVerticalLayoutCalculations(this);

                occurrenceArranger.Calculate(occurrencePositioner, verticalCalculations, horizontalCalculations, slotHeight,
                    segments);

                // Containers exist only for visible segments; hidden ones are counted in the cell
                // expanders.
                GenerateContainersForOccurrences(occurrenceArranger.VisibleOccurrenceSegments.Select(s => s.Id));
                foreach (var occurrenceSegment in occurrenceArranger.VisibleOccurrenceSegments)
                {
                    OccurrenceContainer container = GetContainerForItem(occurrenceSegment.Id);
                    PrepareContainerForSegment(container, occurrenceSegment);
                }

                // First pass: records the width and measures with unbounded height, but only when
                // the container's measure is invalid.
                foreach (var occurrence in occurrenceArranger.VisibleOccurrenceSegments)
                {
                    if (TryFindOccurrenceContainerForSegment(occurrence, out OccurrenceContainer container))
                    {
                        container.PreviousMeasureWidth = occurrence.Width;
                        if (!container.IsMeasureValid)
                        {
                            container.Measure(new Size(occurrence.Width, Double.PositiveInfinity));
                        }
                    }
                }

                // MonthView has the arranger compute bounds against this panel; week view only
                // asks for the largest number of visible segments in any cell.
                if (ScheduleView.ViewType == ViewType.MonthView)
                {
                    // MonthView
                    occurrenceArranger.CalculateArrangeBounds(this);
                }
                else
                {
                    // WeekView
                    occurrenceArranger.GetMaxNumberOfVisibleOccurrenceSegmentsInAnyCell();
                }
                

                // Second pass at the final size set by the arranger.
                foreach (var occurrenceSegment in occurrenceArranger.VisibleOccurrenceSegments)
                {
                    if (TryFindOccurrenceContainerForSegment(occurrenceSegment, out OccurrenceContainer container))
                    {
                        container.Measure(new Size(occurrenceSegment.Width, occurrenceSegment.Height));
                    }
                }
                
                expanderArrangeInfos.Clear();

                // Counts occupied slots past the visible ones. With 5 slots and 3 visible, delta
                // is 2, so slots 3 and 4 are checked; if both are occupied, the expander shows 2.
                foreach (var cell in occurrenceArranger.CellsWithExpanders)
                {
                    int weekIndex = cell.weekIndex;
                    int dayIndex = cell.dayIndex;
                    var cellDateTime = monthsViewTimeService.GetDayTimeSpan(weekIndex, dayIndex).Start;
                    var slotsCount = occurrencePositioner.GetSlotsCount(weekIndex, dayIndex);
                    var visibleSlotsInCell = occurrenceArranger.GetVisibleSlotsInCell(weekIndex, dayIndex);
                    var slotsCountDelta = slotsCount - visibleSlotsInCell;
                    var occupiedInvisibleSlotsCount = 0;
                    for (int i = slotsCount - slotsCountDelta; i < slotsCount; i++)
                    {
                        bool isOccupied = occurrencePositioner.IsSlotOccupied(weekIndex, dayIndex, i);
                        if (isOccupied)
                        {
                            occupiedInvisibleSlotsCount++;
                        }
                    }

                    // Each expander is keyed by its cell's date and hidden count and added with
                    // Add, so two equal keys in one pass would throw.
                    var expanderDataContext = new ExpanderDataContext(DateOnly.FromDateTime(cellDateTime), occupiedInvisibleSlotsCount);
                    expanderArrangeInfos.Add(expanderDataContext, new() { WeekIndex = weekIndex, DayIndex = dayIndex });
                }

                // Generates containers for exactly this pass's expander keys.
                expanderContainerGenerator.GenerateContainersForItems(expanderArrangeInfos.Keys);

                foreach (var pair in expanderArrangeInfos)
                {
                    ExpanderContainer container = expanderContainerGenerator.GetContainerForItem(pair.Key);
                    // Stores the container with the cell indices so ArrangeOverride can place it
                    // without a lookup.
                    container.DataContext = pair.Key;
                    pair.Value.Container = container;
                }

                var calculatedHeight = occurrenceArranger.CalculateTotalHeight();
                size.Height = calculatedHeight;
                // DefaultIfEmpty keeps Max from throwing when columnsCount is 0.
                HighestSlotCount = Enumerable.Range(0, columnsCount)
                    .Select(x => occurrencePositioner.GetSlotsCount(0, x))
                    .DefaultIfEmpty(0)
                    .Max();
            }
            else
            {
                // Generators still receive empty sets instead of being skipped.
                size.Height = 0;
                GenerateContainersForOccurrences(Enumerable.Empty<OccurrenceSegmentId>());
                expanderContainerGenerator.GenerateContainersForItems(Enumerable.Empty<ExpanderDataContext>());
                HighestSlotCount = 0;
            }

            // Example: HighestSlotCount 2, PlaceholderSlotsCount 3 and day numbers shown give the
            // computed height plus 22 plus 15, all snapped.
            if (ScheduleView.ViewType == ViewType.MonthView)
            {
                if (HighestSlotCount < PlaceholderSlotsCount)
                {
                    size.Height += slotHeight;
                }

                if (MonthsViewInternalProperties.GetDisplayDayNumbers(this))
                {
                    size.Height += DevicePixelSnap.SnapValue(15.0);
                }
            }
            return size;
        }

        /// <summary>
        /// Uses the arranger and expander infos from the last measure; x comes from the column
        /// offset and y from the week row offset plus the segment's own offset inside that row.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var horizontalCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
            var verticalCalculations = ScheduleViewProperties.GetVerticalLayoutCalculations(this);

            foreach (var occurrenceSegment in occurrenceArranger.VisibleOccurrenceSegments)
            {
                if (TryFindOccurrenceContainerForSegment(occurrenceSegment, out OccurrenceContainer container))
                {
                    double offsetX = horizontalCalculations.GetOffset(occurrenceSegment.StartColIndex);

                    double offsetY = verticalCalculations.GetOffset(occurrenceSegment.WeekIndex) + occurrenceSegment.OffsetY;

                    container.Arrange(new Rect(offsetX, offsetY, occurrenceSegment.Width, occurrenceSegment.Height));
                }
                else
                {
                    // This should not happened. There always must be container for segment
                    DebugHelper.Assert(false, "This should not happened. There always must be container for segment");
                }
            }

            foreach (var expanderArrangeInfo in expanderArrangeInfos.Values)
            {
                ExpanderContainer container = expanderArrangeInfo.Container;

                var offsetX = horizontalCalculations.GetOffset(expanderArrangeInfo.DayIndex);
                // Expanders sit at the bottom of their cell: a row at offset 100 with length 120
                // and an expander height of 20 gives y = 200.
                var offsetY = verticalCalculations.GetOffset(expanderArrangeInfo.WeekIndex) + verticalCalculations.GetLength(expanderArrangeInfo.WeekIndex) - occurrenceArranger.ExpanderContainerHeight;
                container.Arrange(new Rect(offsetX, offsetY, horizontalCalculations.GetLength(expanderArrangeInfo.DayIndex), occurrenceArranger.ExpanderContainerHeight));
            }

            return finalSize;
        }

        /// <summary>
        /// Runs a trial layout of the tracked occurrences plus the inline one and reports whether
        /// the inline one gets a visible segment; with nothing tracked it always returns true. The
        /// stored arranger is replaced.
        /// </summary>
        public override bool CanAddInlineOccurrence(Occurrence inlineOccurrence)
        {
            var orderedOccurrences = occurrenceToSegmentMapping.Keys.ToList();
            if (orderedOccurrences.Any())
            {
                // Added only to the copied list; the tracked map is left unchanged.
                orderedOccurrences.Add(inlineOccurrence);

                var weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);
                var columnsCount = TimePanelProperties.GetColumnsCount(this);
                occurrenceArranger = GetCalculatedOccurrenceArranger(SlotsTopMargin, weeksCount, columnsCount, orderedOccurrences);
                return occurrenceArranger.IsOccurrenceVisible(inlineOccurrence);
            }

            return true;
        }

        /// <summary>
        /// Repeats MeasureOverride's positioning and arranging on a local map without creating
        /// containers; it asserts that the occurrence sequence is not empty and stores the result
        /// in the field as well as returning it.
        /// </summary>
        private OccurrenceSegmentArranger GetCalculatedOccurrenceArranger(double slotsTopMargin, int weeksCount,
            int daysPerWeekCount, IEnumerable<Occurrence> occurrences)
        {
            DebugHelper.AssertWithoutMessage(occurrences.Any());
            occurrenceArranger = new OccurrenceSegmentArranger(SlotsTopMargin, weeksCount, daysPerWeekCount, DevicePixelSnap);

            var occurrencePositioner = new MonthsViewOccurrencePositioner(monthsViewTimeService, weeksCount,
                daysPerWeekCount, MonthsView.MonthsViewMode);
            occurrencePositioner.Calculate(occurrences);
            var occurrenceSegmentMapping = new SortedDictionary<Occurrence, List<MonthsViewOccurrenceSegment>>(OccurrenceComparer.Instance);
            foreach (var occurrenceSegment in occurrencePositioner)
            {
                // The local map starts empty, so each list is created on first use.
                if (!occurrenceSegmentMapping.ContainsKey(occurrenceSegment.Occurrence))
                {
                    occurrenceSegmentMapping[occurrenceSegment.Occurrence] = new List<MonthsViewOccurrenceSegment>();
                }

                occurrenceSegmentMapping[occurrenceSegment.Occurrence].Add(occurrenceSegment);
            }
            IEnumerable<MonthsViewOccurrenceSegment> segments = occurrenceSegmentMapping.SelectMany(s => s.Value);

            var horizontalCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
            var verticalCalculations = ScheduleViewProperties.GetVerticalLayoutCalculations(this);
            double slotHeight = DevicePixelSnap.SnapValue(22.0);
            occurrenceArranger.Calculate(occurrencePositioner, verticalCalculations, horizontalCalculations, slotHeight, segments);
            return occurrenceArranger;
        }

        /// <summary>
        /// Container type follows the schedule view type; the segment is read as
        /// MonthsViewOccurrenceSegment to copy its IsFirst and IsLast flags.
        /// </summary>
        protected override void PrepareContainerForSegmentOverride(OccurrenceContainer container, OccurrenceSegment segment)
        {
            container.ContainerType = ScheduleView.ViewType == ViewType.MonthView ? AppointmentsContainerType.FullMonthsView : AppointmentsContainerType.DaysViewHeader;
            var monthsViewOccurrenceSegment = segment as MonthsViewOccurrenceSegment;
            container.MonthsViewIsFirst = monthsViewOccurrenceSegment.IsFirst;
            container.MonthsViewIsLast = monthsViewOccurrenceSegment.IsLast;
        }

        /// <summary>
        /// Runs a trial layout of the tracked occurrences and asks the arranger for the slot index;
        /// returns -1 when nothing is tracked. The stored arranger is replaced.
        /// </summary>
        internal int GetSlotIndex(OccurrenceId occurrenceId)
        {
            IEnumerable<Occurrence> orderedOccurrences = occurrenceToSegmentMapping.Keys;
            
            if (orderedOccurrences.Any())
            {
                var weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);
                var columnsCount = TimePanelProperties.GetColumnsCount(this);
                occurrenceArranger = GetCalculatedOccurrenceArranger(SlotsTopMargin, weeksCount, columnsCount, orderedOccurrences);
                return occurrenceArranger.GetSlotIndex(occurrenceId);
            }

            return -1;
        }

        /// <summary>
        /// Defaults to 0; a change invalidates both measure and arrange, and each arranger is built
        /// with the current value.
        /// </summary>
        public static readonly DependencyProperty SlotsTopMarginProperty =
            DependencyProperty.Register("SlotsTopMargin",
                typeof(double),
                typeof(MonthsViewAppointments),
                new FrameworkPropertyMetadata(0.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Cell indices are fixed when the entry is created in MeasureOverride; the container is
        /// filled in after generation.
        /// </summary>
        private class ExpanderArrangeInfo
        {
            public ExpanderContainer Container { get; set; }

            public required int WeekIndex { get; init; }

            public required int DayIndex { get; init; }
        }
    }
}
