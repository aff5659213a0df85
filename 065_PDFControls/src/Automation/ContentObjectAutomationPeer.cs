/*
 * Presents each content overlay to UI Automation as a Custom control that is part of both the
 * control and content views. Its class name comes from the owner's ObjectType, and its name
 * combines that type with a page number shown from one.
 */
using System.Windows.Automation.Peers;

namespace PDF.Controls.Automation;

internal sealed class ContentObjectAutomationPeer : FrameworkElementAutomationPeer
{
    public ContentObjectAutomationPeer(ContentObjectAutomationElement owner)
        : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string GetClassNameCore()
    {
        // Any type other than text, image or path falls back to PdfContentObject.
        return ((ContentObjectAutomationElement)Owner).ObjectType switch
        {
            "text" => "PdfTextObject",

            "image" => "PdfImageObject",

            "path" => "PdfPathObject",

            _ => "PdfContentObject"
        };
    }

    protected override string GetNameCore()
    {
        var owner = (ContentObjectAutomationElement)Owner;

        // Example: ObjectType "image" with PageNumber 2 yields "image object page 3".
        return $"{owner.ObjectType} object page {owner.PageNumber + 1}";
    }

    /// <summary>
    /// Returning true here and in IsControlElementCore keeps overlays visible to clients that
    /// filter on either view.
    /// </summary>
    protected override bool IsContentElementCore()
    {
        return true;
    }

    protected override bool IsControlElementCore()
    {
        return true;
    }
}
