/*
 * Two host states for a tree view; None is 0, which makes it the default.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public enum TreeViewHostState
{
    None,
    CreatingNewNode
}
