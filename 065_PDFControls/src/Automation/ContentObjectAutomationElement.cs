/*
 * A layout-free WPF element sits over one PDF content object and shows nothing. It takes no focus
 * and ignores hit testing, so input passes through to the content beneath. Its automation peer
 * reports its object type, page number and automation id to UI Automation.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Media;

namespace PDF.Controls.Automation;

using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

internal sealed class ContentObjectAutomationElement : FrameworkElement
{
    public string ObjectType { get; set; } = "content";

    public int PageNumber { get; set; }

    public string? AutomationId
    {
        // Reads and writes the attached AutomationProperties.AutomationId on this element, which
        // is where UI Automation picks up the id.
        get => (string?)GetValue(AutomationProperties.AutomationIdProperty);
        set => SetValue(AutomationProperties.AutomationIdProperty, value);
    }

    public ContentObjectAutomationElement()
    {
        Focusable = false;
        IsHitTestVisible = false;
        Visibility = Visibility.Visible;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new ContentObjectAutomationPeer(this);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        // A transparent fill covering RenderSize gives the element drawn content of its full size
        // without changing what is visible.
        drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(new Point(0, 0), RenderSize));
    }
}
