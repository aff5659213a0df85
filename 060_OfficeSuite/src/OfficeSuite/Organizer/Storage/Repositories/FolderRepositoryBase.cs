/*
 * Keeps each folder's SubfoldersCount in step as folders are added, moved, put in or taken out of
 * the recycle bin, or removed. A binned folder never counts toward its parent. The transaction
 * hooks work in pairs: each "ing" hook snapshots the rows it will need into the context object,
 * and the matching "ed" hook compares that snapshot with the new rows and writes per-parent count
 * deltas inside the same transaction. The "Committed" hooks then refresh the per-subclass cached
 * folder slots and raise RemovedItems. The cache is filled lazily, on the first read or the first
 * slot access.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Storage.Repositories
{
    /// <summary>
    /// T must be a DataItem that carries a subfolder count, folder flags and a parent id. TColumn
    /// is an enum of the repository's columns.
    /// </summary>
    public abstract class FolderRepositoryBase<T, TColumn> : ObservableDataRepository<T, TColumn>, IFolderRepository<T, TColumn>
        where T : DataItem, IHasSubfoldersCount, IHasReadOnlyFolderFlags, IFolder
        where TColumn : Enum
    {
        /// <summary>
        /// Passed as the modification context when no parent or flag column changes. Being static,
        /// it is shared by every repository of the same closed generic type.
        /// </summary>
        private static List<T> EmptyFolderList = new List<T>();
        /// <summary>
        /// Volatile so the unlocked fast-path check in InitializeCacheIfNecessary sees a value set
        /// by another thread.
        /// </summary>
        private volatile bool isCacheInitialized;
        /// <summary>
        /// The lock is reentrant on the same thread, so if reads during loading call back into
        /// InitializeCacheIfNecessary, this flag makes that nested call return instead of loading
        /// again.
        /// </summary>
        private volatile bool isCacheInitializing;
        /// <summary>
        /// Columns read for the pre-modification snapshot: just enough to compare old and new
        /// parent and flags.
        /// </summary>
        private readonly TColumn[] triggerPartialLoadedColumns;
        /// <summary>
        /// Only parent and flags are kept (AreEqual is used because the generic enum type has no ==
        /// operator); a change to either can move a folder from one parent's count to another.
        /// </summary>
        private readonly HashSet<TColumn> columnsThatAffectSubfoldersCountWhenModified;

        /// <summary>
        /// Exposed so subclasses can serialize their own work with cache initialization.
        /// </summary>
        protected object CacheInitLock { get; } = new object();

        /// <summary>
        /// Slots are supplied by the subclass through a virtual call from the constructor, which
        /// runs before the derived constructor body, so the override may rely on derived field
        /// initializers but not on that body.
        /// </summary>
        private IReadOnlyList<CachedFolder> cachedFolders;

        public FolderRepositoryBase(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.CashingEnabled)
            : base(dataContext, new SharedCache(true), options)
        {
            // IdColumn and the two abstract column properties are likewise read before the derived
            // constructor body runs.
            triggerPartialLoadedColumns =
            [
                IdColumn,
                ParentFolderIdColumn,
                FolderFlagsColumn
            ];

            columnsThatAffectSubfoldersCountWhenModified = new HashSet<TColumn>(triggerPartialLoadedColumns.Where(c => !AreEqual(c, IdColumn)));
            cachedFolders = GetCachedFoldersRegister();
        }

        /// <summary>
        /// Scans all folders and returns direct children only. Root folders, whose parent is null,
        /// never match a folder id.
        /// </summary>
        public IReadOnlyList<T> FindSubfolders(ulong folderId)
        {
            return AsEnumerable().Where(x => x.ParentFolderId == folderId).ToList();
        }

        /// <summary>
        /// Returns the first parentless folder in enumeration order, or null if there is none.
        /// </summary>
        public T FindRoot()
        {
            return AsEnumerable()
                .Where(f => !f.ParentFolderId.HasValue)
                .FirstOrDefault();
        }

        /// <summary>
        /// A folder matches if it shares any bit with folderFlags and its id is in ids. For
        /// example, Recyclebin|X matches a folder flagged only X. A zero mask matches nothing.
        /// </summary>
        public IReadOnlyList<T> FindByFolderFlags(ulong[] ids, FolderFlags folderFlags)
        {
            return AsEnumerable()
                .Where(f => (f.FolderFlags & folderFlags) > 0 && ids.Contains(f.Id))
                .ToArray();
        }

        public IReadOnlyList<T> FindByFolderFlags(FolderFlags folderFlags)
        {
            return AsEnumerable()
                .Where(f => (f.FolderFlags & folderFlags) > 0)
                .ToArray();
        }

        protected abstract TColumn ParentFolderIdColumn { get; }
        protected abstract TColumn FolderFlagsColumn { get; }

        /// <summary>
        /// Raised after a removal commits, with the folders loaded before they were deleted.
        /// </summary>
        public event EventHandler<IReadOnlyList<T>> RemovedItems;

        public override event EventHandler<DataItemIdsEventArgs> RemovedItemIds
        {
            add => ThrowNotSupported();
            remove => ThrowNotSupported(); //we declare a new event which will be invoked after cache is updated. Removing listeners of RemovedItemIds is not supported
        }

        /// <summary>
        /// Both accessors of RemovedItemIds throw, so subscribers must use RemovedItems.
        /// </summary>
        void ThrowNotSupported()
        {
            throw new NotSupportedException("Use RemovedItems event instead");
        }

        protected override void OnAddingItemsInTransaction(IReadOnlyList<T> items)
        {
            base.OnAddingItemsInTransaction(items);
        }

        /// <summary>
        /// Loads all distinct parents of the new folders in one Find. Each new, non-binned child
        /// whose parent was found adds 1 to that parent. For example, three new folders under
        /// parent 5, one of them binned, raise parent 5 by 2. Parents that are not found are
        /// ignored. Every loaded parent is written back before the base hook runs.
        /// </summary>
        protected override void OnAddedItemsInTransaction(IReadOnlyList<T> items)
        {
            Dictionary<ulong, T> parentFolders = Find(items.Where(i => i.ParentFolderId.HasValue).Select(i => i.ParentFolderId.Value).Distinct().ToList()).ToDictionary(i => i.Id, i => i);

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].ParentFolderId.HasValue && !items[i].FolderFlags.HasFlag(FolderFlags.Recyclebin))
                {
                    if (parentFolders.ContainsKey(items[i].ParentFolderId.Value))
                    {
                        parentFolders[items[i].ParentFolderId.Value].SubfoldersCount++;
                    }
                }
            }

            var subfoldersCount = parentFolders.Values.ToArray();
            Update(subfoldersCount);
            base.OnAddedItemsInTransaction(items);
        }

        /// <summary>
        /// Runs before the modification. It collects the ids of every item whose parent or flags
        /// column is being set and loads their current id, parent and flags as the context for
        /// OnModifedItemsInTransaction.
        /// </summary>
        protected override void OnModifyingItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> groupByItemId, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, out object context)
        {
            base.OnModifyingItemsInTransaction(groupByItemId, groupValuesByColumn, groupIdsByColumn, out context);

            HashSet<ulong> ids = null;
            foreach (var column in columnsThatAffectSubfoldersCountWhenModified)
            {
                if (groupValuesByColumn.TryGetValue(column, out NullableDictionary<object, List<ulong>> folders))
                {
                    ids ??= new HashSet<ulong>();

                    foreach (var kv in folders)
                    {
                        ids.UnionWith(kv.Value);
                    }
                }
            }

            // A null set gives null for the count test, so both "no affected column" and "no ids"
            // fall back to the empty list rather than null.
            context = ids?.Count > 0 ? FindPartial(ids.ToList(), triggerPartialLoadedColumns) : EmptyFolderList;
        }

        /// <summary>
        /// Compares each snapshot row with the row as it is now. On a parent change, the old parent
        /// loses 1 unless the folder was binned, and the new parent gains 1 unless it is binned
        /// now. For example, folder 9 moving from parent 1 to parent 2, unbinned throughout, gives
        /// diff {1: -1, 2: +1}. With the parent unchanged, only a flip of the Recyclebin flag
        /// adjusts the count.
        /// </summary>
        protected override void OnModifedItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> groupByItemId, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
        {
            if (context != null)
            {
                var oldFolders = (IReadOnlyList<T>)context;
                // Reloads every modified id. Snapshot folders that are no longer found are skipped
                // by the lookup check.
                var data = Find(groupByItemId.Keys.ToArray()).ToDictionary(item => item.Id, item => item);

                var diff = new Dictionary<ulong, int>();
                for (int i = 0; i < oldFolders.Count; i++)
                {
                    if (data.ContainsKey(oldFolders[i].Id))
                    {
                        if (data[oldFolders[i].Id].ParentFolderId != oldFolders[i].ParentFolderId)
                        {
                            if (oldFolders[i].ParentFolderId.HasValue && !oldFolders[i].FolderFlags.HasFlag(FolderFlags.Recyclebin))
                            {
                                if (!diff.ContainsKey(oldFolders[i].ParentFolderId.Value))
                                {
                                    diff.Add(oldFolders[i].ParentFolderId.Value, 0);
                                }

                                diff[oldFolders[i].ParentFolderId.Value]--;
                            }

                            if (data[oldFolders[i].Id].ParentFolderId.HasValue && !data[oldFolders[i].Id].FolderFlags.HasFlag(FolderFlags.Recyclebin))
                            {
                                if (!diff.ContainsKey(data[oldFolders[i].Id].ParentFolderId.Value))
                                {
                                    diff.Add(data[oldFolders[i].Id].ParentFolderId.Value, 0);
                                }

                                diff[data[oldFolders[i].Id].ParentFolderId.Value]++;
                            }
                        }
                        else
                        {
                            if (data[oldFolders[i].Id].FolderFlags != oldFolders[i].FolderFlags && oldFolders[i].ParentFolderId.HasValue)
                            {
                                // Binning a folder with an unchanged parent removes it from that
                                // parent's count; taking it out of the bin adds it back. A
                                // folder without a parent has no count to change and is skipped.
                                if (data[oldFolders[i].Id].FolderFlags.HasFlag(FolderFlags.Recyclebin) && !oldFolders[i].FolderFlags.HasFlag(FolderFlags.Recyclebin))
                                {
                                    if (!diff.ContainsKey(oldFolders[i].ParentFolderId.Value))
                                    {
                                        diff.Add(oldFolders[i].ParentFolderId.Value, 0);
                                    }

                                    // The parent is unchanged in this branch, so the new row's
                                    // parent id is the same key that was added to diff just above.
                                    diff[data[oldFolders[i].Id].ParentFolderId.Value]--;
                                }
                                else if (!data[oldFolders[i].Id].FolderFlags.HasFlag(FolderFlags.Recyclebin) && oldFolders[i].FolderFlags.HasFlag(FolderFlags.Recyclebin))
                                {
                                    if (!diff.ContainsKey(oldFolders[i].ParentFolderId.Value))
                                    {
                                        diff.Add(oldFolders[i].ParentFolderId.Value, 0);
                                    }

                                    diff[data[oldFolders[i].Id].ParentFolderId.Value]++;
                                }
                            }
                        }
                    }
                }

                // Deltas are summed per parent first, so each affected parent is loaded and
                // written once.
                if (diff.Any())
                {
                    var folders = Find(diff.Keys.ToArray());

                    for (int i = 0; i < folders.Count; i++)
                    {
                        // The count is cast to int so a negative delta can be added, then cast
                        // back to ulong.
                        folders[i].SubfoldersCount = (ulong)((int)folders[i].SubfoldersCount + diff[folders[i].Id]);
                    }

                    Update(folders);
                }
            }

            // The base hook runs only after the parent counts have been written.
            base.OnModifedItemsInTransaction(groupByItemId, groupValuesByColumn, groupIdsByColumn, context);
        }

        /// <summary>
        /// Replaces the base context with the full rows of the folders being removed; after
        /// deletion they could no longer be loaded. OnRemovedItemsInTransaction and
        /// OnRemovedItemsCommitted both read this list.
        /// </summary>
        protected override void OnRemovingItemsInTransaction(IReadOnlyList<T> items, out IReadOnlyList<ulong> ids, out object context)
        {
            base.OnRemovingItemsInTransaction(items, out ids, out context);

            context = Find(items.Select(i => i.Id).ToList());
        }

        /// <summary>
        /// Every read first makes sure the folder cache has been filled.
        /// </summary>
        protected override void OnBeforeReadExecuted()
        {
            base.OnBeforeReadExecuted();
            InitializeCacheIfNecessary();
        }

        /// <summary>
        /// Double-checked locking: the unlocked test avoids the lock once loading is done, and the
        /// second test under the lock stops two threads from both loading.
        /// </summary>
        protected void InitializeCacheIfNecessary()
        {
            if (!isCacheInitialized)
            {
                lock (CacheInitLock)
                {
                    if (!isCacheInitialized && !isCacheInitializing)
                    {
                        isCacheInitializing = true;

                        try
                        {
                            // All folders are loaded inside one transaction and each is offered to
                            // UpdateCachedFolder, which decides which slot, if any, it fills.
                            using (var transaction = BeginTransaction())
                            {
                                var ids = GetAllIds();

                                foreach (var folder in Find(ids))
                                {
                                    UpdateCachedFolder(folder);
                                }

                                // isCacheInitialized is set only after commit. If loading throws,
                                // isCacheInitializing is cleared and a later call retries.
                                transaction.Commit();
                            }
                        }
                        finally
                        {
                            isCacheInitializing = false;
                        }

                        isCacheInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Default does nothing; subclasses store the folder in the matching CachedFolder slot.
        /// </summary>
        protected virtual void UpdateCachedFolder(T folder)
        {
        }

        /// <summary>
        /// Default has no slots, so the removal and modification cache loops do nothing.
        /// </summary>
        protected virtual IReadOnlyList<CachedFolder> GetCachedFoldersRegister()
        {
            return Array.Empty<CachedFolder>();
        }

        /// <summary>
        /// Default returns no columns, so OnModifedItemsCommitted never refreshes the cache.
        /// </summary>
        protected virtual IReadOnlyList<TColumn> GetCacheFolderSpecificColumns()
        {
            return Array.Empty<TColumn>();
        }

        /// <summary>
        /// Each removed, non-binned folder takes 1 off its parent, and its direct children are
        /// collected. Those children then get a null parent and become parentless. For example,
        /// deleting folder 3 under parent 1 with children 4 and 5 lowers parent 1 by 1 and detaches
        /// 4 and 5.
        /// </summary>
        protected override void OnRemovedItemsInTransaction(IReadOnlyList<ulong> ids, object context)
        {
            if (context != null)
            {
                var items = (IReadOnlyList<T>)context;

                List<T> subfolders = new List<T>();

                Dictionary<ulong, int> diff = new Dictionary<ulong, int>();
                foreach (var item in items)
                {
                    if (item.ParentFolderId.HasValue && !item.FolderFlags.HasFlag(FolderFlags.Recyclebin))
                    {
                        if (!diff.ContainsKey(item.ParentFolderId.Value))
                        {
                            diff.Add(item.ParentFolderId.Value, 0);
                        }

                        diff[item.ParentFolderId.Value]--;
                    }

                    subfolders.AddRange(FindSubfolders(item.Id));
                }

                if (diff.Any())
                {
                    var folders = Find(diff.Keys.ToArray());

                    for (int i = 0; i < folders.Count; i++)
                    {
                        folders[i].SubfoldersCount = (ulong)((int)folders[i].SubfoldersCount + diff[folders[i].Id]);
                    }

                    Update(folders);
                }

                foreach (var subfolder in subfolders)
                {
                    subfolder.ParentFolderId = default;
                }

                Update(subfolders);
            }

            base.OnRemovedItemsInTransaction(ids, context);
        }

        /// <summary>
        /// Runs after commit, so cache slots and listeners see only removals that really happened.
        /// Slots holding removed folders are emptied before RemovedItems is raised.
        /// </summary>
        protected override void OnRemovedItemsCommitted(IReadOnlyList<ulong> ids, object context)
        {
            RemoveCachedFolders(ids);

            var items = (IReadOnlyList<T>)context;
            RemovedItems?.Invoke(this, items);
        }

        /// <summary>
        /// Looks the column up in the base's field-to-column-name map.
        /// </summary>
        public string GetColumnName(TColumn folderColumn)
        {
            return FieldsToColumnNameMap[folderColumn];
        }

        /// <summary>
        /// Deletes direct children only. Their own children are detached to parentless by
        /// OnRemovedItemsInTransaction rather than deleted.
        /// </summary>
        public void DeleteSubfolders(ulong parentFolderId)
        {
            var subfolders = FindSubfolders(parentFolderId);
            Delete(subfolders);
        }

        /// <summary>
        /// The folders are offered to the cache only after commit, so a rolled-back add never
        /// reaches a slot.
        /// </summary>
        protected override void OnAddedItemsCommitted(IReadOnlyList<T> items)
        {
            foreach (var item in items)
            {
                UpdateCachedFolder(item);
            }

            base.OnAddedItemsCommitted(items);
        }

        /// <summary>
        /// The cache is refreshed only if one of the subclass's cache-specific columns was
        /// modified.
        /// </summary>
        protected override void OnModifedItemsCommitted(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
        {
            bool shouldUpdateCache = false;

            foreach (var seciticColumn in GetCacheFolderSpecificColumns())
            {
                if (groupValuesByColumn.Keys.Contains(seciticColumn))
                {
                    shouldUpdateCache = true;
                    break;
                }
            }

            if (shouldUpdateCache)
            {
                var modifiedIds = new HashSet<ulong>(values.Keys);
                List<ulong> cachedFoldersToUpdate = null;

                // A slot holding a modified folder marks that id for reload. The list stays null
                // only when there are no slots.
                foreach (var cachedFolder in cachedFolders)
                {
                    cachedFoldersToUpdate ??= new List<ulong>();

                    var value = cachedFolder.GetValue();
                    if (value != null)
                    {
                        if (modifiedIds.Contains(value.Id))
                        {
                            cachedFoldersToUpdate.Add(value.Id);
                        }
                    }
                    else
                    {
                        // An empty slot might be filled by any modified folder, so every modified
                        // id is reloaded instead.
                        cachedFoldersToUpdate.Clear();
                        cachedFoldersToUpdate.AddRange(values.Keys);
                        break;
                    }
                }

                if (cachedFoldersToUpdate != null)
                {
                    var all = Find(cachedFoldersToUpdate);
                    foreach (var folder in all)
                    {
                        UpdateCachedFolder(folder);
                    }
                }
            }

            base.OnModifedItemsCommitted(values, groupValuesByColumn, groupIdsByColumn, context);
        }

        /// <summary>
        /// Empties every slot whose folder id is in the removed set.
        /// </summary>
        private void RemoveCachedFolders(IReadOnlyList<ulong> ids)
        {
            HashSet<ulong> idsSet = new HashSet<ulong>(ids);

            foreach (var cachedFolder in cachedFolders)
            {
                var folder = cachedFolder.GetValue();
                if (folder != null)
                {
                    if (idsSet.Contains(folder.Id))
                    {
                        cachedFolder.SetValue(default);
                    }
                }
            }
        }

        /// <summary>
        /// One lockable slot for a single folder. Reads go through lazy cache initialization, and a
        /// stored folder is frozen before it is visible.
        /// </summary>
        protected class CachedFolder
        {
            private T folder;
            private readonly FolderRepositoryBase<T, TColumn> folderRepository;
            private object syncRoot = new object();

            public CachedFolder(FolderRepositoryBase<T, TColumn> folderRepository)
            {
                this.folderRepository = folderRepository;
            }

            public T GetValue()
            {
                // Initialization may itself call SetValue on this slot, so it runs before the slot
                // lock is taken.
                folderRepository.InitializeCacheIfNecessary();

                lock (syncRoot)
                {
                    return folder;
                }
            }

            public void SetValue(T value)
            {
                lock (syncRoot)
                {
                    folder = value;

                    if (folder != null)
                    {
                        // Freezing happens under the lock, so GetValue never returns a folder that
                        // has not yet been frozen.
                        folder.Freeze();
                    }
                }
            }
        }
    }
}
