using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Organizer.Storage.Interfaces
{

  /// <summary>
  /// Represents a repository of Key-Value entities
  /// </summary>
  public interface IKeyValueEntityRepository<T>
    where T : KeyValueEntity, ISetting
  {
    /// <summary>
    /// Finds entity by its key
    /// </summary>
    /// <param name="key">Key</param>
    /// <returns><see cref="KeyValueEntity"/></returns>
    T FindByKey(string key);

    /// <summary>
    /// Inserts new or updates existing key-value pair.
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    void InsertOrUpdate(string key, string value);

    /// <summary>
    /// Deletes entity with specified key
    /// </summary>
    /// <param name="key">Key</param>
    void DeleteByKey(string key);
  }

}
