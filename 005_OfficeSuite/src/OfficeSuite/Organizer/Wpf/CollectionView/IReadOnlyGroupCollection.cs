/*
 * Reads a group's children and enumerates the underlying data items of a grouped collection.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System.Collections.Generic;

    public interface IReadOnlyGroupCollection<TItem>
    {
        IEnumerable<TItem> GetChildren(TItem group);

        IEnumerator<TItem> GetDataEnumerator();
    }
}
