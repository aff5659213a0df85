using System.Windows;

namespace MiraLor.Controls.FileMenuWindow.ViewModels;

/// <summary>
/// Base of the file menu's entries that open a drop-down instead of a page: the entry gives its
/// image and the drop-down's content, which activating the entry opens (and closes again).
/// </summary>
public abstract class DropDownFileMenuItem : NonSelectableFileMenuItem
{
    private bool isDropDownOpen;

    protected DropDownFileMenuItem(string id, string automationId, string titleResourceKey) :
        base(id, automationId, titleResourceKey)
    {
    }

    public abstract string ImageResourceKey { get; }

    public abstract FrameworkElement DropDownContent { get; }

    public bool IsDropDownOpen
    {
        get => isDropDownOpen;
        private set => SetProperty(ref isDropDownOpen, value);
    }

    protected override void OnActivate() => IsDropDownOpen = !IsDropDownOpen;
}
