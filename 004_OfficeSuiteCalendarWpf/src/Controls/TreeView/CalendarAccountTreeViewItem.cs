/*
 * Tree item whose context menu is the nearest resource keyed SharpTreeViewContextMenu, or null if
 * it is missing or is not a ContextMenu.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    public class CalendarAccountTreeViewItem : ContextMenuSharpTreeViewItemBase
    {
        protected override ContextMenu GetContextMenu()
        {
            return TryFindResource("SharpTreeViewContextMenu") as ContextMenu;
        }
    }
}
