using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    /// <summary>
    /// Shows the tree's folder menu, the SharpTreeViewContextMenu resource that the tree's view
    /// holds; without one the base class leaves context menu opening to default handling.
    /// </summary>
    public class ContextMenuSharpTreeViewItem : ContextMenuSharpTreeViewItemBase
    {
        protected override ContextMenu GetContextMenu()
        {
            return TryFindResource("SharpTreeViewContextMenu") as ContextMenu;
        }
    }

}
