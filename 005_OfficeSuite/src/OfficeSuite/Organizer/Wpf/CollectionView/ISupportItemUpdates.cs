/*
 * Updates an item through a caller action that also receives a typed context.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System;

    public interface ISupportItemUpdates<TItem>
    {
        void UpdateItem<TContext>(TItem item, TContext context, Action<TItem, TContext> updateAction);
    }
}
