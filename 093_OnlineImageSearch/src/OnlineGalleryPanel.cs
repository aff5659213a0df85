/*
 * Lays out children in justified rows: each row shares one height, chosen so the children's aspect
 * ratios exactly fill the available width. MeasureOverride computes a size for each child and
 * caches it in Sizes. ArrangeOverride then places the children left to right and wraps to a new
 * row when the width is nearly reached, so it depends on the sizes from the latest measure pass.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static System.Linq.Enumerable;

namespace OnlineImageSearch;

public class OnlineGalleryPanel : Panel
{
    /// <summary>
    /// Added to each item's width and height before its aspect ratio is taken.
    /// </summary>
    public static Thickness IMAGE_MARGIN = new Thickness(5);

    private const double DEFAULT_HEIGHT = 130.0;
    /// <summary>
    /// A row closes as soon as its height drops below MAX_HEIGHT; a final row that is still taller
    /// uses DEFAULT_HEIGHT instead.
    /// </summary>
    private const double MAX_HEIGHT = 160.0;

    private Size[] Sizes;

    public OnlineGalleryPanel()
    {
    }

    private static double sum(double[] nums, int from, int to)
    {
        // Sums the range including both ends.
        return new ArraySegment<double>(nums, from, to - from + 1).Sum();
    }

    private void measure(UIElementCollection children, int from, int to, double height, double[] ratios)
    {
        for (var i = from; i <= to; i++)
        {
            var width = height * ratios[i];
            var size = new Size(width, height);
            children[i].Measure(size);
            Sizes[i] = size;
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var count = InternalChildren.Count;
        var ratios = new double[count];
        Sizes = new Size[count];
        for (var i = 0; i < count; ++i)
        {
            // A child without an item view model keeps ratio 0 and adds no width to its row.
            var model = (InternalChildren[i] as ContentPresenter)?.Content as ImageDataViewModel;
            var width = model?.Width + IMAGE_MARGIN.Left + IMAGE_MARGIN.Right;
            var height = model?.Height + IMAGE_MARGIN.Top + IMAGE_MARGIN.Bottom;
            if (width != null && height != null)
            {
                ratios[i] = width.Value / height.Value;
            }
        }

        var from = 0;
        var begin = from;
        double totalHeight = 0;

        while (from < ratios.Length)
        {
            for (var i = begin; i < ratios.Length; ++i)
            {
                // Example: with width 600 and ratios 1.5, 1.5, 1.0, the heights tried are 400,
                // then 200, then 150. Only 150 is below 160, so all three share a row at height
                // 150.
                var height = availableSize.Width / sum(ratios, from, i);
                if (height < MAX_HEIGHT || i == ratios.Length - 1)
                {
                    // Example: a lone last item with ratio 1.5 at width 600 gives height 400, so
                    // it falls back to 130.
                    double usedHeight = height < MAX_HEIGHT
                        ? height
                        : DEFAULT_HEIGHT;
                    measure(InternalChildren, from, i, usedHeight, ratios);
                    totalHeight += usedHeight;
                    begin = from = i + 1;
                    break;
                }
            }
        }

        return new Size(availableSize.Width, totalHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double x = 0, y = 0;
        for (var i = 0; i < InternalChildren.Count; ++i)
        {
            var child = InternalChildren[i];
            var newSize = Sizes[i];
            child.Arrange(new Rect(new Point(x, y), newSize));
            x += newSize.Width;
            // The 5-pixel slack absorbs rounding, so a full row whose widths sum to just under the
            // final width still wraps.
            if (x >= finalSize.Width - 5)
            {
                x = 0;
                y += newSize.Height;
            }
        }

        return finalSize;
    }
}
