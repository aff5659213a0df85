/*
 * Extension helpers for sequences and collections: checks for exactly one or more than one element
 * that stop after at most two items, adding many items at once, removing items by predicate, and
 * running an action on each item.
 */
using System.Collections.Generic;

public static class EnumerableExtensions
{
	public static bool HasSingle<T>(this IEnumerable<T> sequence)
	{
		// Collections report Count directly, so they are not enumerated.
		if (sequence is ICollection<T> collection)
		{
			return collection.Count == 1;
		}
		using IEnumerator<T> enumerator = sequence.GetEnumerator();
		if (enumerator.MoveNext())
		{
			// One element read and no second one means exactly one element. An empty sequence
			// falls through to false.
			return !enumerator.MoveNext();
		}
		return false;
	}

	public static bool HasMoreThanOne<T>(this IEnumerable<T> sequence)
	{
		if (sequence is ICollection<T> collection)
		{
			return collection.Count > 1;
		}
		using IEnumerator<T> enumerator = sequence.GetEnumerator();
		if (enumerator.MoveNext())
		{
			return enumerator.MoveNext();
		}
		return false;
	}

	public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			collection.Add(item);
		}
	}

	/// <summary>
	/// Removes every item that matches, as List's RemoveAll does, from any collection; returns how many went.
	/// </summary>
	public static int RemoveAll<T>(this ICollection<T> collection, System.Func<T, bool> match)
	{
		// Matches are gathered first because removing from the collection while the foreach over
		// it is still running would break that enumeration.
		var matching = new List<T>();
		foreach (T item in collection)
		{
			if (match(item))
			{
				matching.Add(item);
			}
		}
		foreach (T item in matching)
		{
			// Equal items that both match appear twice in the list, so each copy gets its own
			// Remove call.
			collection.Remove(item);
		}
		return matching.Count;
	}

	public static void ForEach<T>(this IEnumerable<T> sequence, System.Action<T> action)
	{
		foreach (T item in sequence)
		{
			action(item);
		}
	}
}
