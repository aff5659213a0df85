using System.Windows;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView;

/// <summary>
/// Tree view item of the contacts account tree that shows the shared tree context menu.
/// </summary>
public class ContactsAccountTreeViewItem : ContextMenuSharpTreeViewItemBase
{
    /// <summary>
    /// Returns null when no SharpTreeViewContextMenu resource can be found, including through
    /// parent resources.
    /// </summary>
    protected override System.Windows.Controls.ContextMenu GetContextMenu()
    {
        return this.TryFindResource("SharpTreeViewContextMenu") as System.Windows.Controls.ContextMenu;
    }
}
