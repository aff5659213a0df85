/*
 * Hands out an IVirtualItems collection through a get-only property.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IVirtualItemsProvider
{
    IVirtualItems Items { get; }
}
