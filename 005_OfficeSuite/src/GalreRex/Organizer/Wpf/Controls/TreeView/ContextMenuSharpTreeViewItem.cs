using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    /// <summary>
    /// Supplies no menu, so the base class leaves context menu opening to default handling.
    /// </summary>
    public class ContextMenuSharpTreeViewItem : ContextMenuSharpTreeViewItemBase
    {
        protected override ContextMenu GetContextMenu()
        {
            return null;
        }
    }

}
