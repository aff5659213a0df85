/*
 * Keeps an in-memory two-way map between category ids and names in front of a categories table.
 * CategoryService holds the cache's SyncRoot for each lookup. On a miss it releases the lock and
 * reads, through a CategoryReader, every row whose id is above the highest id seen so far. It then
 * retakes the lock and merges those rows into the cache. GetCategory also inserts a still-missing
 * name with a CategoryWriter outside the lock and then caches the returned id; each reader or
 * writer opens its own DataAccessor.
 */
namespace QuareFen.LocalStorage;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

class Category {
  public Category(long id, string name) {
    Id = id;
    Name = name;
  }

  public long Id { get; }
  public string Name { get; }
}

/// <summary>
/// Two dictionaries kept in step by AddInternal so lookups work by id and by name; it takes no lock
/// itself, so callers hold SyncRoot around each call.
/// </summary>
class CategoryCache {
  readonly Dictionary<long, string> categoriesNames = new Dictionary<long, string>();
  readonly Dictionary<string, long> categoriesIds = new Dictionary<string, long>();

  public object SyncRoot { get; } = new object();

  public void Add(long categoryId, string categoryName) {
    AddInternal(categoryId, categoryName);
  }

  public void AddMany(IEnumerable<Category> categories) {
    foreach (var categoryInfo in categories) {
      AddInternal(categoryInfo.Id, categoryInfo.Name);
    }
  }

  void AddInternal(long categoryId, string categoryName) {
    // Indexer assignment, so a repeated id or name overwrites the earlier entry instead of
    // throwing.
    categoriesNames[categoryId] = categoryName;
    categoriesIds[categoryName] = categoryId;
  }

  public bool TryGetCategoryName(long id, out string categoryName) {
    return categoriesNames.TryGetValue(id, out categoryName);
  }

  public bool TryGetCategoryId(string categoryName, out long id) {
    return categoriesIds.TryGetValue(categoryName, out id);
  }
}

class CategoryReader : DataStorageOperations {
  public CategoryReader(DataStorage dataStorage, IPreparedDataCommandProvider valueDataCommandProvider)
    : base(dataStorage, AccessType.ReadOnly, valueDataCommandProvider) {
  }

  /// <summary>
  /// Returns categories with ids above withIdGreaterThan and puts the largest id read in maxId, or
  /// 0 when no row comes back; reading ids 6 and 7 after 5 gives maxId 7.
  /// </summary>
  public IEnumerable<Category> GetCategories(long withIdGreaterThan, out long maxId) {
    using (var dataReader = ExecuteReader(DataCommandType.ReadCategoriesWithIdGreaterThan, new object[] {withIdGreaterThan})) {
      var categories = Enumerable.Empty<Category>();
      maxId = 0;
      if (dataReader.HasRows) {
        // Rows are copied into a list before the reader is disposed, so the returned sequence
        // stays usable afterwards.
        var categoriesBuilder = new List<Category>();
        categories = categoriesBuilder;
        while (dataReader.Read()) {
          var id = dataReader.GetInt64(0);
          var name = dataReader.GetString(1);
          maxId = Math.Max(maxId, id);
          categoriesBuilder.Add(new Category(id, name));
        }
      }
      return categories;
    }
  }
}

class CategoryService {
  readonly CategoryCache categoryCache;
  readonly DataStorage dataStorage;
  readonly IPreparedDataCommandProvider preparedDataCommandProvider;
  /// <summary>
  /// Highest category id merged into the cache so far; each sync asks only for rows above it.
  /// </summary>
  long lastKnownId;

  internal event EventHandler<EventArgs> MemoryCacheSynced;

  public CategoryService(DataStorage dataStorage, IPreparedDataCommandProvider preparedDataCommandProvider) {
    this.dataStorage = dataStorage;
    this.preparedDataCommandProvider = preparedDataCommandProvider;
    categoryCache = new CategoryCache();
  }

  /// <summary>
  /// Throws ArgumentException when the id is still missing after a sync with the table.
  /// </summary>
  public string GetCategoryName(long categoryId) {
    lock (categoryCache.SyncRoot) {
      if (!categoryCache.TryGetCategoryName(categoryId, out var cachedCategoryName)) {
        SyncMemoryCacheWithDataStorage();
        if (!categoryCache.TryGetCategoryName(categoryId, out var existingCategoryName)) {
          throw new ArgumentException("categoryId does not exists in data table");
        }
        return existingCategoryName;
      }
      return cachedCategoryName;
    }
  }

  /// <summary>
  /// Must be called with SyncRoot held, because Monitor.Exit throws SynchronizationLockException
  /// otherwise.
  /// </summary>
  void SyncMemoryCacheWithDataStorage() {
    var currentLastKnownId = lastKnownId;

    IEnumerable<Category> categories;
    long newLastKnownId;
    // The lock is dropped during the read, and the finally block retakes it even if the read
    // throws, so the caller's lock statement still exits a lock it holds.
    Monitor.Exit(categoryCache.SyncRoot);
    try {
      categories = ReadCategories(currentLastKnownId, out newLastKnownId);
    }
    finally {
      Monitor.Enter(categoryCache.SyncRoot);
    }

    categoryCache.AddMany(categories);
    // Max because another thread may have synced while the lock was free: if lastKnownId is
    // already 9 and this read ended at 7, or at 0 for no rows, it stays 9.
    lastKnownId = Math.Max(lastKnownId, newLastKnownId);
    MemoryCacheSynced?.Invoke(this, EventArgs.Empty);
  }

  public Category GetCategory(string categoryName) {
    lock (categoryCache.SyncRoot) {
      if (!categoryCache.TryGetCategoryId(categoryName, out var cachedCategoryId)) {
        SyncMemoryCacheWithDataStorage();
        if (!categoryCache.TryGetCategoryId(categoryName, out cachedCategoryId)) {
          // The insert and its commit run without the cache lock; the new id is cached only once
          // the lock is retaken.
          Monitor.Exit(categoryCache.SyncRoot);
          try {
            using (var categoryWriter = CreateCategoryWriter()) {
              cachedCategoryId = categoryWriter.InsertNewCategory(categoryName);
              categoryWriter.CommitChanges();
            }
          }
          finally {
            Monitor.Enter(categoryCache.SyncRoot);
          }
          categoryCache.Add(cachedCategoryId, categoryName);
        }
      }
      return new Category(cachedCategoryId, categoryName);
    }
  }

  IEnumerable<Category> ReadCategories(long lastKnownCategoryId, out long newLastKnownCategoryId) {
    using (var categoryReader = CreateCategoryReader()) {
      return categoryReader.GetCategories(lastKnownCategoryId, out newLastKnownCategoryId);
    }
  }

  CategoryReader CreateCategoryReader() {
    return new CategoryReader(dataStorage, preparedDataCommandProvider);
  }

  CategoryWriter CreateCategoryWriter() {
    return new CategoryWriter(dataStorage, preparedDataCommandProvider);
  }
}

class CategoryWriter : DataStorageOperations {
  public CategoryWriter(DataStorage dataStorage, IPreparedDataCommandProvider valueDataCommandProvider)
    : base(dataStorage, AccessType.ReadWrite, valueDataCommandProvider) {
  }

  public long InsertNewCategory(string categoryName) {
    TryReadScalarValue<long>(DataCommandType.InsertCategory, new object[] { categoryName }, out long id);
    return id;
  }
}
