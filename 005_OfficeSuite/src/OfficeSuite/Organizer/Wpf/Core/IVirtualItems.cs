/*
 * A virtual item collection that can also find an item's parent.
 */
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IVirtualItems : IVirtualItemCollection
{
    VirtualItem FindParent(VirtualItem virtualItem);
}
