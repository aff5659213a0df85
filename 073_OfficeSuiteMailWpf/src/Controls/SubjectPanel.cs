/*
 * Places exactly two children in a row, text box then tags list, and throws NotSupportedException
 * for any other count.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls;

internal class SubjectPanel : Panel
{
    protected override Size MeasureOverride(Size availableSize)
    {
        if (InternalChildren.Count != 2)
            throw new NotSupportedException();

        var textbox = InternalChildren[0];
        var tagsList = InternalChildren[1];

        // The tags list is measured first at full size, and the text box gets the remainder,
        // floored at zero: 300 available with 100 of tags leaves 200.
        tagsList.Measure(availableSize);

        var width = availableSize.Width - tagsList.DesiredSize.Width;

        if (width < 0)
            width = 0;

        textbox.Measure(new(width, availableSize.Height));
        var height = Math.Max(textbox.DesiredSize.Height, tagsList.DesiredSize.Height);
        var size = new Size(width, height);

        if (double.IsInfinity(size.Height))
            size.Height = Math.Max(tagsList.DesiredSize.Height, textbox.DesiredSize.Height);

        // When the available width is infinite, the returned width becomes the sum of both
        // children's widths.
        if (double.IsInfinity(size.Width))
            size.Width = tagsList.DesiredSize.Width + textbox.DesiredSize.Width;

        return size;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var textbox = InternalChildren[0];
        var tagsList = InternalChildren[1];

        textbox.Arrange(new(0, 0, textbox.DesiredSize.Width, textbox.DesiredSize.Height));
        // The tags list starts where the text box's desired width ends.
        tagsList.Arrange(new(textbox.DesiredSize.Width, 0, tagsList.DesiredSize.Width, tagsList.DesiredSize.Height));

        return base.ArrangeOverride(finalSize);
    }
}
