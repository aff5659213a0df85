/*
 * Shows one hh:mm label for each whole-hour row of the schedule's time line. Each measure pass
 * rebuilds an array pairing those rows with their labels, asks the container generator for one
 * TextBlock per row time, and measures each label. Arrange then places each label at its row's
 * offset. The style is looked up on the first measure and applied when the generator prepares a
 * container. Arrange reads the containers that measure stored, so measure must run first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// A panel that displays hourly time indicators on the left side of the schedule view.
    /// Each indicator shows an hour (e.g., "14:00") at the top of the corresponding hour row.
    /// </summary>
    class TimeIndicatorsPanel : ScheduleViewPanel
    {
        struct Indicator
        {
            public TextBlock? Container;
            public TimeLineRow Row;
        }

        private ItemContainerGenerator<TimeSpan, TextBlock> itemContainerGenerator;
        private Indicator[]? indicators;
        private Style? textBlockStyle;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeIndicatorsPanel"/> class.
        /// </summary>
        public TimeIndicatorsPanel()
        {
            itemContainerGenerator = new ItemContainerGenerator<TimeSpan, TextBlock>(this);
        }

        /// <summary>
        /// Updates the internal indicator array based on current time line rows.
        /// </summary>
        private void UpdateItems()
        {
            var rows = DaysViewInternalProperties.GetRows(this);
            // Only rows whose minutes are zero get an indicator; rows at 08:00, 08:30 and 09:00
            // give two.
            int numItems = rows.Where(r => r.Time.Minutes == 0).Count();
            // When the count is unchanged the array is reused, and every entry's Row and Container
            // are overwritten below.
            if (indicators == null ||
               indicators.Length != numItems)
            {
                indicators = new Indicator[numItems];
            }

            int j = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Time.Minutes == 0)
                {
                    // j advances only on hour rows, so it ends equal to numItems and fills the
                    // array exactly.
                    indicators[j++].Row = rows[i];
                }
            }
        }

        protected override void OnFirstMeasure()
        {
            textBlockStyle = (Style)FindResource("TimeIndicatorStyle");
            base.OnFirstMeasure();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            UpdateItems();

            // Row times are the generator's keys, so the lookup below uses the same time to find
            // each row's label.
            itemContainerGenerator.GenerateContainersForItems(indicators.Select(i => i.Row.Time));
            for (int i = 0; i < indicators.Length; i++)
            {
                var item = itemContainerGenerator.GetContainerForItem(indicators[i].Row.Time);
                indicators[i].Container = item;
                item.Measure(availableSize);
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < indicators.Length; i++)
            {
                // A row with a negative offset gets an empty rectangle at the origin instead of
                // its position.
                if (indicators[i].Row.Offset >= 0)
                {
                    indicators[i].Container.Arrange(
                     new Rect(0,
                     indicators[i].Row.Offset,
                     indicators[i].Container.DesiredSize.Width,
                     indicators[i].Container.DesiredSize.Height));
                }
                else
                {
                    indicators[i].Container.Arrange(
                     new Rect(0, 0, 0, 0));
                }
            }

            return finalSize;
        }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            TimeSpan ts = (TimeSpan)item;
            TextBlock textBlock = (TextBlock)container;
            textBlock.Style = textBlockStyle;
            // The format shows only the hours and minutes components, so 14:00 becomes "14:00".
            textBlock.Text = ts.ToString(@"hh\:mm");
        }
    }
}
