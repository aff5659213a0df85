/*
 * Maps keys to weakly referenced items. An entry stops counting as present once its item has been
 * collected, but it stays in the dictionary until it is purged or overwritten. Only Add purges:
 * when the count reaches an adaptive threshold, dead entries are dropped and the threshold moves
 * halfway toward four times the live count, never below 20. Otherwise each Add lowers a raised
 * threshold by one, back toward 20.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

internal class WeakDictionary<TKey, TItem> where TItem : class
{
	private Dictionary<TKey, WeakReference<TItem>> dictionary;

	private int purgeThreshhold = PurgeThreshholdBase;

	private const int PurgeThreshholdBase = 20;

	private const double ValidReciprocal = 4.0;

	private const double MU = 0.5;

	/// <summary>
	/// Counts dead entries that have not been purged yet.
	/// </summary>
	public int Count => dictionary.Count;

	public WeakDictionary()
	{
		dictionary = new Dictionary<TKey, WeakReference<TItem>>();
	}

	public bool TryGetValue(TKey key, out TItem item)
	{
		item = null;
		bool result = false;
		WeakReference<TItem> value;
		if (dictionary.TryGetValue(key, out value) && value.TryGetTarget(out item))
		{
			result = true;
		}
		return result;
	}

	public bool Contains(TKey key)
	{
		bool result = false;
		if (dictionary.TryGetValue(key, out var value) && value.TryGetTarget(out var _))
		{
			result = true;
		}
		return result;
	}

	public void Add(TKey key, TItem item)
	{
		CheckMemory();
		// A dead entry under the same key is replaced, while a live one makes Add throw.
		if (dictionary.TryGetValue(key, out var value))
		{
			if (!value.TryGetTarget(out var _))
			{
				dictionary.Remove(key);
			}
			else
			{
				throw new InvalidOperationException("Items with that key already exists");
			}
		}
		dictionary.Add(key, new WeakReference<TItem>(item));
	}

	/// <summary>
	/// Overwrites any entry, live or dead, and never purges.
	/// </summary>
	public void Replace(TKey key, TItem item)
	{
		dictionary[key] = new WeakReference<TItem>(item);
	}

	public void Remove(TKey key)
	{
		dictionary.Remove(key);
	}

	private void CheckMemory()
	{
		if (dictionary.Count >= purgeThreshhold)
		{
			Dictionary<TKey, WeakReference<TItem>> liveEntries = new Dictionary<TKey, WeakReference<TItem>>(dictionary.Count);
			foreach (KeyValuePair<TKey, WeakReference<TItem>> item in dictionary)
			{
				if (item.Value.TryGetTarget(out var _))
				{
					liveEntries.Add(item.Key, item.Value);
				}
			}
			// With a threshold of 20 and 10 live entries, the result is 20 + floor((40 − 20) ×
			// 0.5) = 30. With only 3 live entries it is 20 + floor((12 − 20) × 0.5) = 16, which
			// the check below raises back to 20.
			purgeThreshhold += (int)Math.Floor((liveEntries.Count * ValidReciprocal - purgeThreshhold) * MU);
			if (purgeThreshhold < PurgeThreshholdBase)
			{
				purgeThreshhold = PurgeThreshholdBase;
			}
			// The dictionary is swapped only when something was actually dropped.
			if (liveEntries.Count != dictionary.Count)
			{
				dictionary = liveEntries;
			}
		}
		else if (purgeThreshhold > PurgeThreshholdBase)
		{
			purgeThreshhold--;
		}
	}

	public bool ContainsKey(TKey key)
	{
		bool result = false;
		WeakReference<TItem> value;
		if (dictionary.TryGetValue(key, out value) && value.TryGetTarget(out TItem _))
		{
			result = true;
		}
		return result;
	}
}
