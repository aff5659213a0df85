/*
 * Stacks a MailHeaderView above the second child, which receives the rest of the height. In manual
 * mode the header is measured as offered. Otherwise the header is expanded and measured without a
 * height limit, and it is collapsed and measured again when it would exceed two-thirds of the
 * available height.
 */
using QuareFen;
using OfficeSuite.Mail.Wpf.Views;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls;

internal class MailHeaderViewExpanderPanel : Panel
{
    protected override Size MeasureOverride(Size availableSize)
    {
        var mailHeaderView = Children.OfType<MailHeaderView>().First();
        var elementToScrollToMailItem = Children[1];

        if (mailHeaderView.ManualMode)
        {
            mailHeaderView.Measure(availableSize);
        }
        else
        {
            mailHeaderView.IsExpanded = true;
            mailHeaderView.Measure(new(availableSize.Width, double.PositiveInfinity));

            // With 600 available the limit is 400, so a header wanting 450 collapses; an infinite
            // available height never collapses it.
            var maxHeightDisplay = (availableSize.Height / 1.5);

            if (DoubleUtil.GreaterThan(mailHeaderView.DesiredSize.Height, maxHeightDisplay))
            {
                mailHeaderView.IsExpanded = false;
                mailHeaderView.Measure(availableSize);
            }
        }

        // The second child gets whatever height the header leaves.
        var elementToScrollHeight = availableSize.Height - mailHeaderView.DesiredSize.Height;

        elementToScrollToMailItem.Measure(new(availableSize.Width, elementToScrollHeight));

        return availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var mailHeaderView = Children.OfType<MailHeaderView>().First();
        var elementToScrollToMailItem = Children[1];

        mailHeaderView.Arrange(new(0, 0, finalSize.Width, mailHeaderView.DesiredSize.Height));
        elementToScrollToMailItem.Arrange(new(0, mailHeaderView.DesiredSize.Height, finalSize.Width, finalSize.Height - mailHeaderView.DesiredSize.Height));

        return base.ArrangeOverride(finalSize);
    }
}
