using System;
using System.Collections;

namespace OfficeSuite.Mail.Common.Extensions;

/// <summary>
/// Sorts in place using IComparable, so every item must implement it or the cast throws.
/// </summary>
public static class ListExtension
{
	public static void BubbleSort(this IList list)
	{
		// After each outer pass the largest remaining item has moved to index i, so the next pass
		// stops one slot earlier.
		for (var i = list.Count - 1; i >= 0; i--)
		{
			for (var j = 1; j <= i; j++)
			{
				var previous = list[j - 1];
				var current = list[j];
				// A null item at j-1 throws here, because the cast succeeds but the call then has
				// nothing to run on.
				if (((IComparable) previous).CompareTo(current) > 0)
				{
					// Remove deletes the first item equal to previous. With duplicates this can delete
					// an earlier copy instead of the one at j-1.
					list.Remove(previous);
					list.Insert(j, previous);
				}
			}
		}
	}
}
