/*
 * Maps the vertical scroll position of a days view onto one day's time range and converts between
 * content coordinates and viewport coordinates. Calculate must run first: it clamps the scroll
 * offset, stores that offset in DIPs along with its pixel-snapped form, and collects the time-grid
 * rows that overlap the visible area. IsVisible, Transform, GetTimeSpanAtPosition and
 * GetArrangeRect then read the stored offset, so they reflect the most recent Calculate call.
 * Layout calculations are fetched from the factories on every call.
 */
using QuareFen;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView;
using OfficeSuite.Framework.Wpf;
using System;
using System.Collections.Generic;
using QuareFen.Diagnostics;
using System.Windows;

#nullable enable

class DaysViewViewport : ITimeSpanHitTest, IArrangeRectProvider
{
    private readonly DevicePixelSnap devicePixelSnap;
    private readonly ITimeSpanHitTest timeSpanHitTest;
    private readonly IDaysViewTimeGrid daysViewTimeGrid;
    private readonly Func<ILayoutCalculations> horizontalLayoutCalculationsFactory;
    private readonly Func<IDaysViewCellsCalculations> verticalLayoutCalculationsFactory;

    private double scrollOffsetPixelSnapped;
    private double scrollOffsetInDIPs;
    private double visibleAreaHeightInDIPs;

    public DaysViewViewport(
        DevicePixelSnap devicePixelSnap,
        ITimeSpanHitTest timeSpanHitTest,
        IDaysViewTimeGrid daysViewTimeGrid,
        Func<ILayoutCalculations> horizontalLayoutCalculationsFactory,
        Func<IDaysViewCellsCalculations> verticalLayoutCalculationsFactory)
    {
        this.devicePixelSnap = devicePixelSnap;
        this.timeSpanHitTest = timeSpanHitTest;
        this.daysViewTimeGrid = daysViewTimeGrid;
        this.horizontalLayoutCalculationsFactory = horizontalLayoutCalculationsFactory;
        this.verticalLayoutCalculationsFactory = verticalLayoutCalculationsFactory;
    }

    public ViewPortResult Calculate(TimeSpan scrollOffset, double visibleAreaHeight)
    {
        visibleAreaHeightInDIPs = visibleAreaHeight;
        var verticalLayoutCalculations = verticalLayoutCalculationsFactory();

        // Converts the visible height to ticks and clamps it to 0..TimeOnly.MaxValue.Ticks so the
        // TimeOnly constructor gets a valid value; a height worth more than a day becomes a whole
        // day.
        var visibleAreaHeightTicks = new TimeOnly(Math.Max(0L, Math.Min(TimeOnly.MaxValue.Ticks, (long)(verticalLayoutCalculations.TicksPerPixel * visibleAreaHeight))));

        // Caps the offset at MaxValue minus the visible height so the window never runs past the
        // end of the day; a negative scroll offset clamps to zero.
        var visibleAreaOffset = new TimeOnly(Math.Max(0L, Math.Min(TimeOnly.MaxValue.Ticks, Math.Min(scrollOffset.Ticks, TimeOnly.MaxValue.Ticks - visibleAreaHeightTicks.Ticks))));
        // Derived from the clamped offset rather than the raw argument, so later transforms
        // respect the same limits.
        scrollOffsetInDIPs = visibleAreaOffset.Ticks / verticalLayoutCalculations.TicksPerPixel;
        scrollOffsetPixelSnapped = devicePixelSnap.SnapValue(scrollOffsetInDIPs);

        DebugHelper.AssertWithoutMessage(Math.Abs(devicePixelSnap.SnapValue(visibleAreaHeight) - visibleAreaHeight) < 0.001);

        // Only a capacity estimate; the list still grows if more rows qualify.
        var rows = new List<TimeLineRow>((int)Math.Floor(visibleAreaHeight / verticalLayoutCalculations.RowHeight) + 1);

        for (var i = 0; i < daysViewTimeGrid.CellsPerDay; i++)
        {
            var rowOffset = verticalLayoutCalculations.GetOffset(i);

            // Keeps a row if any part of it overlaps the window. Example: RowHeight 20, snapped
            // scroll 100, height 300: a row at 85 is kept because 85-100+20 = 5 > 0, while a row
            // at 400 is excluded because 400-100-300 = 0 is not < 0.
            if (rowOffset - scrollOffsetPixelSnapped + verticalLayoutCalculations.RowHeight > 0 && rowOffset - scrollOffsetPixelSnapped - visibleAreaHeight < 0)
            {
                // The offset is measured from the viewport top using the snapped scroll, so rows
                // line up with device pixels.
                var row = new TimeLineRow { Time = daysViewTimeGrid.GetTimeOffsetFromDayStart(i), Offset = rowOffset - scrollOffsetPixelSnapped };
                rows.Add(row);
            }
        }

        return new ViewPortResult(rows, visibleAreaOffset, visibleAreaHeightTicks);
    }

    public bool IsVisible(double offset)
    {
        // Uses tolerant comparisons, so an offset at either edge counts as visible.
        return offset.GreaterThanOrClose(scrollOffsetInDIPs) && offset.LessThanOrClose(scrollOffsetInDIPs + visibleAreaHeightInDIPs);
    }

    public double Transform(double offset)
    {
        // Uses the unsnapped offset; callers snap the result themselves, as GetArrangeRect does.
        return offset - scrollOffsetInDIPs;
    }

    public DateTimeSpan GetTimeSpanAtPosition(Point position)
    {
        // Shifts the viewport point into content coordinates before delegating to the wrapped hit
        // test.
        return timeSpanHitTest.GetTimeSpanAtPosition(new Point(position.X, position.Y + scrollOffsetInDIPs));
    }

    public Rect GetArrangeRect(DateTimeSpan timeSpan)
    {
        DebugHelper.Assert(!timeSpan.IsMultiDay, "We can create arrange rect only for timespan in single day. To use it for multiday timespans, you must split the multiday timespan in single day timespans and call this method multiple times");
        var horizontalLayoutCalculations = horizontalLayoutCalculationsFactory();
        var verticalLayoutCalculations = verticalLayoutCalculationsFactory();

        Rect result = default;
        var dayIndex = daysViewTimeGrid.GetDayIndex(timeSpan.Start);
        var x = horizontalLayoutCalculations.GetOffset(dayIndex);
        var width = horizontalLayoutCalculations.GetLength(dayIndex);
        // Only Y and height are snapped; X and width are used as the horizontal calculations
        // return them.
        var timeOffsetFromDayStart = GetOffset(timeSpan.Start.TimeOfDay, verticalLayoutCalculations);
        var timeSpanLength = GetOffset(timeSpan.Interval, verticalLayoutCalculations);

        result.X = x;
        result.Y = devicePixelSnap.SnapValue(Transform(timeOffsetFromDayStart));
        result.Width = width;
        result.Height = devicePixelSnap.SnapValue(timeSpanLength);

        return result;
    }

    private double GetOffset(TimeSpan time, IDaysViewCellsCalculations daysViewCellsCalculations)
    {
        // Divides integer ticks by a double with no clamping, so times outside the visible window
        // give offsets outside it.
        return time.Ticks / daysViewCellsCalculations.TicksPerPixel;
    }
    
    /// <summary>
    /// VisibleAreaHeight holds a duration stored as a TimeOnly tick count, not a time of day.
    /// </summary>
    public record struct ViewPortResult(IReadOnlyList<TimeLineRow> Rows, TimeOnly VisibleAreaStart, TimeOnly VisibleAreaHeight);
}
