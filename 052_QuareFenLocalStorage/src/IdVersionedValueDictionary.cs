/*
 * Stores values by numeric id and tracks the largest id and version id added. Both start at 0 and
 * only grow: after adding ids 3 and 8, HighestId is 8, and negative ids leave it 0.
 */
namespace QuareFen.LocalStorage;

using System;
using System.Collections;
using System.Collections.Generic;

class IdVersionedValueDictionary : IIdVersionedValueLookup, IIdVersionedValueEnumerable {
  readonly Dictionary<long, StorageValue> keyValues = new Dictionary<long, StorageValue>();

  public long HighestId { get; private set; }
  public long HighestVersionId { get; private set; }

  public long Count { get { return keyValues.Count; } }

  public void Add(long id, StorageValue value) {
    HighestId = Math.Max(HighestId, id);
    HighestVersionId = Math.Max(HighestVersionId, value.VersionId);
    keyValues.Add(id, value);
  }

  public bool Contains(long id) {
    return keyValues.ContainsKey(id);
  }

  public IEnumerator<KeyValuePair<long, StorageValue>> GetEnumerator() {
    return keyValues.GetEnumerator();
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return GetEnumerator();
  }
}
