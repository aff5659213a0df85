using System;

namespace QuareFen.Configuration;

/// <summary>
/// Allows subscriptions for item collection changes.
/// </summary>
public interface INotifyItemCollectionChanged
{
    /// <summary>
    /// Occurs whenever an item is added or removed from the collection.
    /// </summary>
    event EventHandler<NotifyItemCollectionChangedAction> CollectionChanged;
}
