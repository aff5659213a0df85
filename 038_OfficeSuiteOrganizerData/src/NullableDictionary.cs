/*
 * A dictionary that also accepts a null key. The null-key entry lives in its own slot (nullValue
 * plus the gotNullValue flag), apart from an inner Dictionary that never sees null. Each member
 * checks for a null key first and otherwise hands the call to the inner dictionary. Count, Keys,
 * Values and enumeration add the null entry last when it is present. Unlike Dictionary, Add(key,
 * value) overwrites, the indexer getter returns default for a missing key, and CopyTo and
 * Remove(pair) throw NotSupportedException.
 */
#nullable enable
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;
/// <summary>
/// Implements a dictionary which can map a null key to a value.
/// </summary>
/// <typeparam name="TKey">The key.</typeparam>
/// <typeparam name="TValue">The value.</typeparam>
public class NullableDictionary<TKey, TValue> : IDictionary<TKey, TValue> where TKey : class
{
    private TValue? nullValue;
    /// <summary>
    /// Needed because nullValue alone cannot tell a missing null key from a null key mapped to a
    /// default value.
    /// </summary>
    private bool gotNullValue;
    private readonly Dictionary<TKey, TValue> dict;

    public NullableDictionary()
    {
        dict = new Dictionary<TKey, TValue>();
    }

    public NullableDictionary(IEqualityComparer<TKey> comparer)
    {
        dict = new Dictionary<TKey, TValue>(comparer);
    }

    public bool ContainsKey(TKey? key)
    {
        if (key == null)
            return gotNullValue;

        return dict.ContainsKey(key);
    }

    public void Add(TKey? key, TValue value)
    {
        if (key == null)
        {
            nullValue = value;
            gotNullValue = true;
            return;
        }

        // The indexer assignment overwrites an existing key here; Dictionary.Add would throw
        // instead.
        dict[key] = value;
    }

    public bool Remove(TKey? key)
    {
        if (key == null)
        {
            if (gotNullValue)
            {
                // The value is reset so the removed object is no longer held.
                nullValue = default;
                gotNullValue = false;
                return true;
            }

            return false;
        }

        return dict.Remove(key);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (key == null)
        {
            if (gotNullValue)
            {
                value = nullValue;
                return true;
            }

            value = default;
            return false;
        }

        return dict.TryGetValue(key, out value);
    }

    public TValue? this[TKey key]
    {
        get
        {
            // With no null entry this returns nullValue, which is default at that point.
            if (key == null)
                return nullValue;

            // A missing key gives default; no KeyNotFoundException is thrown.
            dict.TryGetValue(key, out TValue? val);
            return val;
        }

        set
        {
            if (key == null)
            {
                nullValue = value;
                gotNullValue = true;
                return;
            }

            dict[key] = value;
        }
    }

    public ICollection<TKey> Keys
    {
        get
        {
            if (gotNullValue)
            {
                // The result is a new list with null appended last, a snapshot. Without a null
                // entry, the inner dictionary's live key view is returned instead.
                return new List<TKey>(dict.Keys)
                {
                    null
                };
            }

            return dict.Keys;
        }
    }

    public ICollection<TValue> Values
    {
        get
        {
            if (gotNullValue)
            {
                return  new List<TValue>(dict.Values)
                {
                    nullValue
                };
            }

            return dict.Values;
        }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        foreach (var kvp in dict)
        {
            yield return kvp;
        }

        if (gotNullValue)
            yield return new KeyValuePair<TKey, TValue>(null, nullValue);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        if (item.Key == null)
        {
            nullValue = item.Value;
            gotNullValue = true;
            return;
        }

        // Unlike Add(key, value), this path throws on a duplicate non-null key, while a null key
        // is still overwritten.
        dict.Add(item.Key, item.Value);
    }

    public void Clear()
    {
        dict.Clear();
        nullValue = default;
        gotNullValue = false;
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        // Values are compared with object.Equals, so two null values count as equal.
        return TryGetValue(item.Key, out TValue val) && Equals(item.Value, val);
    }

    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        throw new System.NotSupportedException();
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        throw new System.NotSupportedException();
    }

    public int Count
    {
        get
        {
            // For example, two non-null keys plus a null entry give 3.
            if (gotNullValue)
                return dict.Count + 1;

            return dict.Count;
        }
    }

    public bool IsReadOnly => false;
}
