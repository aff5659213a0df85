/*
 * Splits a visible time range into consecutive grid columns, each with a pixel offset and a date
 * period, and maps dates or pixel offsets back to the column holding them. The constructor runs
 * Calculate once from a VisualizationData, filling GridColumnInfos, PixelsPerTick and the overall
 * DateTimePeriod. The lookups then scan that list, relying on the ascending order Calculate gives
 * it. TimePanel uses the date lookup and PixelsPerTick to place elements.
 */
using QuareFen.Diagnostics;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Calendar.Controls.Timeline;

using System;
using System.Collections.Generic;

public class VisualizationInfo
{
    /// <summary>
    /// Calculate appends columns in ascending offset and date order; both lookups depend on that.
    /// </summary>
    public List<GridColumnInfo> GridColumnInfos = [];
    private readonly VisualizationData visualizationData;
    
    public double PixelsPerTick { get; private set; }
    public TimeSpan GridColumnTimeSpan { get; private set; }
    public DateTimePeriod DateTimePeriod { get; private set; }
    public bool UseLayoutRounding { get; private set; }

    public VisualizationInfo(VisualizationData visualizationData)
    {
        this.visualizationData = visualizationData;
        Calculate();
    }

    private void Calculate()
    {
        // The first column starts at PeriodStart as rounded by DateService, which may differ from
        // PeriodStart.
        var currentInterval = visualizationData.DateService.RoundDateInterval(visualizationData.PeriodStart, true);
        // Stays MaxValue if no column is built, and then becomes the end of DateTimePeriod.
        var nextInterval = DateTime.MaxValue;

        UseLayoutRounding = visualizationData.UseLayoutRounding;
        GridColumnTimeSpan = visualizationData.GridColumnTimeSpan;
        // GridColumnWidth divided by the span's ticks, times ScaleFactor; e.g. 30 pixels per hour
        // (36,000,000,000 ticks) at scale 1 gives about 8.3e-10.
        PixelsPerTick = CalculatePixelsPerTick(visualizationData.GridColumnWidth, visualizationData.GridColumnTimeSpan.Ticks) * visualizationData.ScaleFactor;

        // One column per GridCellWidth step while the offset is below TotalWidth; e.g. width 100
        // and step 30 give offsets 0, 30, 60, 90, four columns.
        for (double i = 0; i < visualizationData.TotalWidth; i += visualizationData.GridCellWidth)
        {
            nextInterval = currentInterval + visualizationData.GridColumnTimeSpan;
            // The end is one tick before the next span, so neighbouring columns never share an
            // instant.
            var dateTimePeriod = new DateTimePeriod(currentInterval, nextInterval.AddTicks(-1));
            GridColumnInfos.Add(new GridColumnInfo
            {
                Offset = i,
                DateTimePeriod = dateTimePeriod,
            });
            // The next start comes from DateService, not nextInterval, so it can skip ahead; the
            // assert only requires it to fall after this column's end.
            currentInterval = visualizationData.DateService.GetValueAtNextInterval(currentInterval);
            DebugHelper.AssertWithoutMessage(currentInterval.Ticks > dateTimePeriod.End.Ticks);
        }

        // Runs from the unrounded PeriodStart to one tick past the last column's end.
        DateTimePeriod = new DateTimePeriod(visualizationData.PeriodStart, nextInterval);
    }

    private double CalculatePixelsPerTick(double size, long ticks)
    {
        var result = size / ticks;
        // A zero span divides to infinity or NaN; both become 0.
        if (double.IsInfinity(result) || double.IsNaN(result))
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// With no columns the answer is BeforeVisiblePeriod. Between the first start and last end it
    /// returns the column containing dateTime; if none does, gridColumnInfo is null while the
    /// result is still InsideVisiblePeriod, and SingleOrDefault throws if two match.
    /// </summary>
    public GridColumnPosition FindContainingGridColumn(DateTime dateTime, out GridColumnInfo gridColumnInfo)
    {
        GridColumnPosition result = GridColumnPosition.BeforeVisiblePeriod;
        gridColumnInfo = null;
        if (GridColumnInfos.Any())
        {
            if (dateTime < GridColumnInfos.First().DateTimePeriod.Start)
            {
                result = GridColumnPosition.BeforeVisiblePeriod;
            }
            else if (dateTime > GridColumnInfos.Last().DateTimePeriod.End)
            {
                result = GridColumnPosition.AfterVisiblePeriod;
            }
            else
            {
                gridColumnInfo = GridColumnInfos.SingleOrDefault(info => info.DateTimePeriod.Contains(dateTime));
                result = GridColumnPosition.InsideVisiblePeriod;
            }
        }
        return result;
    }

    /// <summary>
    /// Pixel counterpart of the date lookup, except that no columns yields AfterVisiblePeriod.
    /// Offsets up to and including TotalWidth count as inside; a linear scan picks the column at or
    /// before the offset whose successor starts after it, the last column reaching TotalWidth.
    /// </summary>
    public GridColumnPosition FindContainingGridColumn(double offset, out GridColumnInfo gridColumnInfo)
    {
        GridColumnPosition result = GridColumnPosition.AfterVisiblePeriod;
        gridColumnInfo = null;
        if (GridColumnInfos.Count > 0)
        {
            if (offset < GridColumnInfos.First().Offset)
            {
                result = GridColumnPosition.BeforeVisiblePeriod;
            }
            else if (offset > visualizationData.TotalWidth)
            {
                result = GridColumnPosition.AfterVisiblePeriod;
            }
            else
            {
                result = GridColumnPosition.InsideVisiblePeriod;
                for (int i = 0; i < GridColumnInfos.Count; i++)
                {
                    if (offset >= GridColumnInfos[i].Offset)
                    {
                        if (i < GridColumnInfos.Count - 1 && offset < GridColumnInfos[i + 1].Offset ||
                            i == GridColumnInfos.Count - 1 && offset <= visualizationData.TotalWidth)
                        {
                            gridColumnInfo = GridColumnInfos[i];
                            break;
                        }
                    }
                }
                DebugHelper.Assert(gridColumnInfo != null, "there should be grid column found");
            }
        }

        return result;
    }

}

/// <summary>
/// One column: its left pixel offset and the inclusive date period it covers.
/// </summary>
public class GridColumnInfo
{
    public DateTimePeriod DateTimePeriod { get; init; }
    public double Offset { get; init; }
}

/// <summary>
/// A child container paired with the column it was assigned to.
/// </summary>
public struct ArrangeInfo
{
    public FrameworkElement Control;
    public GridColumnInfo GridColumnInfo;
}

/// <summary>
/// None is the default value; neither FindContainingGridColumn returns it, and CalculateArrangeRect
/// throws on it.
/// </summary>
public enum GridColumnPosition
{
    None,
    InsideVisiblePeriod,
    BeforeVisiblePeriod,
    AfterVisiblePeriod,
}
