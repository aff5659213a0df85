/*
 * Lays out timed, non-multi-day occurrences as side-by-side blocks inside day columns of a
 * schedule view. The panel keeps its own set of occurrences; each measure pass maps them to
 * per-day segments for the visible area, groups overlapping segments of a day into clusters,
 * splits every cluster into at most five columns with column spans, and turns that into
 * pixel-snapped rectangles. Containers are generated, prepared and measured only for segments
 * visible in the viewport, and those segments are remembered so the arrange pass can place their
 * containers. Arrange, hit lookups through GetOccurrenceSegments and the container associations
 * all rely on the results of the latest MeasureOverride call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Diagnostics;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common;
using Size = System.Windows.Size;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal class DaysViewAppointments : AppointmentsPanel
{
    /// <summary>
    /// Snapped in MeasureOverride and used as the horizontal gap placed left of every column after
    /// the first in a cluster, taken out of that column's width.
    /// </summary>
    private const double OccurrenceSegmentContainerBottomMargin = 1;

    /// <summary>
    /// The arranger has no instance fields, so one static instance is shared by every panel.
    /// </summary>
    private static readonly ItemSlotArranger occurrenceSlotArranger = new();
    private readonly DaysViewViewport daysViewViewport;
    private readonly DaysViewRows daysViewRows;

    private readonly IDayOccurrenceSegmentsMapProvider dayOccurrenceSegmentsMapProvider;
    private readonly DevicePixelSnap devicePixelSnap;
    /// <summary>
    /// Maps a day index to that day's segments; rebuilt on every measure pass and searched by
    /// GetOccurrenceSegments, so it is null until the first measure.
    /// </summary>
    private IReadOnlyDictionary<int, List<DayViewOccurrenceSegment>> dayOccurrenceSegments;
    /// <summary>
    /// Holds the occurrences this panel lays out; AddOccurrenceInternal does not filter, which is
    /// why measure filters again.
    /// </summary>
    private HashSet<Occurrence> occurrences = [];
    /// <summary>
    /// Visible segments whose rectangles were computed in the last measure pass; ArrangeOverride
    /// places exactly these, and measure clears the list before refilling it.
    /// </summary>
    private List<DayViewOccurrenceSegment> occurrenceSegmentsForArrange = new(30);

    public DaysViewAppointments(DevicePixelSnap devicePixelSnap,
        DaysViewViewport daysViewViewport,
        IDaysViewTimeGrid daysViewTimeGrid,
        DaysViewRows daysViewRows,
        ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection appointmentsContainers,
        EditOccurrenceHandler editOccurrenceHandler) : base(appointmentsContainers, editOccurrenceHandler)
    {
        this.devicePixelSnap = devicePixelSnap;
        this.daysViewViewport = daysViewViewport;
        this.daysViewRows = daysViewRows;
        dayOccurrenceSegmentsMapProvider = new DayOccurrenceSegmentsMapProvider(daysViewTimeGrid);
        // Containers of segments reaching past the panel's edges are clipped rather than drawn
        // over neighbouring parts of the view.
        ClipToBounds = true;
    }

    public override TimeSpan DefaultOccurrenceDuration { get; } = TimeSpan.FromMinutes(30);

    public override Orientation Orientation => Orientation.Vertical;

    public override ITimeSpanHitTest TimeSpanHitTest => daysViewViewport;

    /// <summary>
    /// Has no setter or initializer, so it is always false for this panel.
    /// </summary>
    public override bool DefaultOccurrenceIsAllDay { get; }

    public override bool OccurrenceFilter(Occurrence occurrence)
    {
        // Multi-day occurrences are left out here, as decided by MultiDayAreaPredicate.
        return !MultiDayAreaPredicate.IsMultiDay(occurrence);
    }

    protected override void AddOccurrenceInternal(Occurrence occurrence)
    {
        // The set keeps one entry per occurrence, so adding an occurrence twice changes nothing.
        if (!occurrences.Contains(occurrence))
            occurrences.Add(occurrence);
    }

    protected override bool RemoveOccurrenceInternal(Occurrence occurrence)
    {
        return occurrences.Remove(occurrence);
    }

    protected override void ResetOccurrences()
    {
        occurrences.Clear();
    }

    protected internal override bool ContainsOccurrence(Occurrence occurrence)
    {
        return occurrences.Contains(occurrence);
    }

    protected override void InitializeOccurrences(IEnumerable<Occurrence> items)
    {
        // Replaces the whole set, keeping only items that pass the filter.
        occurrences = [.. items.Where(OccurrenceFilter)];
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        base.MeasureOverride(availableSize);

        // topMargin is a snapped 1 px gap at the top of each block; bottomMargin is the snapped
        // row height minus that gap and acts as the minimum block height. With RowHeight 20 at
        // scale 1, top is 1 and the minimum is 19, so a short segment whose arrange height is 6
        // still gets max(19, 5) = 19.
        var topMargin = devicePixelSnap.SnapValue(1);
        var bottomMargin = devicePixelSnap.SnapValue(daysViewRows.RowHeight) - topMargin;
        var verticalMargin = devicePixelSnap.SnapValue(OccurrenceSegmentContainerBottomMargin);

        var visibleAreaStart = DaysViewInternalProperties.GetVisibleAreaStart(this);
        var visibleAreaHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);

        var occurrenceList = occurrences.Where(OccurrenceFilter).ToList();
        // Only the visible vertical range given by the internal properties is mapped, so segments
        // come back per day with a flag telling whether they fall in the viewport.
        dayOccurrenceSegments = dayOccurrenceSegmentsMapProvider.GetMap(occurrenceList, visibleAreaStart, visibleAreaHeight);

        var segmentClusters = new SegmentClusters();
        foreach (var (dayIndex, occurrenceSegments) in dayOccurrenceSegments)
        {
            // Arrange sorts each day's list in place, so the lists stored in dayOccurrenceSegments
            // end up ordered by start.
            var itemSlotsCollection = occurrenceSlotArranger.Arrange(occurrenceSegments);

            segmentClusters.Add(dayIndex, itemSlotsCollection);
        }

        // Containers exist only for visible segments; hidden ones still take part in column
        // assignment, so the layout does not change as items scroll out of view.
        GenerateContainersForOccurrences(segmentClusters.GetOccurrenceSegments()
                                                        .Where(segment => segment.IsVisibleInViewport)
                                                        .Select(item => item.Id));

        // This 10 px snapped margin is taken off each day's width, leaving a strip at its right
        // edge free of blocks.
        var columnMargin = devicePixelSnap.SnapValue(10);
        var horizontalCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);

        occurrenceSegmentsForArrange.Clear();
        // Old container associations are dropped before new ones are made by
        // PrepareContainerForSegment below.
        ClearOccurrenceContainerAssociations();
        // Counts every segment that received a slot, visible or not; segments left out by the
        // five-column limit are not counted.
        var itemsCount = 0;
        foreach (var itemSlotCollectionGroup in segmentClusters.GetItemSlotCollectionsGroupedByDay())
        {
            var dayIndex = itemSlotCollectionGroup.Key;
            foreach (var itemSlotCollection in itemSlotCollectionGroup)
            {
                var offset = horizontalCalculations.GetOffset(dayIndex);
                // The day width minus the margin, clamped at zero, is split into one pixel-snapped
                // width per column of this cluster.
                var widths = Calculations.DistributeLengthToPixelSnappedParts(Math.Max(0, horizontalCalculations.GetLength(dayIndex) - columnMargin), itemSlotCollection.Count, devicePixelSnap);
                // Prefix sums of the widths with one extra final entry for the total. Widths 30,
                // 30, 40 give offsets 0, 30, 60, 100, so an item can read the right edge of column
                // index plus span.
                var columnOffsets = new double[widths.Length + 1];
                var runningWidth = 0.0;

                for (var i = 0; i < widths.Length; i++)
                {
                    columnOffsets[i] = runningWidth;
                    runningWidth += widths[i];
                }

                columnOffsets[widths.Length] = runningWidth;

                for (var columnIndex = 0; columnIndex < itemSlotCollection.Count; columnIndex++)
                {
                    var column = itemSlotCollection[columnIndex];
                    itemsCount += column.Count;
                    foreach (var itemSlot in column)
                    {
                        if (itemSlot.Item.IsVisibleInViewport)
                        {
                            occurrenceSegmentsForArrange.Add(itemSlot.Item);
                            double width;
                            if (itemSlot.ColumnSpan == 1)
                            {
                                width = widths[columnIndex];
                            }
                            else
                            {
                                // A spanning item's width is the distance between offsets. An item
                                // in column 1 with span 2 gets 100 - 30 = 70; for column 0 the
                                // offset is 0, so skipping the subtraction gives the same result.
                                width = columnOffsets[columnIndex + itemSlot.ColumnSpan];

                                if (columnIndex > 0)
                                    width -= columnOffsets[columnIndex];
                            }

                            // The viewport converts the segment's arrange time span into its
                            // vertical position and height.
                            var arrangeRect = daysViewViewport.GetArrangeRect(itemSlot.Item.ArrangeTimeSpan);

                            // The first column starts flush with the day; later columns are
                            // shifted right by the gap and narrowed by the same amount.
                            var columnMarginRelativeToContainer = columnIndex == 0 ? 0 : verticalMargin;
                            var height = Math.Max(bottomMargin, arrangeRect.Height - topMargin);
                            // The column offset and gap are never negative, so the block never
                            // starts left of the day's offset.
                            var offsetX = Math.Max(offset, offset + columnOffsets[columnIndex] + columnMarginRelativeToContainer);
                            var width_ = Math.Max(0, width - columnMarginRelativeToContainer);
                            itemSlot.Item.ArrangeRect = new Rect(
                                offsetX,
                                arrangeRect.Y,
                                width_,
                                height);

                            var container = GetContainerForItem(itemSlot.Item.Id);

                            double topOffsetRatio = 1;
                            double heightRatio = 1;

                            // When the real time span is shorter than the arrange span, the status
                            // indicator covers only the real part. With an arrange span 9:00–10:00
                            // and a real span 9:30–9:45, heightRatio is 15/60 = 0.25 and
                            // topOffsetRatio is 1 / (60/30) = 0.5.
                            if (itemSlot.Item.TimeSpan.Interval < itemSlot.Item.ArrangeTimeSpan.Interval)
                            {
                                DebugHelper.Assert(itemSlot.Item.TimeSpan.Start >= itemSlot.Item.ArrangeTimeSpan.Start,
                                    "The time only span should be after the arrange time span");

                                var lengthRatio = 1 / ((double)itemSlot.Item.ArrangeTimeSpan.Interval.Ticks / itemSlot.Item.TimeSpan.Interval.Ticks);

                                topOffsetRatio = 1 / (itemSlot.Item.ArrangeTimeSpan.Interval.Ticks / ((double)itemSlot.Item.TimeSpan.Start.Ticks - itemSlot.Item.ArrangeTimeSpan.Start.Ticks));

                                heightRatio = lengthRatio;
                            }

                            container.StatusIndicatorTopOffsetRatio = topOffsetRatio;
                            container.StatusIndicatorHeightRatio = heightRatio;

                            // The container is prepared for this segment before being measured at
                            // the computed size, so the size it reports reflects the new content.
                            PrepareContainerForSegment(container, itemSlot.Item);
                            container.Measure(itemSlot.Item.ArrangeRect.Size);
                        }
                    }
                }
            }
        }

        ItemsCount = itemsCount;

        // The panel takes all the space it is offered, whatever the blocks need.
        return availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (var occurrenceSegment in occurrenceSegmentsForArrange)
        {
            // A segment whose container cannot be found is skipped, not arranged.
            if (TryFindOccurrenceContainerForSegment(occurrenceSegment,
                    out var container))
            {
                container.Arrange(occurrenceSegment.ArrangeRect);
            }
        }

        return finalSize;
    }

    protected override IEnumerable<OccurrenceSegment> GetOccurrenceSegments(Occurrence occurrence)
    {
        // Searches every day of the last measured map, so an occurrence spanning several days
        // yields one segment per day.
        return dayOccurrenceSegments.Values.SelectMany(x => x.Where(a => a.Occurrence == occurrence));
    }

    public override DateTimeSpan GetResizedOccurrenceSpan(Occurrence occurrence, TimeBoundary boundary,
        DateTimeSpan slotSpan)
    {
        // Start moves the start to the slot's start and End moves the end to the slot's end; any
        // other value is treated as End.
        switch (boundary)
        {
            case TimeBoundary.Start:
            {
                // The new start is capped one tick before the current end. With an end at 10:00
                // and a slot from 10:30, the start becomes 10:00 minus one tick, so the span never
                // becomes empty or inverted.
                var maxTicks = Math.Min(occurrence.TimeSpan.End.Ticks - 1, slotSpan.Start.Ticks);
                var maxStart = new DateTime(maxTicks);
                return new DateTimeSpan(maxStart, occurrence.TimeSpan.End);
            }
            case TimeBoundary.End:
            default:
            {
                // The new end is kept at least one tick after the current start, mirroring the
                // Start case.
                var minTicks = Math.Max(occurrence.TimeSpan.Start.Ticks + 1, slotSpan.End.Ticks);
                var minEnd = new DateTime(minTicks);
                return new DateTimeSpan(occurrence.TimeSpan.Start, minEnd);
            }
        }
    }

    /// <summary>
    /// Runs the same mapping and arranging as measure on a copy of the current occurrences plus the
    /// candidate, without touching the panel's state. It returns true only if the candidate
    /// receives a slot, so a candidate outside the visible area or dropped by the five-column limit
    /// cannot be added inline.
    /// </summary>
    public override bool CanAddInlineOccurrence(Occurrence inlineOccurrence)
    {
        var result = false;

        if (OccurrenceFilter(inlineOccurrence))
        {
            var visibleAreaStart = DaysViewInternalProperties.GetVisibleAreaStart(this);
            var visibleAreaHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);

            var occurrenceList = new List<Occurrence>(occurrences.Count + 1);
            foreach (var occurrence in occurrences)
            {
                if (OccurrenceFilter(occurrence))
                    occurrenceList.Add(occurrence);
            }
            occurrenceList.Add(inlineOccurrence);

            var map = dayOccurrenceSegmentsMapProvider.GetMap(occurrenceList, visibleAreaStart, visibleAreaHeight);
            foreach (var (_, occurrenceSegments) in map)
            {
                var itemSlotsCollections = occurrenceSlotArranger.Arrange(occurrenceSegments);

                // Flattens clusters into columns and columns into slots to look for the candidate.
                if (itemSlotsCollections.SelectMany(x => x).SelectMany(x => x)
                    .Any(x => x.Item.Occurrence == inlineOccurrence))
                // found the occurrence from the grid
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    protected override void PrepareContainerForSegmentOverride(OccurrenceContainer container, OccurrenceSegment segment)
    {
        // Marks the container as a days-view block and clears both months-view flags, which have
        // no meaning in this layout.
        container.ContainerType = AppointmentsContainerType.DaysView;
        container.MonthsViewIsFirst = false;
        container.MonthsViewIsLast = false;
    }

    /// <summary>
    /// Collects, per day index, the list of arranged clusters of that day. It must be created with
    /// new SegmentClusters() so the constructor allocates the list; a default value would leave it
    /// null.
    /// </summary>
    private struct SegmentClusters
    {
        private List<List<IReadOnlyList<ItemSlotCollection>>> daySegmentClusters;

        public SegmentClusters()
        {
            daySegmentClusters = new List<List<IReadOnlyList<ItemSlotCollection>>>(10);
        }

        public void Add(int dayIndex, IReadOnlyList<ItemSlotCollection> itemSlotsCollection)
        {
            // Grows the outer list with empty day entries, so skipped day indices still exist and
            // indexing by day stays valid.
            while (dayIndex >= daySegmentClusters.Count)
                daySegmentClusters.Add(new List<IReadOnlyList<ItemSlotCollection>>(10));

            daySegmentClusters[dayIndex].Add(itemSlotsCollection);
        }

        public IEnumerable<DayViewOccurrenceSegment> GetOccurrenceSegments()
        {
            // Flattens days, clusters, columns and slots into segments, in that order.
            return daySegmentClusters.SelectMany(days => days)
                                                .SelectMany(segmentClusters => segmentClusters)
                                                .SelectMany(itemSlots => itemSlots)
                                                .SelectMany(item => item)
                                                .Select(slot => slot.Item);
        }

        public IEnumerable<IGrouping<int, ItemSlotCollection>> GetItemSlotCollectionsGroupedByDay()
        {
            // Yields one group for each index up to the highest day added, including empty ones,
            // in day order.
            for (int i = 0; i < daySegmentClusters.Count; i++)
            {
                yield return new Grouping<int, ItemSlotCollection>(i, daySegmentClusters[i]
                    .SelectMany(cluster => cluster));
            }
        }

        /// <summary>
        /// Minimal IGrouping wrapper; the values are enumerated lazily from the day's clusters each
        /// time.
        /// </summary>
        private class Grouping<TKey, TElement>(TKey key,
            IEnumerable<TElement> values) : IGrouping<TKey, TElement>
        {
            private readonly IEnumerable<TElement> values = values ?? throw new ArgumentNullException(nameof(values));

            public TKey Key { get; } = key;

            public IEnumerator<TElement> GetEnumerator()
            {
                return values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }

    [DebuggerDisplay("Event: {Item.ToString()}; Span: {ColumnSpan}")]
    private class ItemSlot
    {
        /// <summary>
        /// Number of adjacent columns the item may stretch across, set by PackEvents after all
        /// columns of its cluster are filled.
        /// </summary>
        public int ColumnSpan { get; internal set; }
        public required DayViewOccurrenceSegment Item { get; init; }
    }

    /// <summary>
    /// Read-only view of one cluster: a list of columns, each holding its slots in start order.
    /// </summary>
    private class ItemSlotCollection(IReadOnlyList<IReadOnlyList<ItemSlot>> itemSlots) : IReadOnlyList<IReadOnlyList<ItemSlot>>
    {
        public IReadOnlyList<ItemSlot> this[int index] => itemSlots[index];
        public int Count => itemSlots.Count;

        public IEnumerator<IReadOnlyList<ItemSlot>> GetEnumerator()
        {
            return itemSlots.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    private class ItemSlotArranger
    {
        private const int MaxClusterColumnsCount = 5;

        /// <summary>
        /// Sorts the given list in place, splits it into overlapping clusters and arranges each
        /// cluster into columns, returning clusters in creation order.
        /// </summary>
        public IReadOnlyList<ItemSlotCollection> Arrange(List<DayViewOccurrenceSegment> segments)
        {
            var result = new List<ItemSlotCollection>();

            // Earlier start first; on equal starts the longer occurrence comes first.
            segments.Sort(DayViewOccurrenceSegmentComparer.Instance);
            var segmentClusters = CreateSegmentClusters(segments);

            foreach (var segmentCluster in segmentClusters)
            {
                result.Add(ArrangeCluster(segmentCluster));
            }

            return result;
        }

        /// <summary>
        /// Iterates through the list of SegmentViewInfo presenters. If a presenter has an overlapping timespan with
        /// one or more presenters in a cluster that cluster is expanded to include the presenter.
        /// If the presenter does not intersect with any existing clusters, a new cluster is created.
        /// </summary>
        /// <param name="dayViewOccurrenceSegments"></param>
        /// <returns></returns>
        private IReadOnlyList<SegmentCluster> CreateSegmentClusters(IReadOnlyList<DayViewOccurrenceSegment> dayViewOccurrenceSegments)
        {
            // Greedy single pass: a segment joins the first cluster whose span intersects its
            // occurrence's span. Clusters are never merged, so a segment linking two existing
            // clusters grows only the first.
            var clusters = new List<SegmentCluster>();
            foreach (var segment in dayViewOccurrenceSegments)
            {
                var placed = false;
                foreach (var cluster in clusters)
                {
                    // Try to expand the segment cluster
                    if (cluster.TryPlaceSegment(segment))
                    {
                        placed = true;
                        break;
                    }
                }

                if (!placed)
                {
                    clusters.Add(new SegmentCluster(segment));
                }
            }

            return clusters;
        }

        private ItemSlotCollection ArrangeCluster(IReadOnlyList<DayViewOccurrenceSegment> segments)
        {
            // First fit: an item goes into the first column whose last item does not intersect it.
            // Because items arrive sorted by start, the last item is the one that matters. When
            // all five columns conflict, the item gets no slot and is left out of the layout.
            var columns = new List<List<ItemSlot>>(MaxClusterColumnsCount);

            // Place the items into columns
            foreach (var item in segments)
            {
                var placed = false;
                foreach (var column in columns)
                {
                    if (!column[column.Count - 1]
                            .Item.ArrangeTimeSpan.Intersects(item.ArrangeTimeSpan))
                    {
                        column.Add(new ItemSlot { Item = item });

                        placed = true;
                        break;
                    }
                }

                if (!placed)
                {
                    if (MaxClusterColumnsCount > columns.Count)
                    {
                        columns.Add(new List<ItemSlot>(10) { new() { Item = item } });
                    }
                }
            }

            // Set the column spans
            if (columns.Count > 0)
            {
                PackEvents(columns);
            }

            return new ItemSlotCollection(columns);
        }

        private void PackEvents(List<List<ItemSlot>> columns)
        {
            for (var i = 0; i < columns.Count; i++)
            {
                foreach (var itemSlot in columns[i])
                {
                    // Each slot's span is computed from the columns to its right.
                    itemSlot.ColumnSpan = ExpandEvent(itemSlot.Item, i, columns);
                }
            }
        }

        /// <summary>
        /// Returns the distance to the first column right of the item that holds an intersecting
        /// item, or to the end. With three columns, an item in column 0 that overlaps only
        /// something in column 2 spans 2; with no overlap it spans 3.
        /// </summary>
        private int ExpandEvent(DayViewOccurrenceSegment item, int occurrenceColumnIndex, List<List<ItemSlot>> columns)
        {
            var j = occurrenceColumnIndex + 1;
            for (; j < columns.Count; j++)
            {
                foreach (var itemSlot in columns[j])
                {
                    if (itemSlot.Item.ArrangeTimeSpan.Intersects(item.ArrangeTimeSpan))
                    {
                        return j - occurrenceColumnIndex;
                    }
                }
            }

            return j - occurrenceColumnIndex;
        }

        private class DayViewOccurrenceSegmentComparer : IComparer<DayViewOccurrenceSegment>
        {
            public static readonly DayViewOccurrenceSegmentComparer Instance = new();

            public int Compare(DayViewOccurrenceSegment? x, DayViewOccurrenceSegment? y)
            {
                // Orders by the owning occurrence's times, not the segment's own span.
                var result = x.Occurrence.TimeSpan.Start.CompareTo(y.Occurrence.TimeSpan.Start);
                if (result != 0)
                {
                    return result;
                }

                result = x.Occurrence.TimeSpan.Interval.CompareTo(y.Occurrence.TimeSpan.Interval);

                // The interval comparison is negated, so on equal starts the longer occurrence
                // sorts first.
                return -result;
            }
        }

        /// <summary>
        /// In the abscense of a better name, the cluster has a possibly growing timespan that represents
        /// the addition of all occurrences inside it.
        /// The initial timespan is the span of the first occurrence.
        /// Iself, the cluster is like a timespan with groupable extensions.
        /// </summary>
        private class SegmentCluster : IReadOnlyList<DayViewOccurrenceSegment>
        {
            /// <summary>
            /// The union of the occurrence spans accepted so far; it only ever grows.
            /// </summary>
            private DateTimeSpan span;
            private List<DayViewOccurrenceSegment> segments;

            public SegmentCluster(DayViewOccurrenceSegment segment)
            {
                segments = new List<DayViewOccurrenceSegment>(5);
                segments.Add(segment);
                // The initial span is the segment's own time span, while later checks use each
                // occurrence's full time span.
                span = segment.TimeSpan;
            }

            public bool TryPlaceSegment(DayViewOccurrenceSegment dayViewOccurrenceSegment)
            {
                var result = false;
                var occurrenceTimeSpan = dayViewOccurrenceSegment.Occurrence.TimeSpan;
                // On intersection the span is widened to the union. With a span of 9:00–10:00 and
                // an occurrence of 9:30–11:00, the span becomes 9:00–11:00.
                if (span.Intersects(occurrenceTimeSpan))
                {
                    result = true;
                    if (occurrenceTimeSpan.Start < span.Start || occurrenceTimeSpan.End > span.End)
                    {
                        span = new DateTimeSpan(
                            occurrenceTimeSpan.Start < span.Start ? occurrenceTimeSpan.Start : span.Start,
                            occurrenceTimeSpan.End > span.End ? occurrenceTimeSpan.End : span.End);
                    }

                    segments.Add(dayViewOccurrenceSegment);
                }

                return result;
            }

            public int Count => segments.Count;

            public DayViewOccurrenceSegment this[int index] => segments[index];

            public IEnumerator<DayViewOccurrenceSegment> GetEnumerator()
            {
                return segments.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
