/*
 * Styles tree list nodes by the model behind each AccountItemNode: calendar folders get the folder
 * style and calendar accounts the root style. Anything else, including items that are not nodes,
 * gets null, so no style is selected.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Styles;

public class TreeListViewItemStyleSelector : StyleSelector
{
    public Style FolderItemDataStyle { get; set; }

    public Style RootItemDataStyle { get; set; }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        var sharpTreeNode = (item as AccountItemNode)?.Model;

        if (sharpTreeNode is CalendarFolderViewModel)
        {
            return this.FolderItemDataStyle;
        }
        if (sharpTreeNode is CalendarAccountItemViewModel)
        {
            return this.RootItemDataStyle;
        }

        return null;
    }
}
