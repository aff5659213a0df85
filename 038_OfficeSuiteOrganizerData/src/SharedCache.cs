/*
 * Caches objects by numeric id in two layers: a committed layer that every thread reads, and an
 * uncommitted layer of hard references used by the one thread that has begun a transaction. That
 * thread's adds, removals and updates are staged, so other threads keep seeing committed objects
 * until Commit copies removals and staged items across. Rollback drops them instead. The
 * reader/writer lock is only exposed to callers, and none of these methods take it themselves.
 */
using System.Threading;
using System.Collections.Generic;
using System;

namespace OfficeSuite.Organizer.Data;

public class SharedCache
{
    /// <summary>
    /// Stores items in either a plain Dictionary or a WeakDictionary, chosen once by the
    /// constructor flag, and every member touches only the chosen one.
    /// </summary>
    private class CacheData
    {
        private readonly bool useHardReferences;
        private Dictionary<ulong, Object> hardDictionary = new Dictionary<ulong, object>();
        private WeakDictionary<ulong, Object> weakDictionary = new WeakDictionary<ulong, object>();

        public CacheData(bool useHardReferences)
        {
            this.useHardReferences = useHardReferences;
        }

        /// <summary>
        /// With hard references, an id that is already present makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void Add(ulong id, Object item)
        {
            if (useHardReferences)
            {
                hardDictionary.Add(id, item);
            }
            else
            {
                weakDictionary.Add(id, item);
            }
        }

        public void Remove(ulong id)
        {
            if (useHardReferences)
            {
                hardDictionary.Remove(id);
            }
            else
            {
                weakDictionary.Remove(id);
            }
        }

        public bool Contains(ulong id)
        {
            if (useHardReferences)
            {
                return hardDictionary.ContainsKey(id);
            }
            else
            {
                return weakDictionary.Contains(id);
            }
        }

        public bool TryGet(ulong id, out Object item)
        {
            if (useHardReferences)
            {
                return hardDictionary.TryGetValue(id, out item);
            }
            else
            {
                return weakDictionary.TryGetValue(id, out item);
            }
        }

        /// <summary>
        /// A non-empty store is replaced with a fresh dictionary rather than emptied in place, and
        /// an empty one is left as it is.
        /// </summary>
        public void Clear()
        {
            if (useHardReferences)
            {
                if(hardDictionary.Count > 0)
                {
                    hardDictionary = new Dictionary<ulong, object>();
                }
            }
            else
            {
                if (weakDictionary.Count > 0)
                {
                    weakDictionary = new WeakDictionary<ulong, object>();
                }
            }
        }

        /// <summary>
        /// Copies every entry of the other cache, overwriting existing ids. Both branches read the
        /// other's hardDictionary, which is where SharedCache's uncommitted cache, always created
        /// with hard references, keeps its items.
        /// </summary>
        public void MergeTransactionCache(CacheData cacheData)
        {
            if (useHardReferences)
            {        
                foreach (var keyValue in cacheData.hardDictionary)
                {
                    if (!hardDictionary.ContainsKey(keyValue.Key))
                    {
                        hardDictionary.Add(keyValue.Key, keyValue.Value);
                    }
                    else
                    {
                        hardDictionary[keyValue.Key] = keyValue.Value;
                    }
                }
            }
            else
            {
                foreach (var keyValue in cacheData.hardDictionary)
                {
                    if (!weakDictionary.ContainsKey(keyValue.Key))
                    {
                        weakDictionary.Add(keyValue.Key, keyValue.Value);
                    }
                    else
                    {
                        weakDictionary.Replace(keyValue.Key, keyValue.Value);
                    }
                }
            }
        }
    }

    private readonly CacheData committedCache;

    private readonly CacheData uncommittedCache;
    /// <summary>
    /// Ids removed during the transaction, which hide committed entries with the same id until
    /// Commit or Rollback.
    /// </summary>
    private HashSet<ulong> UncommitedRemovedIds = new HashSet<ulong>();

    private readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    /// <summary>
    /// Managed thread id of the transaction owner, or -1 when no transaction is open.
    /// </summary>
    private int transactionThreadId = -1;

    private bool IsInTransaction => transactionThreadId == Thread.CurrentThread.ManagedThreadId;

    public SharedCache(bool useHardReferences)
    {
        committedCache = new CacheData(useHardReferences);
        uncommittedCache = new CacheData(true);
    }


    public void Add(ulong id, Object item)
    {
        if (IsInTransaction)
        {
            // Re-adding an id removed earlier in the same transaction makes it visible again.
            UncommitedRemovedIds.Remove(id);
            uncommittedCache.Add(id, item);
        }
        else
        {
            committedCache.Add(id, item);
        }
    }

    public void Remove(ulong id)
    {
        if (IsInTransaction)
        {
            uncommittedCache.Remove(id);
            UncommitedRemovedIds.Add(id);
        }
        else
        {
            committedCache.Remove(id);
        }
    }


    /// <summary>
    /// Not for public use. Use TryGetFromCache on the collection object
    /// </summary>
    public bool TryGet(ulong id, out Object item)
    {
        // The owner thread checks a staged removal first, then the staged item, then the committed
        // one. Any other thread reads only the committed layer.
        if (IsInTransaction)
        {
            if (UncommitedRemovedIds.Contains(id))
            {
                item = null;
                return false;
            }
            if (uncommittedCache.TryGet(id, out item))
            {
                return true;
            }
        }

        return committedCache.TryGet(id, out item);
    }

    /// <summary>
    /// Copy-on-write update: a committed item is cloned, given itself through SetCacheRef and
    /// staged in the uncommitted layer, and only the clone is changed, so the committed object
    /// stays untouched until Commit. An already staged item is changed in place, and an id found in
    /// neither layer is ignored. Each ColumnValue is applied in list order through updateAction.
    /// </summary>
    public void UpdateItem<TItem, TColumn>(ulong id, List<ColumnValue<TColumn>> values, SetAction<TItem, ColumnValue<TColumn>> updateAction)
    {
        ICacheItem? itemToUpdate = null;

        if (!uncommittedCache.TryGet(id, out var item))
        {
            // If there isn't an uncommitted item then is there a committed item to update
            if (committedCache.TryGet(id, out item))
            {
                itemToUpdate = (ICacheItem)((ICacheItem)item).Clone()!;
                itemToUpdate.SetCacheRef(itemToUpdate);

                // Add the clone that we're going to update to the
                // cache and update the reference in the reference in the object
                uncommittedCache.Add(id, itemToUpdate);
            }
        }
        else
        {
            itemToUpdate = (ICacheItem)item;
        }
        if (itemToUpdate != null)
        {
            for (int i = 0, length = values.Count; i < length; i++)
            {
                updateAction((TItem)(object)itemToUpdate, values[i]);
            }
        }
    }

    /// <summary>
    /// Not for public use. Use ContainsInCache on the collection object
    /// </summary>
    public bool Contains(ulong id)
    {
        if (IsInTransaction)
        {
            if (UncommitedRemovedIds.Contains(id))
            {
                return false;
            }
            if(uncommittedCache.Contains(id))
            {
                return true;
            }
        }

        return committedCache.Contains(id);
    }

    // FOR LOCKING
    internal bool IsWriteLockHeld => locker.IsWriteLockHeld;
    internal bool IsReadLockHeld => locker.IsReadLockHeld;
    internal void EnterReadLock() => locker.EnterReadLock();
    internal void ExitReadLock() => locker.ExitReadLock();
    internal void EnterWriteLock() => locker.EnterWriteLock();
    internal void ExitWriteLock() => locker.ExitWriteLock();

    /// <summary>
    /// Calling it again on the owning thread changes nothing.
    /// </summary>
    public void BeginTransaction()
    {
        if (!IsInTransaction)
        {
            transactionThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }

    public void Commit()
    {
        if (IsInTransaction)
        {
            // Ownership ends first, and staged removals are applied before the merge. For example,
            // committed {1:A, 2:B} with a staged Remove(1), an update to 2 giving B' and Add(3, C)
            // commits to {2:B', 3:C}.
            transactionThreadId = -1;

            foreach(var item in UncommitedRemovedIds)
            {
                committedCache.Remove(item);
            }

            committedCache.MergeTransactionCache(uncommittedCache);
            uncommittedCache.Clear();
            UncommitedRemovedIds.Clear();
        }
    }

    /// <summary>
    /// UncommitedRemovedIds is cleared here and in Commit, so pending removals do not stay in the set
    /// after either call.
    /// </summary>
    public void Rollback()
    {
        if (IsInTransaction)
        {
            transactionThreadId = -1;
            uncommittedCache.Clear();
            UncommitedRemovedIds.Clear();
        }
    }
}
