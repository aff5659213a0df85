/*
 * Exposes one read-only item of type T.
 */
namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IItemContainer<T>
{
    T Item { get; }
}
