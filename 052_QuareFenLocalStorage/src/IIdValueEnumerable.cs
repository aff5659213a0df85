/*
 * Enumerates values paired with long ids, with a long count and highest id.
 */
using System.Collections.Generic;

namespace QuareFen.LocalStorage
{
    internal interface IIdValueEnumerable<TValue> : IEnumerable<KeyValuePair<long, TValue>>, IHasHighestId
    {
        long Count { get; }
    }
}
