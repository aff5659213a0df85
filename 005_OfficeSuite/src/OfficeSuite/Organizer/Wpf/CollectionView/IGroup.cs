/*
 * Groups expose an expanded flag; typed groups can also test whether they contain an item.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView;

public interface IGroup
{
    bool IsExpanded { get; set; }
}

public interface IGroup<T> : IGroup
{
    bool Contains(T item);
}
