using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// One day-of-week label of the header: the day and its column.
    /// </summary>
    internal readonly record struct DayOfWeekItem(System.DayOfWeek DayOfWeek, int ColumnIndex)
    {
        public string Name => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(DayOfWeek);
    }

    /// <summary>
    /// The row of day-of-week names over the months view's columns: one label a column, named
    /// after the first visible week's days, placed by the horizontal layout.
    /// </summary>
    internal class DayOfWeekLabelsHeader : ScheduleViewPanel
    {
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register(nameof(ViewType), typeof(ViewType), typeof(DayOfWeekLabelsHeader),
            new FrameworkPropertyMetadata(ViewType.MonthView, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private readonly ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer> itemContainerGenerator;
        private DayOfWeekItem[] items = new DayOfWeekItem[0];

        public DayOfWeekLabelsHeader(MonthsViewMode monthsViewMode,
            ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>.DetachedItemContainerCollection sharedDetachedItemContainers)
        {
            MonthsViewMode = monthsViewMode;
            itemContainerGenerator = new ItemContainerGenerator<DayOfWeekItem, DayOfWeekLabelContainer>(this, sharedDetachedItemContainers);
        }

        public MonthsViewMode MonthsViewMode { get; }

        public ViewType ViewType
        {
            get => (ViewType)GetValue(ViewTypeProperty);
            set => SetValue(ViewTypeProperty, value);
        }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            ((DayOfWeekLabelContainer)container).DataContext = item;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
            var days = MonthsViewInternalProperties.GetVisibleDays(this);
            var columns = TimePanelProperties.GetColumnsCount(this);
            items = days.Take(columns).Select((day, index) => new DayOfWeekItem(day.Start.DayOfWeek, index)).ToArray();
            itemContainerGenerator.GenerateContainersForItems(items);

            double height = 0;
            foreach (var item in items)
            {
                var container = itemContainerGenerator.GetContainerForItem(item);
                container.Measure(availableSize);
                height = System.Math.Max(height, container.DesiredSize.Height);
            }

            return new Size(0, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var horizontal = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
            foreach (var item in items)
            {
                itemContainerGenerator.GetContainerForItem(item).Arrange(horizontal == null
                    ? new Rect()
                    : new Rect(horizontal.GetOffset(item.ColumnIndex), 0, horizontal.GetLength(item.ColumnIndex), finalSize.Height));
            }

            return finalSize;
        }
    }
}
