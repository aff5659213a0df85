using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.ViewModels;

/// <summary>
/// Base of the file menu's entries that open a drop-down instead of a page: the entry gives its
/// image and the drop-down's content.
/// </summary>
public abstract class DropDownFileMenuItem : NonSelectableFileMenuItem
{
    protected DropDownFileMenuItem(string id, string automationId, string titleResourceKey) :
        base(id, automationId, titleResourceKey)
    {
    }

    public abstract string ImageResourceKey { get; }

    public abstract FrameworkElement DropDownContent { get; }
}
