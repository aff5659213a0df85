/*
 * Adds a lookup from a thread id to a single child ListItemId.
 */
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IThreadedVirtualItemsSource : IVirtualItemsSource
{
    ListItemId GetOnlyChildOrDefault(ListItemId threadId);
}
