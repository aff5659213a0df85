/*
 * Raises events when a group of type T collapses or expands.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System;

    public interface IGroupObservable<T>
    {
        event EventHandler<GroupEventArgs<T>> Collapsed;

        event EventHandler<GroupEventArgs<T>> Expanded;
    }
}
