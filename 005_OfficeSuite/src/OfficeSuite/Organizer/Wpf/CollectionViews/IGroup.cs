/*
 * Contracts for grouped collections: a group tracks whether it is expanded and which items it
 * contains, a grouping maps items to groups and raises Expanded and Collapsed, and group
 * collections expose their underlying data, a group's children and item updates with a context.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.CollectionViews
{
    public interface IGroup
    {
        bool IsExpanded { get; set; }
    }

    public interface IGroupObservable<T>
    {
        event EventHandler<GroupEventArgs<T>> Collapsed;
        event EventHandler<GroupEventArgs<T>> Expanded;
    }

    public interface IGroup<T> : IGroup
    {
        bool Contains(T item);
    }

    public interface IGrouping<TGroup, TItem> : IGroupObservable<TGroup>
        where TGroup : IGroup<TItem>
        where TItem : class
    {
        TGroup Get(TItem item);
    }

    public interface IReadOnlyGroupCollection<TItem>
    {
        IEnumerator<TItem> GetDataEnumerator();
        IEnumerable<TItem> GetChildren(TItem group);
    }

    public interface ISupportItemUpdates<TItem>
    {
        void UpdateItem<TContext>(TItem item, TContext context, Action<TItem, TContext> updateAction);
    }
}
