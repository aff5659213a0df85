using System.Collections.Generic;

public static class EnumerableExtensions
{
	public static bool HasSingle<T>(this IEnumerable<T> sequence)
	{
		// Collections answer from Count without enumerating; other sequences are read at most two
		// items.
		if (sequence is ICollection<T> collection)
		{
			return collection.Count == 1;
		}
		using IEnumerator<T> enumerator = sequence.GetEnumerator();
		if (enumerator.MoveNext())
		{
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
		// Empty sequences return false.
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

	public static void ForEach<T>(this IEnumerable<T> sequence, System.Action<T> action)
	{
		foreach (T item in sequence)
		{
			action(item);
		}
	}
}
