/*
 * Draws one horizontal grid line per time row, solid at full hours and dashed elsewhere, with the
 * full- and half-hour lines stretched left across the time indicator column. MeasureOverride
 * rebuilds the item keys from the current rows, lets the container generator create or reuse a
 * Border for each key, and records each line's offsets. ArrangeOverride then places those same
 * containers, so it depends on the last measure pass.
 */
using OfficeSuite.Framework.Wpf;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class HorizontalHourLinesPanel : ScheduleViewPanel
    {
        private enum LineType
        {
            FullHour,
            HalfHour,
            Other,
        }

        private struct Line
        {
            public LineType Type;
            public double OffsetX;
            public double OffsetY;
            public Border Container;
        }

        /// <summary>
        /// Full-hour lines use keys 0, 1, 2 and so on, while all other lines count up from here. A
        /// key therefore both identifies a reusable container and selects the dashed brush. Keys
        /// stay distinct only while there are fewer than 10000 full-hour rows.
        /// </summary>
        private const int dashedLineIndexOffset = 10000;
        private const double dashLength = 1;
        private const double dashSpace = 2;

        /// <summary>
        /// Brush Dependency Property
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(SolidColorBrush), typeof(HorizontalHourLinesPanel),
                new FrameworkPropertyMetadata((SolidColorBrush)null,
                    FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | FrameworkPropertyMetadataOptions.AffectsRender));


        private double lineSize;
        private readonly ItemContainerGenerator<int, Border>.DetachedItemContainerCollection sharedDetachedItemContainers;
        private ItemContainerGenerator<int, Border> itemContainerGenerator;
        private int[] items;
        private Line[] lines;

        public HorizontalHourLinesPanel(ItemContainerGenerator<int, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
        {
            this.sharedDetachedItemContainers = sharedDetachedItemContainers;
        }

        public SolidColorBrush Brush
        {
            get
            {
                return (SolidColorBrush)GetValue(BrushProperty);
            }
            set
            {
                SetValue(BrushProperty, value);
            }
        }

        internal double TimeIndicatorsPanelWidth { get; set; }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            int itemIndex = (int)item;

            var border = (Border)container;
            border.Height = lineSize;
            border.BorderThickness = new Thickness(0, 1, 0, 0);
            // The brush is chosen when the container is prepared, from the item key alone.
            border.BorderBrush = itemIndex >= dashedLineIndexOffset ? DashBrushes.GetDashBrush(dashLength, dashSpace, DevicePixelSnap, Brush) : Brush;
            border.IsHitTestVisible = false;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The generator is created here, so MeasureOverride relies on initialization having
            // happened first.
            itemContainerGenerator = new ItemContainerGenerator<int, Border>(this, sharedDetachedItemContainers);
        }

        private void UpdateItems(IReadOnlyList<TimeLineRow> rows)
        {
            // The arrays are reallocated only when the row count changes; otherwise every entry is
            // overwritten.
            if (items == null || items.Length != rows.Count)
            {
                items = new int[rows.Count];
                lines = new Line[rows.Count];
            }

            int lineIndex = 0;
            int fullHourLinesCount = 0;
            int dashedIndex = dashedLineIndexOffset;

            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i];

                // With 15-minute rows 00:00, 00:15, 00:30, 00:45 and 01:00, the types are full,
                // other, half, other, full and the keys are 0, 10000, 10001, 10002, 1. The first
                // row counts as a full hour whatever its minutes.
                if (i == 0 || row.Time.Minutes == 0)
                {
                    // Set full hour at the start
                    lines[lineIndex].Type = LineType.FullHour;
                }
                else if (row.Time.Minutes == 30)
                {
                    lines[lineIndex].Type = LineType.HalfHour;
                }
                else
                {
                    lines[lineIndex].Type = LineType.Other;
                }

                items[lineIndex] = lines[lineIndex].Type == LineType.FullHour ? fullHourLinesCount++ : dashedIndex++;
                lineIndex++;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var rows = DaysViewInternalProperties.GetRows(this);
            UpdateItems(rows);

            // Lines are one device pixel thick at the current scale.
            lineSize = ScheduleView.DevicePixelSnap.SnapValue(1);

            itemContainerGenerator.GenerateContainersForItems(items);

            for (int i = 0; i < items.Length; i++)
            {
                var container = itemContainerGenerator.GetContainerForItem(items[i]);

                lines[i].Container = container;
                // Full- and half-hour lines are widened by the indicator width here and shifted
                // left by the same amount in ArrangeOverride, so they reach into the time
                // indicator column.
                lines[i].OffsetX = (lines[i].Type == LineType.FullHour || lines[i].Type == LineType.HalfHour) ? TimeIndicatorsPanelWidth : 0;
                lines[i].OffsetY = rows[i].Offset;

                container.Measure(new Size(availableSize.Width + lines[i].OffsetX, lineSize));
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                // Rows with a negative offset are arranged into an empty rect, so they show
                // nothing.
                if (lines[i].OffsetY >= 0)
                {
                    lines[i].Container.Arrange(new Rect(-lines[i].OffsetX, lines[i].OffsetY, finalSize.Width + lines[i].OffsetX, lineSize));
                }
                else
                {
                    lines[i].Container.Arrange(new Rect(0, 0, 0 ,0));
                }
            }

            return finalSize;
        }
    }
}
