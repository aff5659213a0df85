/*
 * Serves a key-value store kept in a database file, with in-memory caches that track the database
 * by version id. Writes commit through a writer, mark the memory state stale and queue a sync
 * request. A background loop then reads rows whose version id is above the last one seen,
 * invalidates cached values, loads new key names and queues the changed keys. A second loop raises
 * KeysChanged for them and, when a cross-process handler exists, triggers it after a short random
 * delay. Public members first wait for the initial sync started by the constructor, and reads also
 * sync on the caller's thread when the state is stale.
 */
using System.IO;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Channels;
using QuareFen.LocalStorage.SQLite;
using QuareFen.Threading;
using QuareFen.Core.Contracts;

namespace QuareFen.LocalStorage;

/// <summary>
/// Key value service class.
/// <br>
/// Service for getting and storing values with key.
/// <br>
/// Supports inter-process and multi-threading.
/// KeyValueService objects created for multiple instances can share the same storage
/// as long as they use the same fileName argument in their constructor.
/// </summary>
/// <remarks>
/// Each KeyValueService object has an in-memory state that it refreshes when the storage has changed.
/// <i><u>There might be a small delay between operations in one instance of KeyValueService object and
/// another instance of KeyValueService object.</u></i>
/// </remarks>
public partial class KeyValueService : IDisposable
{
    /// <summary>
    /// Cached values by row id, used only under its SyncRoot; each sync calls Invalidate with every
    /// changed id and its new version id.
    /// </summary>
    private readonly ValueCache valueCache;
    private readonly DataStorage dataStorage;
    private readonly PreparedDataCommands dataCommands;
    /// <summary>
    /// Maps keys to row ids and back, used only under its SyncRoot; HighestId is compared with the
    /// database's highest id to decide when new key names must be loaded. When both this lock and
    /// valueCache.SyncRoot are held, this one is taken first.
    /// </summary>
    private readonly KeyIdCache keysCache;
    private readonly CategoryService categoryService;
    private readonly CancellationTokenSource cancellationTokenSource = new();
    private readonly Random random = new();
    /// <summary>
    /// Serializes syncs between the background loop, readers going through
    /// SyncInMemoryStateWithDataStoreIfNecessary and each SetValuesAtomic attempt.
    /// </summary>
    private readonly object memoryCacheSyncLock = new();
    private readonly string fileName;
    private readonly bool useMemoryCache;

    /// <summary>
    /// Highest version id already applied to the caches; each sync reads only rows above it and
    /// then raises it.
    /// </summary>
    private LastKnownVersionId lastKnownVersionId = new();
    /// <summary>
    /// Marks the caches stale; InvalidateMemoryState sets it, and every sync path checks it before
    /// reading the database.
    /// </summary>
    private readonly MemoryStateValidity memoryStateValidity = new();
    /// <summary>
    /// Holds 0 or 1 and changes only through Interlocked: 1 means a delayed cross-process trigger
    /// is pending, so later change batches do not schedule another.
    /// </summary>
    private int hasScheduledTriggerDataStoreHasChangedEvent;
    /// <summary>
    /// Set in InitializeAsync's finally block, so callers blocked in EnsureInitialized are released
    /// even when the initial sync throws.
    /// </summary>
    private readonly ManualResetEventSlim initializationCompleted = new(false);

    /// <summary>
    /// Its token stops both worker loops and cancels a pending delayed trigger; the loops then
    /// still drain what is left in their channels.
    /// </summary>
    private readonly CancellationTokenSource keyChangedEventLoopCancellationTokenSource = new();
    /// <summary>
    /// Unbounded, so TryWrite accepts every request while the channel is open; surplus requests
    /// cost little because a sync does nothing once the state is valid.
    /// </summary>
    private Channel<MemoryCacheSyncRequest> memoryCacheSyncChannel = Channel.CreateUnbounded<MemoryCacheSyncRequest>();
    /// <summary>
    /// Batches of changed keys written by syncs and read by RunKeyChangeEventsLoop.
    /// </summary>
    private Channel<IEnumerable<Key>> keyChangeEventsChannel = Channel.CreateUnbounded<IEnumerable<Key>>();
    private volatile bool disposedValue;
    /// <summary>
    /// Assigned only after the initial sync in InitializeAsync; completes when both worker loops
    /// have finished draining.
    /// </summary>
    private Task memorySyncAndRaiseEventWorkersComplete;

    /// <summary>
    /// Both are set only when a factory is passed; the Owned wrapper is kept alongside its Value,
    /// which receives Signaled and Trigger.
    /// </summary>
    private readonly Owned<ICrossProcessEventHandler>? ownedDataStoreHasChangedEvent;
    private readonly ICrossProcessEventHandler? dataStoreHasChangedEvent;

    /// <summary>
    /// Constructor for KeyValueService
    /// </summary>
    /// <param name="fileName">Complete path to the file/database</param>
    /// <param name="useMemoryCache">If true, the returned SetValue objects are cached in memory for faster read</param>
    public KeyValueService(string fileName, bool useMemoryCache)
    {
        valueCache = new ValueCache();
        dataStorage = new DataStorage(fileName);
        dataCommands = new PreparedDataCommands(dataStorage);
        keysCache = new KeyIdCache();
        categoryService = new CategoryService(dataStorage, dataCommands);
        this.fileName = fileName;
        this.useMemoryCache = useMemoryCache;

        // Started without awaiting and with errors discarded; every public member blocks in
        // EnsureInitialized until it has finished.
        InitializeAsync().Forget(ErrorHandler.DoNothing);
    }

    /// <summary>
    /// Constructor for KeyValueService with change notification between processes,
    /// which works based on inter-process events
    /// </summary>
    /// <param name="fileName">Complete path to the file/database</param>
    /// <param name="useMemoryCache">If true, the returned SetValue objects are cached in memory for faster read</param>
    /// <param name="crossProcessEventHandlerFactory">cross process event factory</param>
    public KeyValueService(
        string fileName,
        bool useMemoryCache,
        Func<string, Owned<ICrossProcessEventHandler>>? crossProcessEventHandlerFactory)
        : this(fileName, useMemoryCache)
    {
        if (crossProcessEventHandlerFactory != null)
        {
            // Only the file-name part names the cross-process event, e.g. a store opened as
            // data/cache/app.db passes app.db; this.fileName keeps the full path.
            fileName = Path.GetFileName(fileName);
            ownedDataStoreHasChangedEvent = crossProcessEventHandlerFactory.Invoke(fileName);
            dataStoreHasChangedEvent = ownedDataStoreHasChangedEvent.Value;
            // Subscribed after the chained constructor has already started InitializeAsync.
            dataStoreHasChangedEvent.Signaled += DataStoreHasChangedEvent_Signaled;
        }
    }

    /// <summary>
    /// Another process reported a change: mark the caches stale and queue a sync that raises
    /// KeysChanged for whatever it finds.
    /// </summary>
    private void DataStoreHasChangedEvent_Signaled(object? sender, EventArgs e)
    {
        InvalidateMemoryState();
        SendMemoryCacheSyncRequest(true);
    }

    internal void InvalidateMemoryState()
    {
        memoryStateValidity.Invalidate();
    }

    private async Task InitializeAsync()
    {
        try
        {
            CancellationToken cancellationToken = keyChangedEventLoopCancellationTokenSource.Token;
            // The first sync runs on the thread pool with events off, so keys already in the file
            // are loaded without being reported as changes.
            await Task
                .Run(
                    () =>
                    {
                        SyncInMemoryStateWithDataStoreIfNotValid(false);
                    })
                .ConfigureAwait(false);

            // The worker loops start only after the initial sync; requests queued before this wait
            // in the channel and are handled then.
            memorySyncAndRaiseEventWorkersComplete = RunMemoryCacheAndRaiseEventReaderAsync(
                memoryCacheSyncChannel.Reader,
                keyChangeEventsChannel.Reader,
                cancellationToken);
        }
        finally
        {
            initializationCompleted.Set();
        }
    }

    /// <summary>
    /// Applies queued requests one at a time on this loop; cancellation ends the await foreach
    /// quietly and leftover requests are still applied below.
    /// </summary>
    private async Task RunMemoryCacheSyncLoop(
        ChannelReader<MemoryCacheSyncRequest> reader,
        CancellationToken cancellationToken)
    {
        try
        {
            await foreach (MemoryCacheSyncRequest cc in reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
            {
                SyncInMemoryStateWithDataStoreIfNotValid(cc.RaiseEvents);
            }
        }
        catch (OperationCanceledException)
        {
        }

        // Drain to make sure we don't miss anything
        while (reader.TryRead(out MemoryCacheSyncRequest cc))
        {
            SyncInMemoryStateWithDataStoreIfNotValid(cc.RaiseEvents);
        }
    }

    /// <summary>
    /// Runs both loops on the same token and finishes when both have; the event loop gets the sync
    /// loop's task so it can wait for that loop's drain.
    /// </summary>
    private async Task RunMemoryCacheAndRaiseEventReaderAsync(
        ChannelReader<MemoryCacheSyncRequest> memoryCacheSyncRequestReader,
        ChannelReader<IEnumerable<Key>> keyChangedEventsReader,
        CancellationToken cancellationToken)
    {
        Task memoryCacheSyncLoopComplete = RunMemoryCacheSyncLoop(memoryCacheSyncRequestReader, cancellationToken);
        Task keyChangeEventsComplete = RunKeyChangeEventsLoop(keyChangedEventsReader, memoryCacheSyncLoopComplete, cancellationToken);

        await Task.WhenAll(memoryCacheSyncLoopComplete, keyChangeEventsComplete).ConfigureAwait(false);
    }

    /// <summary>
    /// Raises KeysChanged on this loop for each batch, then schedules a delayed cross-process
    /// trigger.
    /// </summary>
    private async Task RunKeyChangeEventsLoop(
        ChannelReader<IEnumerable<Key>> reader,
        Task memoryCacheSyncLoopComplete,
        CancellationToken cancellationToken)
    {
        try
        {
            await foreach (IEnumerable<Key> keysChanged in reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
            {
                OnKeysChanged(keysChanged);
                ScheduleRaiseDataStoreHasChangedEventAfterTimeoutAsync(cancellationToken).Forget(ErrorHandler.DoNothing);
            }
        }
        catch (OperationCanceledException)
        {
        }

        // The sync loop's drain can still write key batches into this channel, so it must finish
        // before this channel is drained.
        await memoryCacheSyncLoopComplete.ConfigureAwait(false);

        bool hasEvents = false;
        while (reader.TryRead(out IEnumerable<Key>? keysChanged))
        {
            hasEvents = true;
            OnKeysChanged(keysChanged);
        }

        // A pending delayed trigger is cancelled by the same token and leaves the flag at 1, so it
        // is fired here instead; the exchange also resets the flag to 0. Any batch found by the
        // drain fires it as well.
        if (Interlocked.CompareExchange(ref hasScheduledTriggerDataStoreHasChangedEvent, 0, 1) == 1
            || hasEvents)
        {
            TriggerDataStoreHasChangedEvent();
        }
    }

    /// <summary>
    /// Cheap check outside the lock, then a recheck inside it, so concurrent callers that find the
    /// state stale sync only once between them.
    /// </summary>
    private void SyncInMemoryStateWithDataStoreIfNotValid(bool raiseChangeEvent)
    {
        if (!memoryStateValidity.IsValid(out long validityState))
        {
            lock (memoryCacheSyncLock)
            {
                // Repeats because an invalidation can arrive while the sync runs; the state read
                // by IsValid is passed to TryMakeValid, and the loop ends only when IsValid
                // returns true.
                while (!memoryStateValidity.IsValid(out validityState))
                {
                    SyncInMemoryStateWithDataStore(raiseChangeEvent);
                    memoryStateValidity.TryMakeValid(validityState);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for reads: after the initial sync, a read following a local commit finds the
    /// state stale and syncs on its own thread, without waiting for the worker.
    /// </summary>
    private void SyncInMemoryStateWithDataStoreIfNecessary()
    {
        EnsureInitialized();
        SyncInMemoryStateWithDataStoreIfNotValid(true);
    }

    private void EnsureInitialized()
    {
        if (!initializationCompleted.IsSet)
        {
            initializationCompleted.Wait();
        }
    }

    private void RaiseError(Exception ex)
    {
        Error?.Invoke(this, new LocalStorageErrorEventArgs(ex));
    }

    /// <summary>
    /// Synchronizes the cached state with the database. If new values are found and raiseChangeEvent is true,
    /// the changed keys are queued for the KeysChanged event.
    /// </summary>
    private void SyncInMemoryStateWithDataStore(bool raiseChangeEvent)
    {
        try
        {
            using var reader = CreateKeyValueReader();
            // Rows with a version id above this value are the changes since the last sync; maxId
            // and maxVersionId come back as out values.
            long lastKnownVersionIdValue = lastKnownVersionId.Get();
            IReadOnlyList<(long id, long versionId)>? keysLatestVersion
                    = reader.GetIdAndVersionIdHavingVersionIdGreaterThan(
                        lastKnownVersionIdValue,
                        out long maxId,
                        out long maxVersionId);

            // No changed rows means nothing to invalidate, no new keys and no event.
            if (keysLatestVersion is { Count: > 0 })
            {
                lock (valueCache.SyncRoot)
                {
                    if (keysLatestVersion is { Count: > 0 })
                    {
                        for (int i = 0; i < keysLatestVersion.Count; i++)
                        {
                            valueCache.Invalidate(keysLatestVersion[i].id, keysLatestVersion[i].versionId);
                        }
                    }
                }

                // Raised only after the changed ids are invalidated, so the next sync does not
                // skip a version that has not been applied.
                lastKnownVersionId.SetIfGreater(maxVersionId);

                bool needToUpdateKeysCache = false;
                long keysCacheHighestIdValue;
                lock (keysCache.SyncRoot)
                {
                    keysCacheHighestIdValue = keysCache.HighestId;
                    // New keys are loaded only when the database's id passes the cached one; e.g.
                    // HighestId 40 and maxId 43 reads the keys after id 40.
                    needToUpdateKeysCache = keysCacheHighestIdValue < maxId;
                }

                if (needToUpdateKeysCache)
                {
                    UpdateKeysCache(keysCacheHighestIdValue);
                }

                // Every sync passes true except the initial one in InitializeAsync.
                if (raiseChangeEvent)
                {
                    RaiseChangeEvent(keysLatestVersion);
                }
            }
        }
        catch (Exception ex)
        {
            RaiseError(ex);
        }
    }

    private void RaiseChangeEvent(
        IReadOnlyList<(long id, long versionId)> idVersionIdPairs)
    {
        var keysChanged = new List<Key>(idVersionIdPairs.Count);

        lock (keysCache.SyncRoot)
        {
            foreach ((long id, _) in idVersionIdPairs)
            {
                // Runs after UpdateKeysCache in the same sync, so the key cache already holds ids
                // of keys created since the last sync.
                keysCache.TryGet(id, out Key key);
                keysChanged.Add(key);
            }
        }

        // Handed to the event loop rather than raised here, so KeysChanged handlers never run
        // inside a sync or under its lock.
        keyChangeEventsChannel.Writer.TryWrite(keysChanged);
    }

    /// <summary>
    /// Storage is read outside the key cache lock; the lock is taken only to add the new entries,
    /// each with its category name resolved.
    /// </summary>
    private void UpdateKeysCache(long lastKnownId)
    {
        IReadOnlyList<StorageKey>? storageKeys;

        // Read entries after the lastKnownId
        using (var reader = new KeyValueReader(dataStorage, dataCommands))
        {
            storageKeys = reader.ReadStorageKeys(lastKnownId);
        }

        if (storageKeys is { Count: > 0 })
        {
            lock (keysCache.SyncRoot)
            {
                foreach (StorageKey storageKey in storageKeys)
                {
                    keysCache.Add(storageKey.Id, new Key(storageKey.Name, categoryService.GetCategoryName(storageKey.CategoryId)));
                }
            }
        }
    }

    /// <summary>
    /// Resolves keys to ids first; a key missing from the key cache gets id -1 and is left out of
    /// the result without a database lookup.
    /// </summary>
    private VersionedKeyValueDictionary GetValuesInternal(IReadOnlyList<Key> keys)
    {
        var ids = new long[keys.Count];

        VersionedKeyValueDictionary results = new();

        lock (keysCache.SyncRoot)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                if (keysCache.TryGet(keys[i], out long id))
                {
                    ids[i] = id;
                }
                else
                {
                    ids[i] = -1;
                }
            }
        }

        if (ids.Length > 0)
        {
            if (useMemoryCache)
            {
                var keysNotFoundInCache = new List<long>(keys.Count);
                lock (valueCache.SyncRoot)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Skips the -1 marker of keys with no known id.
                        if (ids[i] > 0)
                        {
                            if (valueCache.TryGet(ids[i], out StorageValue keyValue))
                            {
                                results.Add(keys[i], keyValue);
                            }
                            else
                            {
                                keysNotFoundInCache.Add(ids[i]);
                            }
                        }
                    }
                }

                if (keysNotFoundInCache.Count > 0)
                {
                    try
                    {
                        // keys.Count == 1 selects the single-value read; a database failure is
                        // raised through Error and the values found so far are still returned.
                        KeyValueReaderReadValues(results, keysNotFoundInCache, keys.Count == 1);
                    }
                    catch (Exception ex)
                    {
                        RaiseError(ex);
                    }
                }
            }
            else
            {
                try
                {
                    // Deferred filter over ids; HasSingle chooses between the single-value read
                    // and the batch read.
                    IEnumerable<long> idsFound = ids.Where(id => id > 0);
                    bool isSingleItem = idsFound.HasSingle();
                    KeyValueReaderReadValues(results, idsFound, isSingleItem);
                }
                catch (Exception ex)
                {
                    RaiseError(ex);
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Reads outside any lock, then under the key cache lock and the value cache lock, in that
    /// order, maps each row id back to its key, caches the value and adds it to values. The value
    /// cache is filled here whether or not useMemoryCache is set.
    /// </summary>
    private void KeyValueReaderReadValues(VersionedKeyValueDictionary values, IEnumerable<long> ids, bool isSingleItem)
    {
        IReadOnlyList<StorageValue> keyValues = null;

        using (KeyValueReader kvReader = CreateKeyValueReader())
        {
            if (isSingleItem)
            {
                var singleItem = new List<StorageValue>(1);
                // With isSingleItem the first id is read alone, and a missing row gives an empty
                // list.
                if (kvReader.TryGetValue(ids.First(), out StorageValue kv))
                {
                    singleItem.Add(kv);
                }

                keyValues = singleItem;
            }
            else
            {
                keyValues = kvReader.GetValues(ids);
            }
        }

        lock (keysCache.SyncRoot)
        {
            lock (valueCache.SyncRoot)
            {
                for (int i = 0; i < keyValues.Count; i++)
                {
                    StorageValue keyValue = keyValues[i];
                    keysCache.TryGet(keyValue.Id, out Key key);
                    valueCache.TryAddOrUpdate(keyValue.Id, keyValue);
                    values.Add(key, keyValue);
                }
            }
        }
    }

    /// <summary>
    /// A key unknown to the key cache returns false without querying the database.
    /// </summary>
    private bool TryGetValueInternal(Key key, out StorageValue value)
    {
        bool keyExists;
        long id;
        lock (keysCache.SyncRoot)
        {
            keyExists = keysCache.TryGet(key, out id);
        }

        if (keyExists)
        {
            if (useMemoryCache)
            {
                bool isValueRead;
                lock (valueCache.SyncRoot)
                {
                    isValueRead = valueCache.TryGet(id, out value);
                }

                if (isValueRead)
                {
                    return true;
                }

                // Cache miss: read from the database and, on success, store the value in the cache
                // for later reads; a failure is raised through Error and ends in the NotSet
                // result.
                try
                {
                    using (KeyValueReader reader = CreateKeyValueReader())
                    {
                        isValueRead = reader.TryGetValue(id, out value);
                    }
                }
                catch (Exception ex)
                {
                    RaiseError(ex);
                }

                if (isValueRead)
                {
                    lock (valueCache.SyncRoot)
                    {
                        valueCache.TryAddOrUpdate(id, value);
                    }

                    return true;
                }
            }
            else
            {
                try
                {
                    using (KeyValueReader reader = CreateKeyValueReader())
                    {
                        return reader.TryGetValue(id, out value);
                    }
                }
                catch (Exception ex)
                {
                    RaiseError(ex);
                }
            }
        }

        // Reached for unknown keys, rows missing from the database and failed reads.
        value = StorageValue.NotSet;
        return false;
    }

    /// <summary>
    /// Gets the values for multiple keys
    /// </summary>
    /// <param name="keys">The keys</param>
    public IReadOnlyDictionary<Key, object?> GetValues(IEnumerable<Key> keys)
    {
        // The sync runs before keys is checked for null.
        SyncInMemoryStateWithDataStoreIfNecessary();

        ArgumentNullException.ThrowIfNull(keys);

        return GetValuesInternal(keys.ToArray());
    }

    /// <summary>
    /// Tries to get a single value for a given key
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">The value</param>
    /// <returns>True if the value was successfuly read, false otherwise</returns>
    public bool TryGetValue(Key key, out object? value)
    {
        SyncInMemoryStateWithDataStoreIfNecessary();

        // A row marked deleted counts as absent, so value is null and the result false.
        if (TryGetValueInternal(key, out StorageValue direct)
            && !direct.IsDeleted)
        {
            value = direct.Value;
            return true;
        }

        value = null;
        return false;
    }

    /// <summary>
    /// Sets the values atomically and under concurrency control
    /// </summary>
    /// <param name="keys">The keys</param>
    /// <param name="dataProviderCallback">The data provider callback</param>
    public void SetValuesAtomic(
        IEnumerable<Key> keys,
        Func<IEnumerable<Key>, IKeyValueLookup<Key, object?>, IEnumerable<KeyValuePair<Key, object?>>> dataProviderCallback)
    {
        ArgumentNullException.ThrowIfNull(keys);
        ArgumentNullException.ThrowIfNull(dataProviderCallback);
        EnsureInitialized();

        // Each conflict re-syncs, re-reads and calls dataProviderCallback again, so the callback
        // can run up to 100 times.
        const int maxIterations = 100;

        int nIterations = 0;
        var completed = false;
        while (nIterations < maxIterations && !completed)
        {
            // Syncs unconditionally rather than only when stale, so the version ids read next are
            // current for the optimistic checks.
            lock (memoryCacheSyncLock)
            {
                SyncInMemoryStateWithDataStore(true);
            }

            VersionedKeyValueDictionary currentValues = GetValuesInternal(keys.ToArray());

            IKeyValueLookup<Key, StorageValue> lookup = currentValues;
            IEnumerable<KeyValuePair<Key, object?>> newValues = dataProviderCallback(keys, currentValues);

            // A ConcurrencyControlException from any write or from WriteChanges drops this attempt
            // and retries; any other exception is raised through Error and ends the loop without
            // throwing.
            try
            {
                using var kvWriter = new KeyValueWriterWithConcurrencyControl(dataStorage, dataCommands);
                foreach (KeyValuePair<Key, object?> item in newValues)
                {
                    // Keys absent from currentValues are created and conflict if another writer
                    // created them first; present keys are updated against the version id read in
                    // this attempt.
                    if (!currentValues.ContainsKey(item.Key))
                    {
                        Category category = categoryService.GetCategory(item.Key.Category);
                        kvWriter.CreateNew(item.Key.Name, category.Id, item.Value, out long id);
                    }
                    else
                    {
                        long id;
                        lock (keysCache.SyncRoot)
                        {
                            keysCache.TryGet(item.Key, out id);
                        }

                        kvWriter.SetValue(id, item.Value, lookup[item.Key].VersionId);
                    }
                }

                WriteChanges(kvWriter);

                completed = true;
            }
            catch (ConcurrencyControlException)
            {
                // Retry
                ++nIterations;
            }
            catch (Exception ex)
            {
                RaiseError(ex);
                break;
            }
        }

        // Reached only after 100 conflicts; the other exits leave nIterations below the limit.
        if (nIterations >= maxIterations)
        {
            throw new InvalidOperationException("Maximum retry count exceeded");
        }
    }

    /// <summary>
    /// Sets a value
    /// </summary>
    /// <param name="key">The key</param>
    /// <param name="value">The value</param>
    public void SetValue(Key key, object? value)
    {
        // Only null arguments throw; every failure after this is reported through Error instead.
        ArgumentNullException.ThrowIfNull(key);

        try
        {
            EnsureInitialized();
            using KeyValueWriterWithoutConcurrencyControl kvWriter = CreateKeyValueWriterWithoutConcurrencyControl();
            SetValueInternal(kvWriter, key, value);
            WriteChanges(kvWriter);
        }
        catch (Exception ex)
        {
            RaiseError(ex);
        }
    }

    /// <summary>
    /// Sets multiple values atomically
    /// </summary>
    /// <param name="keyValuePairs">The key value pairs</param>
    public void SetValues(IKeyValueEnumerable<Key, object?> keyValuePairs)
    {
        ArgumentNullException.ThrowIfNull(keyValuePairs);
        try
        {
            EnsureInitialized();

            using KeyValueWriterWithoutConcurrencyControl kvWriter = CreateKeyValueWriterWithoutConcurrencyControl();
            foreach (KeyValuePair<Key, object?> item in keyValuePairs)
            {
                SetValueInternal(kvWriter, item.Key, item.Value);
            }

            WriteChanges(kvWriter);
        }
        catch (Exception ex)
        {
            RaiseError(ex);
        }
    }

    /// <summary>
    /// A key with a cached id is updated by id; any other key goes to an insert-or-update by name
    /// and category id.
    /// </summary>
    private void SetValueInternal(
        KeyValueWriterWithoutConcurrencyControl keyValueWriter,
        Key key,
        object? value)
    {
        long id;
        bool keyExists;
        lock (keysCache.SyncRoot)
        {
            keyExists = keysCache.TryGet(key, out id);
        }

        if (keyExists)
        {
            keyValueWriter.SetValue(id, value);
            return;
        }

        Category ct = categoryService.GetCategory(key.Category);

        keyValueWriter.SetValue(key.Name, ct.Id, value);
    }

    /// <summary>
    /// Removes keys
    /// </summary>
    /// <param name="keys">The keys</param>
    public void RemoveKeys(IEnumerable<Key> keys)
    {
        ArgumentNullException.ThrowIfNull(keys);
        try
        {
            EnsureInitialized();

            using KeyValueWriterWithoutConcurrencyControl kvWriter = CreateKeyValueWriterWithoutConcurrencyControl();
            foreach (Key key in keys)
            {
                RemoveKeyInternal(kvWriter, key);
            }

            WriteChanges(kvWriter);
        }
        catch (Exception ex)
        {
            RaiseError(ex);
        }
    }


    /// <summary>
    /// Removes a key
    /// </summary>
    /// <param name="key">The key</param>
    public void RemoveKey(Key key)
    {
        ArgumentNullException.ThrowIfNull(key);

        try
        {
            EnsureInitialized();

            using KeyValueWriterWithoutConcurrencyControl kvWriter = CreateKeyValueWriterWithoutConcurrencyControl();
            RemoveKeyInternal(kvWriter, key);
            WriteChanges(kvWriter);
        }
        catch (Exception ex)
        {
            RaiseError(ex);
        }
    }

    /// <summary>
    /// Same split as SetValueInternal: removal by id when the key is cached, otherwise by name and
    /// category id.
    /// </summary>
    private void RemoveKeyInternal(
        KeyValueWriterWithoutConcurrencyControl keyValueWriter,
        Key key)
    {
        long id;
        bool keyExists;
        lock (keysCache.SyncRoot)
        {
            keyExists = keysCache.TryGet(key, out id);
        }

        if (keyExists)
        {
            keyValueWriter.RemoveKey(id);
            return;
        }

        Category category = categoryService.GetCategory(key.Category);

        keyValueWriter.RemoveKey(key.Name, category.Id);
    }

    private KeyValueWriterWithoutConcurrencyControl CreateKeyValueWriterWithoutConcurrencyControl()
    {
        return new KeyValueWriterWithoutConcurrencyControl(dataStorage, dataCommands);
    }

    private KeyValueReader CreateKeyValueReader()
    {
        return new KeyValueReader(dataStorage, dataCommands);
    }

    /// <summary>
    /// The state is marked stale only after the commit, so the sync queued next reads the committed
    /// rows, and reads on any thread see the stale mark and sync first.
    /// </summary>
    private void WriteChanges(KeyValueWriter keyValueWriter)
    {
        keyValueWriter.CommitChanges();

        InvalidateMemoryState();

        SendMemoryCacheSyncRequest(true);
    }

    private void SendMemoryCacheSyncRequest(bool raiseEvents)
    {
        memoryCacheSyncChannel.Writer.TryWrite(new MemoryCacheSyncRequest(raiseEvents));
    }

    /// <summary>
    /// Does nothing without a cross-process handler. The first batch flips the flag from 0 to 1 and
    /// waits 100 to 399 ms, since random.Next(300) gives 0 to 299; batches arriving during that
    /// wait find the flag at 1, so e.g. three quick batches lead to one Trigger call.
    /// </summary>
    private async Task ScheduleRaiseDataStoreHasChangedEventAfterTimeoutAsync(CancellationToken cancellationToken)
    {
        if (dataStoreHasChangedEvent == null)
        {
            return;
        }

        if (Interlocked.CompareExchange(ref hasScheduledTriggerDataStoreHasChangedEvent, 1, 0) == 0)
        {
            try
            {
                await Task.Delay(random.Next(300) + 100, cancellationToken).ConfigureAwait(false);

                // Fires only if the flag is still 1, since the shutdown path in
                // RunKeyChangeEventsLoop may have taken it.
                if (Interlocked.CompareExchange(ref hasScheduledTriggerDataStoreHasChangedEvent, 0, 1) == 1)
                {
                    TriggerDataStoreHasChangedEvent();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    private void TriggerDataStoreHasChangedEvent()
    {
        dataStoreHasChangedEvent?.Trigger();
    }

    /// <summary>
    /// Event to be triggered when an error occurs
    /// </summary>
    public event EventHandler<LocalStorageErrorEventArgs>? Error;

    /// <summary>
    /// Event to be notified when the state of the store changes
    /// </summary>
    public event EventHandler<KeyChangedEventArgs>? KeysChanged;

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void OnKeysChanged(IEnumerable<Key> keysChanged)
    {
        KeysChanged?.Invoke(this, new KeyChangedEventArgs(keysChanged));
    }

    /// <summary>
    /// Queued on memoryCacheSyncChannel; RaiseEvents is passed on as the sync's raiseChangeEvent.
    /// </summary>
    private readonly struct MemoryCacheSyncRequest
    {
        public MemoryCacheSyncRequest(bool raiseEvents)
        {
            RaiseEvents = raiseEvents;
        }

        public bool RaiseEvents { get; }
    }
}
