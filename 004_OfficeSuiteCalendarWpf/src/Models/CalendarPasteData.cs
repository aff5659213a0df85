/*
 * Pairs the calendar data being pasted with the tree node receiving it.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

using OfficeSuite.Calendar.Wpf.Controls.TreeView;

public class CalendarPasteData
{
    public CalendarViewModelData SourceNodeData { get; set; }

    public CalendarAccountItemNode TargetNode { get; set; }
}
