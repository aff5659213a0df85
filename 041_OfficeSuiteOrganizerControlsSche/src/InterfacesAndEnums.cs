/*
 * Declares the internal contracts the schedule view's parts share. They cover sources of the
 * selected items and selected period, a days-view time grid of days and cells, per-day slot
 * counts, and per-index layout lengths and offsets. Also included are months-view lookups from
 * week and day indexes to dates and spans, and hit tests that map a point to a time span or panel.
 * Each interface fixes only the members a role must supply.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal interface ISelectedItemsSource
{
    ICollection<Occurrence> SelectedItems { get; }
}

internal interface ISelectedPeriodSource
{
    DateTimeSpan SelectedPeriod { get; }
}

internal interface IDaysViewTimeGrid
{
    /// <summary>
    /// CellsPerHour and CellTimeSpan describe the same grid size from two sides. For example, 2
    /// cells per hour goes with 30-minute cells.
    /// </summary>
    int CellsPerHour { get; }

    int CellsPerDay { get; }

    TimeSpan CellTimeSpan { get; }

    int GetDayIndex(DateTime date);

    IReadOnlyList<Day> Days { get; }

    TimeSpan GetTimeOffsetFromDayStart(int index);

    DateTimeSpan GetCellDateTimeSpan(Day day, int cellIndex);

    DateTimeSpan ExpandToMinTimeInterval(DateTimeSpan timeOnlyPeriod);
}

internal interface ISlotCountProvider
{
    int GetSlotsCount(int weekIndex, int dayIndex);
}

internal interface ILayoutCalculations
{
    /// <summary>
    /// GetLength and GetOffset both take an item index. VerticalLinesPanel uses GetLength from its
    /// horizontal calculations as each line's x position.
    /// </summary>
    double GetLength(int index);

    double GetOffset(int index);
}

internal interface IDaysViewCellsCalculations : ILayoutCalculations
{
    /// <summary>
    /// Converts between pixel distances and DateTime ticks along the days view's time axis.
    /// </summary>
    double TicksPerPixel { get; }

    double RowHeight { get; }
}

internal interface IMonthsViewTimeService
{
    public DateOnly GetDate(int weekIndex, int dayIndex);

    public DateTimeSpan GetDayTimeSpan(int weekIndex, int dayIndex);

    public DateTimeSpan GetRowTimeSpan(int weekIndex);

    public DateTimeSpan CalculateTimeSpan(int weekIndex, int startDayIndex, int endDayIndex);

    /// <summary>
    /// Checks whether a time span falls within the given row of the months view.
    /// </summary>
    public bool IsVisible(int rowIndex, DateTimeSpan dateTimeSpan);
}

internal interface ITimeSpanHitTest
{
    DateTimeSpan GetTimeSpanAtPosition(Point position);
}

internal interface IHighlightTargetsProvider
{
    IReadOnlyList<DateTimeSpan> GetTargets();
}

internal interface IArrangeRectProvider
{
    Rect GetArrangeRect(DateTimeSpan timeSpan);
}

internal interface ITimePanelHitTest
{
    /// <summary>
    /// Takes a position getter with the same shape as MouseEventArgs.GetPosition, so the
    /// implementation chooses which element the point is relative to.
    /// </summary>
    TimePanel GetPanel(Func<IInputElement, Point> getPosition);
}
