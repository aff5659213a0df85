/*
 * Lays out the timeline's header labels: an hour label for each grid column, sitting near the
 * bottom, and a day label at the top for each column that starts at the workday start. Each
 * measure pass pools the existing label controls by their date and passes the pools to the reuse
 * routine with key and prepare callbacks. It then records control/column pairs in arrangeInfos,
 * which ArrangeOverride reads to place the labels. Day labels step down from long to short to
 * shortest date text when wider than the spacing between day columns. The level chosen carries
 * over to later labels within the same pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class TimeIndicatorsPanel : TimePanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            VisualizationInfo visualizationInfo = Owner.VisualizationInfo;

            // Each pass starts again from the full date text, because during a pass the level only
            // goes up.
            currentDayIndicatorCompressionLevel = 0;

            if (visualizationInfo != null)
            {
                arrangeInfos = new List<ArrangeInfo>();

                ReusableContainerManager<DateTime, HourIndicator> reusableHourIndicators = new ReusableContainerManager<DateTime, HourIndicator>();
                ReusableContainerManager<DateTime, DayIndicator> reusableDayIndicators = new ReusableContainerManager<DateTime, DayIndicator>();

                List<GridColumnInfo> gridColumnInfos = visualizationInfo.GridColumnInfos;
                // Day labels only go to columns that begin at the workday start, so there is one
                // per day.
                List<GridColumnInfo> date2columnInfos = visualizationInfo.GridColumnInfos.Where(ci => ci.DateTimePeriod.Start.TimeOfDay == Owner.DateService.WorkdayStart).ToList();

                // Width available to a day label is the distance between the first two day
                // columns, for example offsets 0 and 240 give 240. With fewer than two day columns
                // it stays infinite and no day label is ever compressed.
                gridColumnInfoWidth = double.PositiveInfinity;
                if (date2columnInfos.Count > 1)
                {
                    gridColumnInfoWidth = date2columnInfos[1].Offset - date2columnInfos[0].Offset;
                }


                // Existing children are pooled under the DateTime of their data context, so a
                // column with the same start can take back its old control.
                foreach (object child in InternalChildren)
                {
                    if (child is HourIndicator hourIndicator)
                    {
                        TimeIndicatorDataContext dataContext = (TimeIndicatorDataContext)hourIndicator.DataContext;
                        reusableHourIndicators.Add(dataContext.DateTime, hourIndicator);
                    }
                    else if (child is DayIndicator dayIndicator)
                    {
                        TimeIndicatorDataContext dataContext = (TimeIndicatorDataContext)dayIndicator.DataContext;
                        // Existing day labels are compressed before pooling, which raises the
                        // shared level before any day label is prepared for a column.
                        TryCompressDayIndicator(dayIndicator, availableSize);
                        reusableDayIndicators.Add(dataContext.DateTime, dayIndicator);
                    }
                }

                // Recreated each pass so ArrangeOverride sees only this pass's leftover controls.
                unusedContainers = new List<FrameworkElement>();
                ReuseContainersForGridColumnInfos(
                    gridColumnInfos, 
                    reusableHourIndicators, 
                    availableSize, 
                    HourIndicatorKeyProvider, 
                    PrepareHourIndicator);

                // Hour labels go first, then day labels, each drawing only on its own pool.
                ReuseContainersForGridColumnInfos(
                    date2columnInfos,
                    reusableDayIndicators,
                    availableSize,
                    DayIndicatorKeyProvider,
                    PrepareDayIndicator);
            }

            return availableSize;
        }

        /// <summary>
        /// Shared across all day labels in one pass and kept in the range 0 to 2, which picks the
        /// long, short or shortest date text.
        /// </summary>
        int currentDayIndicatorCompressionLevel = 0;
        private double gridColumnInfoWidth = double.PositiveInfinity;

        /// <summary>
        /// Re-measures the label at rising levels until it fits gridColumnInfoWidth or the shortest
        /// text has been tried. The do-while measures at least once, even when the label already
        /// fits.
        /// </summary>
        private void TryCompressDayIndicator(DayIndicator child, Size availableSize)
        {
            Size desiredSize;

            do
            {
                child.InvalidateMeasure();

                var dataContext = (TimeIndicatorDataContext)child.DataContext;
                TimeIndicatorDataContext newDataContext = GetDayIndicatorDataContext(dataContext.DateTime, currentDayIndicatorCompressionLevel);
                child.DataContext = newDataContext;
                child.Measure(availableSize);
                // Incremented after each measure, so on exit it is one past the level last used.
                currentDayIndicatorCompressionLevel++;
                desiredSize = child.DesiredSize;

            } while (desiredSize.Width > gridColumnInfoWidth && currentDayIndicatorCompressionLevel < 3);
            // Steps back to the level actually applied. Example: a label is 300 wide at level 0
            // and the column is 240, so level becomes 1; the short text is 200 wide, so the loop
            // exits at 2 and this sets it back to 1. Later labels start at level 1.
            currentDayIndicatorCompressionLevel--;
        }

        private void MeasureContainers<T>(IEnumerable<GridColumnInfo> gridColumnInfos, ReusableContainerManager<string, T> reusableContainerManager, Size availableSize, Func<DateTime, string> formatter) where T : Control, new()
        {
            List<GridColumnInfo> columnsWithoutContainers = new List<GridColumnInfo>();
            foreach (GridColumnInfo gridColumnInfo in gridColumnInfos)
            {
                string key = formatter(gridColumnInfo.DateTimePeriod.Start);
                if (reusableContainerManager.TryTakeContainer(key, out T control))
                {
                    arrangeInfos.Add(new ArrangeInfo { Control = control, GridColumnInfo = gridColumnInfo });
                }
                else
                {
                    columnsWithoutContainers ??= new List<GridColumnInfo>();
                    columnsWithoutContainers.Add(gridColumnInfo);
                }
            }

            foreach (GridColumnInfo columnInfo in columnsWithoutContainers)
            {
                if (reusableContainerManager.TryTakeNext(out T control) == false)
                {
                    control = new T();
                    InternalChildren.Add(control);
                }
                control.DataContext = formatter(columnInfo.DateTimePeriod.Start);
                control.Measure(availableSize);

                arrangeInfos.Add(new ArrangeInfo { Control = control, GridColumnInfo = columnInfo });
            }

            unusedContainers.AddRange(reusableContainerManager.Values);
        }

        /// <summary>
        /// Returns the same DateTime that pooled children were stored under, so a column finds the
        /// control that last showed its start time.
        /// </summary>
        private DateTime HourIndicatorKeyProvider(GridColumnInfo gridColumnInfo)
        {
            return gridColumnInfo.DateTimePeriod.Start;
        }

        private DateTime DayIndicatorKeyProvider(GridColumnInfo gridColumnInfo)
        {
            return gridColumnInfo.DateTimePeriod.Start;
        }

        private void PrepareHourIndicator(HourIndicator hourIndicator, Size availableSize, GridColumnInfo columnInfo)
        {
            hourIndicator.DataContext = GetHourIndicatorDataContext(columnInfo.DateTimePeriod.Start);
            hourIndicator.Measure(availableSize);
        }

        private void PrepareDayIndicator(DayIndicator dayIndicator, Size availableSize, GridColumnInfo columnInfo)
        {
            // Starts from the level already reached in this pass, so all day labels after a
            // compressed one use text at least that short.
            TimeIndicatorDataContext newDataContext = GetDayIndicatorDataContext(columnInfo.DateTimePeriod.Start, currentDayIndicatorCompressionLevel);
            dayIndicator.DataContext = newDataContext;
            dayIndicator.Measure(availableSize);
            // Only compresses further below level 2, because 2 is already the shortest text.
            if (dayIndicator.DesiredSize.Width > gridColumnInfoWidth && newDataContext.CompressionLevel < 2)
            {
                TryCompressDayIndicator(dayIndicator, availableSize);
            }
        }

        private TimeIndicatorDataContext GetHourIndicatorDataContext(DateTime startTime)
        {
            string remainingText = this.Owner.FormatHour(startTime);
            return new TimeIndicatorDataContext(startTime, remainingText, 0);
        }

        private TimeIndicatorDataContext GetDayIndicatorDataContext(DateTime startTime, int compressionLevel)
        {
            string remainingText;
            // A level of 0 or below gives the long date, 1 the short date, and anything higher the
            // shortest date.
            if (compressionLevel <= 0)
            {
                remainingText = this.Owner.FormatDateLong(startTime);
            }
            else if (compressionLevel == 1)
            {
                remainingText = this.Owner.FormatDateShort(startTime);
            }
            else
            {
                remainingText = this.Owner.FormatDateShortest(startTime);
            }

            return new TimeIndicatorDataContext(startTime, remainingText, compressionLevel);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (arrangeInfos != null)
            {
                // Leftover controls stay children and are arranged into an empty rectangle, which
                // keeps them from taking up space.
                foreach (FrameworkElement frameworkElement in unusedContainers)
                {
                    frameworkElement.Arrange(new Rect());
                }

                foreach (ArrangeInfo arrangeInfo in arrangeInfos)
                {
                    if (arrangeInfo.Control is DayIndicator)
                    {
                        // Day labels are placed at the top edge, starting at their column's
                        // offset, at their desired size.
                        arrangeInfo.Control.Arrange(new Rect(arrangeInfo.GridColumnInfo.Offset, 0, arrangeInfo.Control.DesiredSize.Width, arrangeInfo.Control.DesiredSize.Height));
                    }
                    else
                    {
                        // Hour labels sit with their bottom edge 6 above the panel's bottom.
                        // Example: a height of 40 and a label 14 high give a top of 40 - 6 - 14 =
                        // 20.
                        arrangeInfo.Control.Arrange(new Rect(arrangeInfo.GridColumnInfo.Offset, finalSize.Height - 6 - arrangeInfo.Control.DesiredSize.Height, arrangeInfo.Control.DesiredSize.Width, arrangeInfo.Control.DesiredSize.Height));
                    }
                }
            }

            return finalSize;
        }
    }
}
