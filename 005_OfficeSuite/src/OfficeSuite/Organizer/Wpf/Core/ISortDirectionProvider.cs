/*
 * Exposes a read-only SortDirection; this contract gives no way to change it.
 */
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface ISortDirectionProvider
{
    SortDirection SortDirection { get; }
}
