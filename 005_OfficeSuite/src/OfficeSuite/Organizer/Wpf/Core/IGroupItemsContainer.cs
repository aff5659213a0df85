/*
 * Two operations on a grouped list's selection: expanding collapsed groups and selecting group
 * items.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IGroupItemsContainer
{
    void ExpandCollapsedGroupsInSelection();

    void SelectGroupItems();
}
