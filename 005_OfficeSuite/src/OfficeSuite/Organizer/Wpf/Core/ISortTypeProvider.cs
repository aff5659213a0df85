/*
 * Exposes a read-only SortType; it cannot be set through this contract.
 */
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface ISortTypeProvider
{
    SortType SortType { get; }
}
