using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// The part of one highlighted period that falls in one highlight target (a day or a cell).
    /// </summary>
    internal readonly record struct HighlightSegment(DateTimeSpan TimeSpan);

    /// <summary>
    /// Fills the parts of HighlightPeriods that fall in the provider's targets, one Border a
    /// segment, placed where the arrange rect provider puts its span.
    /// </summary>
    internal class HighlightPanel : ScheduleViewPanel
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(HighlightPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private readonly IHighlightTargetsProvider highlightTargetsProvider;
        private readonly IArrangeRectProvider arrangeRectProvider;
        private readonly ItemContainerGenerator<DateTimeSpan, Border> itemContainerGenerator;
        private IReadOnlyList<DateTimeSpan> highlightPeriods;
        private List<HighlightSegment> segments = new List<HighlightSegment>();

        public HighlightPanel(IHighlightTargetsProvider highlightTargetsProvider, IArrangeRectProvider arrangeRectProvider,
            ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
        {
            this.highlightTargetsProvider = highlightTargetsProvider;
            this.arrangeRectProvider = arrangeRectProvider;
            itemContainerGenerator = new ItemContainerGenerator<DateTimeSpan, Border>(this, sharedDetachedItemContainers);
            IsHitTestVisible = false;
        }

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public IReadOnlyList<DateTimeSpan> HighlightPeriods
        {
            get => highlightPeriods;
            set
            {
                highlightPeriods = value;
                InvalidateMeasure();
            }
        }

        protected virtual IEnumerable<HighlightSegment> ActiveSegments
        {
            get
            {
                if (HighlightPeriods == null)
                {
                    yield break;
                }

                var targets = highlightTargetsProvider.GetTargets();
                foreach (var period in HighlightPeriods)
                {
                    foreach (var target in targets)
                    {
                        var start = period.Start > target.Start ? period.Start : target.Start;
                        var end = period.End < target.End ? period.End : target.End;
                        if (start < end)
                        {
                            yield return new HighlightSegment(new DateTimeSpan(start, end));
                        }
                    }
                }
            }
        }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            var border = (Border)container;
            border.Background = Brush;
            border.IsHitTestVisible = false;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
            segments = ActiveSegments.ToList();
            itemContainerGenerator.GenerateContainersForItems(segments.Select(s => s.TimeSpan));
            foreach (var segment in segments)
            {
                var container = itemContainerGenerator.GetContainerForItem(segment.TimeSpan);
                container.Background = Brush;
                container.Measure(availableSize);
            }

            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var segment in segments)
            {
                itemContainerGenerator.GetContainerForItem(segment.TimeSpan)?.Arrange(arrangeRectProvider.GetArrangeRect(segment.TimeSpan));
            }

            return finalSize;
        }
    }

    /// <summary>
    /// Draws LinesCount lines, one Border a line. Each line is one step further than the last,
    /// GetOffset(i) giving the step after line i; with StartWithOffset the first line is already
    /// one step from the start, otherwise it stands at the start.
    /// </summary>
    internal abstract class LinesPanel : ScheduleViewPanel
    {
        public static readonly DependencyProperty LinesCountProperty = DependencyProperty.Register(nameof(LinesCount), typeof(int), typeof(LinesPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(LinesPanel),
            new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private readonly ItemContainerGenerator<int, Border> itemContainerGenerator;

        protected LinesPanel(ItemContainerGenerator<int, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
        {
            itemContainerGenerator = new ItemContainerGenerator<int, Border>(this, sharedDetachedItemContainers);
            IsHitTestVisible = false;
        }

        public int LinesCount
        {
            get => (int)GetValue(LinesCountProperty);
            set => SetValue(LinesCountProperty, value);
        }

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public bool StartWithOffset { get; set; }

        protected abstract void ArrangeLine(UIElement line, double offset, Size finalSize);

        protected abstract double GetOffset(int index);

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            ((Border)container).BorderBrush = Brush;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);
            var lines = Enumerable.Range(0, LinesCount).ToList();
            itemContainerGenerator.GenerateContainersForItems(lines);
            foreach (var line in lines)
            {
                itemContainerGenerator.GetContainerForItem(line).Measure(availableSize);
            }

            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double offset = 0;
            for (int i = 0; i < LinesCount; i++)
            {
                if (StartWithOffset || i > 0)
                {
                    offset += GetOffset(StartWithOffset ? i : i - 1);
                }

                ArrangeLine(itemContainerGenerator.GetContainerForItem(i), offset, finalSize);
            }

            return finalSize;
        }
    }

    /// <summary>
    /// Draws one horizontal line a step, the steps being the rows' heights.
    /// </summary>
    internal class HorizontalLinesPanel : LinesPanel
    {
        private ILayoutCalculations verticalLayoutCalculations;
        private double lineSize;

        public HorizontalLinesPanel(ItemContainerGenerator<int, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
            : base(sharedDetachedItemContainers)
        {
        }

        internal override void PrepareContainerForItem(object item, UIElement container)
        {
            var line = (Border)container;
            line.Height = ScheduleView.DevicePixelSnap.SnapValue(1);
            line.BorderThickness = new Thickness(0, 1, 0, 0);
            line.IsHitTestVisible = false;
            base.PrepareContainerForItem(item, container);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            verticalLayoutCalculations = ScheduleViewProperties.GetVerticalLayoutCalculations(this);
            lineSize = ScheduleView.DevicePixelSnap.SnapValue(1);
            return base.MeasureOverride(availableSize);
        }

        protected override void ArrangeLine(UIElement line, double offset, Size finalSize)
        {
            line.Arrange(new Rect(0, offset, finalSize.Width, lineSize));
        }

        protected override double GetOffset(int index)
        {
            return verticalLayoutCalculations.GetLength(index);
        }
    }
}
