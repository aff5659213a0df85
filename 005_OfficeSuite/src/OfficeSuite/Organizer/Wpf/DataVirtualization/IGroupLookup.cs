/*
 * Finds an item's group and tests whether a given group contains a given item.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IGroupLookup
{
    VirtualItem FindGroup(VirtualItem virtualItem);
    bool Contains(VirtualItem group, VirtualItem item);
}
