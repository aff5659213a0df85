/*
 * Adds index lookup, read-only indexing and removal by index.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IVirtualItemList : IVirtualItemCollection
{
    int IndexOf(VirtualItem item);
    VirtualItem this[int index] { get; }

    void RemoveAt(int index);
}
