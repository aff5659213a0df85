/*
 * Combines an items source and an item collection, and adds parent lookup and a view. Both base
 * interfaces declare Count, so reading Count through this type needs a cast to one of them.
 */
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IVirtualCollectionViewManager : IVirtualItemsSource, IVirtualItemCollection
{
    VirtualItem FindParent(VirtualItem virtualItem);

    IVirtualItemList View { get; }
}
