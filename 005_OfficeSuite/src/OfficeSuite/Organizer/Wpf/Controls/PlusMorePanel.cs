/*
 * Lays out a RecipientsVirtualPanel with a button directly to its right; clicking the button sets
 * the panel's IsExpanded. The visual children must be the recipients panel at index 0 and the
 * button at index 1, because OnInitialized casts them by position. Measuring lets the panel
 * compute its hidden elements for the full size, measures the button, and then gives the panel
 * only the remaining width.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls;

class PlusMorePanel : Panel
{
    private RecipientsVirtualPanel recipientsPanel = null!;
    private Button plusMoreButton = null!;

    protected override void OnInitialized(EventArgs e)
    {
        recipientsPanel = (RecipientsVirtualPanel)this.GetVisualChild(0);
        plusMoreButton = (Button)this.GetVisualChild(1);
        plusMoreButton.Click += PlusMoreButton_Click;
        base.OnInitialized(e);
    }

    private void PlusMoreButton_Click(Object sender, RoutedEventArgs e)
    {
        recipientsPanel.IsExpanded = true;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        recipientsPanel.CalculateHiddenElements(availableSize);
        plusMoreButton.Measure(availableSize);
        // Example: 300 available and a button 40 wide means the panel is measured at 260.
        recipientsPanel.Measure(new Size(availableSize.Width - plusMoreButton.DesiredSize.Width, availableSize.Height));

        double totalWidth = plusMoreButton.DesiredSize.Width + recipientsPanel.DesiredSize.Width;
        double totalHeight = Math.Max(plusMoreButton.DesiredSize.Height, recipientsPanel.DesiredSize.Height);
        return new Size(totalWidth, totalHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        recipientsPanel.Arrange(new Rect(0, 0, recipientsPanel.DesiredSize.Width, recipientsPanel.DesiredSize.Height));
        plusMoreButton.Arrange(new Rect(recipientsPanel.DesiredSize.Width, 0, plusMoreButton.DesiredSize.Width, plusMoreButton.DesiredSize.Height));
        return base.ArrangeOverride(finalSize);
    }
}
