/*
 * Exposes one payload as an untyped object that callers cast.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public interface IDataItem
{
    object Data { get; }
}
