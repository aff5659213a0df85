/*
 * Panel that draws one-pixel vertical divider lines, each placed at an x position taken from the
 * horizontal layout calculations and spanning the full panel height. MeasureOverride refreshes the
 * layout calculations and the snapped line width before the base measure runs. ArrangeLine and
 * GetOffset read those fields afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal class VerticalLinesPanel : LinesPanel
{
    private double lineSize;
    private ILayoutCalculations horizontalLayoutCalculations;

    public VerticalLinesPanel(ItemContainerGenerator<int, Border>.DetachedItemContainerCollection sharedDetachedItemContainers)
        : base(sharedDetachedItemContainers)
    {
    }

    internal override void PrepareContainerForItem(object item, UIElement container)
    {
        // Each container gets a device-snapped width and a left border only, so the visible stroke
        // is one border edge. It ignores hit testing so clicks pass through to content below.
        var line = (Border)container;
        line.Width = ScheduleView.DevicePixelSnap.SnapValue(1);
        line.BorderThickness = new Thickness(1, 0, 0, 0);
        line.IsHitTestVisible = false;
        base.PrepareContainerForItem(item, container);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        horizontalLayoutCalculations = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
        // Cached here so every line arranged after this measure uses the same snapped width.
        lineSize = ScheduleView.DevicePixelSnap.SnapValue(1);
        return base.MeasureOverride(availableSize);
    }

    protected override void ArrangeLine(UIElement line, double offset, Size finalSize)
    {
        line.Arrange(new Rect(offset, 0, lineSize, finalSize.Height));
    }

    protected override double GetOffset(int index)
    {
        // The x position for a line is the value the horizontal layout returns from GetLength for
        // that index.
        return horizontalLayoutCalculations.GetLength(index);
    }
}
