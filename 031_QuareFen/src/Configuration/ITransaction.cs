using System;
using System.Collections;

namespace QuareFen.Configuration;

/// <summary>
/// Action onto implementation of <see cref="ICollection{T}"/> interface.
/// </summary>
public enum NotifyItemCollectionChangedAction
{
    /// <summary>
    /// No action.
    /// </summary>
    None = default,

    /// <summary>
    /// Add item to collection.
    /// </summary>
    Add = 0x01,

    /// <summary>
    /// Remove item from collection.
    /// </summary>
    Remove = 0x02,
}

/// <summary>
/// Represents a transaction.
/// </summary>
public interface ITransaction : IDisposable
{
    /// <summary>
    /// Commits the transaction.
    /// </summary>
    bool Commit();

    /// <summary>
    /// Rolls back the transaction.
    /// </summary>
    void Rollback();
}
