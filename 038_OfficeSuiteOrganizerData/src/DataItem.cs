using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Data;

/// <summary>
/// Represents a data item class.
/// </summary>
public abstract class DataItem : IDataItem, ICacheItem
{
    /// <summary>
    /// Once set by Freeze, never cleared; the shallow copy made by Clone keeps the frozen state.
    /// </summary>
    private bool isFrozen = false;

    /// <summary>
    /// Holds the cache ref for this item.
    /// </summary>
    /// <remarks>This is set by the cache when this item gets cached.</remarks>
    private object cacheRef;

    /// <summary>
    /// One bit per modified property; zero means unmodified.
    /// </summary>
    protected internal ulong modificationBits = 0;

    /// <summary>
    /// Gets Id this item.
    /// </summary>
    public ulong Id { get; internal set; } = 0;

    /// <summary>
    /// Specifies if this DataItem is not yet referencing a record in the database.
    /// If true then this data item will be considered "new" on a transaction, and will be 
    /// inserted in the db when the transaction is commited.
    /// </summary>
    public bool IsNew => Id == 0;

    /// <summary>
    /// A set bit in PartialLoadFlags means the property was not loaded, so reading it must fail
    /// instead of returning a stale default.
    /// </summary>
    protected void VerifyPartialRead(ulong flag)
    {
        if ((PartialLoadFlags & flag) > 0)
        {
            throw new InvalidOperationException("Attempt to read property which is not loaded");
        }
    }

    /// <summary>
    /// Called once the property is loaded so later reads pass VerifyPartialRead.
    /// </summary>
    protected void ClearPartialReadFlag(ulong flag)
    {
        PartialLoadFlags &= ~flag;
    }

    /// <summary>
    /// Specifies wether this item is 'partialy' loaded (ie. some properties are not loaded from database)
    /// </summary>
    internal ulong PartialLoadFlags { get; set; }

    /// <summary>
    /// Specifies if this item is 'partialy' loaded (ie. some properties are not loaded from database)
    /// </summary>
    protected internal bool IsPartialyLoaded => PartialLoadFlags != 0;

    /// <summary>
    /// Specifies if a property has been loaded or not
    /// </summary>
    protected bool IsPropertyLoaded(ulong flag)
    {
        // The inverse of the bit test in VerifyPartialRead: a cleared bit means loaded.
        return (PartialLoadFlags & flag) == 0;
    }

    /// <summary>
    /// Checks if this item is frozen and throws if true.
    /// </summary>
    protected void VerifyNotFrozen()
    {
        if (isFrozen)
        {
            throw new InvalidOperationException("You can't modify frozen items");
        }
    }

    /// <summary>
    /// Setters call this first so a frozen item throws before any field changes.
    /// </summary>
    protected void OnBeforeSetterInvoked()
    {
        VerifyNotFrozen();    
    }

    /// <summary>
    /// Freezes this item, after being frozen, it will throw on modifications.
    /// </summary>
    public void Freeze()
    {
        isFrozen = true;
    }

    /// <summary>
    /// Clones this item.
    /// </summary>
    /// <returns>A clone of the item.</returns>
    public object Clone()
    {
        // Make a shallow copy
        var item = (DataItem)MemberwiseClone();
        // The clone shares Id and reference fields with the source but starts with no modification
        // bits.
        item.ClearModifications();
        return item;
    }

    void ICacheItem.SetCacheRef(object obj)
    {
        this.cacheRef = obj;
    }

    /// <summary>
    /// Checks if this item has the specified modification flag.
    /// </summary>
    /// <param name="modification">The modification to check for.</param>
    public bool HasModification(ulong modification)
    {
        // Every bit of the mask must be set: with bits 0b0011, mask 0b0001 is true and mask 0b0101
        // is false.
        return (modificationBits & modification) == modification;
    }

    /// <summary>
    /// Checks if this item has any modifications.
    /// </summary>
    public bool HasModifications()
    {
        return modificationBits != 0;
    }

    /// <summary>
    /// Clears the modification bits.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    protected internal void ClearModifications()
    {
        modificationBits = 0;
    }
}
