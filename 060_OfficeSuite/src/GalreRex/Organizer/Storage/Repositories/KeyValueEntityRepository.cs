/*
 * Base for key-value setting repositories that keeps every row in an in-memory dictionary keyed by
 * Key. The dictionary is filled from the whole table on the first public call. Each public method
 * takes syncRoot before touching it, so lookups are served from memory while inserts, updates and
 * deletes are written through to storage and mirrored in the cache.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Storage.Repositories;

public abstract class KeyValueEntityRepository<T>
    : DataRepository<T, SettingColumn>, IKeyValueEntityRepository
    where T : KeyValueEntity, ISetting, new()
{
    /// <summary>
    /// Set once the cache has been loaded; it is read and written only under syncRoot.
    /// </summary>
    private bool cacheInitialiazed;
    
    private readonly object syncRoot = new object();
    private readonly Dictionary<string, T> settingsCache = new Dictionary<string, T>();

    protected KeyValueEntityRepository(DataContext dataContext)
        : base(dataContext,
               (DataRepositoryOptions.Cached | DataRepositoryOptions.InsertIdentity))
    {
    }
    
    private void InitializeCacheIfNecessary()
    {
        if (cacheInitialiazed == false)
        {
            // The rows are materialized before filling; if two rows share a Key, the one
            // enumerated later wins.
            foreach (T item in this.AsEnumerable().ToArray())
            {
                settingsCache[item.Key] = item;
            }

            cacheInitialiazed = true;
        }
    }
    
    public bool TryFindByKey(string key, out string value)
    {
        bool status = false;
        value = null;
        lock (syncRoot)
        {
            InitializeCacheIfNecessary();
            // A null key throws ArgumentNullException from the dictionary lookup, and a missing
            // key leaves value null and returns false.
            T item = FindByKeyInternal(key);
            if (item is not null)
            {
                value = item.Value;
                status = true;
            }
        }

        return status;
    }

    private T FindByKeyInternal(string key)
    {
        T information = default;
        settingsCache.TryGetValue(key, out information);
        return information;
    }
    
    public void InsertOrUpdate(string key, string value)
    {
        lock (syncRoot)
        {
            InitializeCacheIfNecessary();
            T setting = FindByKeyInternal(key);

            // An existing entry is changed on the cached instance itself and then persisted, while
            // a new one is persisted before it is added to the cache.
            if (setting is not null)
            {
                setting.Value = value;
                InsertOrUpdate([setting]);
                return;
            }
            
            setting = new T()
            {
                Key = key,
                Value = value
            };
                
            InsertOrUpdate([setting]);
            settingsCache.Add(key, setting);
        }
    }

    public void DeleteByKey(string key)
    {
        lock (syncRoot)
        {
            InitializeCacheIfNecessary();
            T setting = FindByKeyInternal(key);
            if (setting is not null)
            {
                settingsCache.Remove(setting.Key);
                Delete([setting]);
            }
        }
    }
}
