/*
 * Holds StorageValue entries by Key, exposes them as a read-only dictionary of plain values and
 * tracks the highest version id added.
 */
namespace QuareFen.LocalStorage;

using System.Collections;
using System.Collections.Generic;

class VersionedKeyValueDictionary : IVersionedKeyValueLookup, IReadOnlyDictionary<Key, object> {
  Dictionary<Key, StorageValue> keyValues = new Dictionary<Key, StorageValue>();

  /// <summary>
  /// Returns the value even for entries marked deleted; a missing key throws KeyNotFoundException.
  /// </summary>
  public object this[Key key] {
    get {
      return keyValues[key].Value;
    }
  }

  StorageValue IKeyValueLookup<Key, StorageValue>.this[Key key] {
    get {
      return keyValues[key];
    }
  }

  /// <summary>
  /// Count, Keys and Values include deleted entries, unlike the object enumerator below.
  /// </summary>
  public int Count { get { return keyValues.Count; } }

  public long HighestVersionId { get; private set; }

  public IEnumerable<Key> Keys {
    get {
      return keyValues.Keys;
    }
  }

  public IEnumerable<object> Values {
    get {
      foreach (var keyValue in keyValues.Values) {
        var item = keyValue.Value;
        yield return item;
      }
    }
  }

  public void Add(Key key, StorageValue value) {
    if (value.VersionId > HighestVersionId) {
      HighestVersionId = value.VersionId;
    }
    keyValues.Add(key, value);
  }

  public bool ContainsKey(Key key) {
    return keyValues.ContainsKey(key);
  }

  /// <summary>
  /// Skips entries with IsDeleted set, so it can yield fewer pairs than Count.
  /// </summary>
  public IEnumerator<KeyValuePair<Key, object>> GetEnumerator() {
    foreach (var keyValue in keyValues) {
      if (!keyValue.Value.IsDeleted) {
        yield return new KeyValuePair<Key, object>(keyValue.Key, keyValue.Value.Value);
      }
    }
  }

  public bool TryGetValue(Key key, out StorageValue value) {
    return keyValues.TryGetValue(key, out value);
  }

  /// <summary>
  /// Finds deleted entries too and returns their Value.
  /// </summary>
  public bool TryGetValue(Key key, out object value) {
    if (keyValues.TryGetValue(key, out var storageValue)) {
      value = storageValue.Value;
      return true;
    }
    else {
      value = null;
      return false;
    }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }

  /// <summary>
  /// Yields every entry, deleted ones included, with its StorageValue intact.
  /// </summary>
  IEnumerator<KeyValuePair<Key, StorageValue>> IEnumerable<KeyValuePair<Key, StorageValue>>.GetEnumerator() {
    foreach (var keyValue in keyValues) {
      yield return new KeyValuePair<Key, StorageValue>(keyValue.Key, keyValue.Value);
    }
  }
}
