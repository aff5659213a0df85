/*
 * Builds one day cell per slot of the months grid, then sizes and places those cells as a panel.
 * Each measure pass rebuilds the day items from the time service and lets the container generator
 * create or reuse containers in Children. It then measures the containers week by week and records
 * each one's week and day index. The arrange pass places containers from those records using the
 * shared horizontal and vertical layout calculations, so arrange depends on a preceding measure.
 * Selection flags are set when items are built and refreshed on existing containers whenever the
 * selected period or selection visibility changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;
using static QuareFen.Diagnostics.DebugHelper;
using System.Windows.Controls;
using System.Windows;


namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewItems : ScheduleViewPanel
    {
        private readonly ItemContainerGenerator<MonthsViewDayItem, MonthsViewDayItemContainer> itemContainerGenerator;
        private readonly IMonthsViewTimeService monthsViewTimeService;

        /// <summary>
        /// Found lazily on first access by walking up to the enclosing MonthsViewPanel, then cached
        /// in monthsView.
        /// </summary>
        public MonthsViewPanel MonthsView
            => monthsView ??= this.FindParent<MonthsViewPanel>();

        /// <summary>
        /// Rebuilt in every measure pass and read by ArrangeOverride, with one entry per day
        /// container in week-major order.
        /// </summary>
        private List<MonthsViewItems.ArrangeInfo> arrangeInfos = new List<ArrangeInfo>();

        List<MonthsViewDayItem>? items;
        MonthsViewPanel? monthsView;

        private IEnumerable<MonthsViewDayItemContainer> Containers => Children.OfType<MonthsViewDayItemContainer>();

        /// <summary>
        /// Grid coordinates of one container, captured during measure so arrange can place it
        /// without recomputing its position.
        /// </summary>
        private struct ArrangeInfo
        {
            public int DayIndex { get; set; }
            public int WeekIndex { get; set; }
            public required FrameworkElement Container { get; set; }
        }

        public MonthsViewItems(IMonthsViewTimeService monthsViewTimeService)
        {
            this.itemContainerGenerator = new ItemContainerGenerator<MonthsViewDayItem, MonthsViewDayItemContainer>(this);
            this.monthsViewTimeService = monthsViewTimeService;
        }

        protected override void OnFirstMeasure()
        {
            // Both events go to the same handler, which only recomputes IsSelected on the current
            // containers.
            this.ScheduleView.SelectedPeriodChanged += this.ScheduleView_SelectedPeriodChanged;
            this.MonthsView.IsSelectionVisibleChanged += this.ScheduleView_SelectedPeriodChanged;
            base.OnFirstMeasure();
        }

        private void ScheduleView_SelectedPeriodChanged(object? sender, EventArgs e)
        {
            foreach (var container in Containers)
            {
                var item = (MonthsViewDayItem)container.DataContext;
                item.IsSelected = IsSlotSelected(item.Date);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            double totalHeight = 0;
            double maxWidth = 0;

            int totalDays = MonthsViewInternalProperties.GetTotalDays(this);
            int weeksCount = MonthsViewInternalProperties.GetWeeksCount(this);
            int daysPerWeek = TimePanelProperties.GetColumnsCount(this);

            GenerateItems(weeksCount, daysPerWeek);

            itemContainerGenerator.GenerateContainersForItems(items!);

            // The grid must be exactly weeksCount × daysPerWeek, so both the item list and the
            // children are expected to match the total day count.
            AssertWithoutMessage(items!.Count == totalDays);
            AssertWithoutMessage(Children.Count == totalDays);

            arrangeInfos.Clear();

            for (int iWeek = 0; iWeek < weeksCount; iWeek++)
            {
                double weekWidth = 0;
                double weekHeight = 0;

                for (int iDay = 0; iDay < daysPerWeek; iDay++)
                {
                    // Items are stored week-major: with 7 days per week, week 2 day 3 is index 17.
                    int index = iWeek * daysPerWeek + iDay;
                    var item = items![index];

                    var container = itemContainerGenerator.GetContainerForItem(item)!;
                    arrangeInfos.Add(new ArrangeInfo { Container = container, DayIndex = iDay, WeekIndex = iWeek });
                    // Each cell is offered the whole available size; the result only feeds the
                    // desired-size totals, because arrange sizes cells from the layout
                    // calculations.
                    container.Measure(new Size(availableSize.Width, availableSize.Height));

                    weekWidth += container.DesiredSize.Width;
                    weekHeight = Math.Max(weekHeight, container.DesiredSize.Height);
                }

                totalHeight += weekHeight;
                maxWidth = Math.Max(maxWidth, weekWidth);
            }

            // Desired width is the widest week's summed cell widths, and desired height adds up
            // each week's tallest cell, so weeks of heights 20, 25 and 20 give 65.
            return new Size(maxWidth, totalHeight);
        }

        private void GenerateItems(int weeksCount, int daysPerWeek)
        {
            items = new List<MonthsViewDayItem>();
            // Starts at -1, which no month number matches, so the first generated day is always
            // flagged as the first visible day of its month. After that, the flag is set only
            // where the month differs from the previous cell, for example Feb 1 after Jan 31.
            int month = -1;

            for (int iWeek = 0; iWeek < weeksCount; iWeek++)
            {
                for (int iDay = 0; iDay < daysPerWeek; iDay++)
                {
                    var date = monthsViewTimeService.GetDate(iWeek, iDay);
                    var item = new MonthsViewDayItem
                    {
                        Date = date,
                        IsFirstVisibleDayOfMonth = date.Month != month,
                        IsSelected = IsSlotSelected(date),
                    };
                    month = date.Month;
                    items.Add(item);
                }
            }
        }

        private bool IsSlotSelected(DateOnly slot)
        {
            bool result = false;


            // A day shows as selected only when selection is visible on this panel and the
            // selected period spans at least one whole day; shorter periods leave every day
            // unselected.
            if (TimePanelProperties.GetIsSelectionVisible(this))
            {
                if (ScheduleView.SelectedPeriod.Interval.Ticks >= TimeSpan.TicksPerDay)
                {
                    // The span starts at midnight of the selected start date, so a period
                    // beginning mid-day still marks its first day; each slot is tested by its own
                    // midnight.
                    DateTimeSpan selectedPeriod = new DateTimeSpan(ScheduleView.SelectedPeriod.Start.Date, ScheduleView.SelectedPeriod.End);
                    result = selectedPeriod.ContainsStart(slot.ToDateTime(TimeOnly.MinValue));
                }
            }

            return result;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var horizontalLayout = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
            var verticalLayout = ScheduleViewProperties.GetVerticalLayoutCalculations(this);

            // Position and size come from the layout calculations by day and week index, not from
            // the containers' desired sizes.
            foreach (var arrangeInfo in arrangeInfos)
            {
                double height = verticalLayout.GetLength(arrangeInfo.WeekIndex);
                double width = horizontalLayout.GetLength(arrangeInfo.DayIndex);

                arrangeInfo.Container.Arrange(new Rect(
                    horizontalLayout.GetOffset(arrangeInfo.DayIndex),
                    verticalLayout.GetOffset(arrangeInfo.WeekIndex),
                    width,
                    height));
            }
            return finalSize;
        }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            if (container is MonthsViewDayItemContainer monthDayItemContainer)
            {
                // The selection handler reads the item back from this DataContext.
                monthDayItemContainer.DataContext = item;
            }
        }

        internal override void RecycleContainer(UIElement container)
        {
            if (container is MonthsViewDayItemContainer monthDayItemContainer)
            {
                // Cleared so a recycled container holds no reference to its former day item.
                monthDayItemContainer.DataContext = null;
            }
        }

    }
}
