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
				var o1 = list[j - 1];
				var o2 = list[j];
				// A null item at o1 throws here, because the cast succeeds but the call then has
				// nothing to run on.
				if (((IComparable) o1).CompareTo(o2) > 0)
				{
					// Remove deletes the first item equal to o1. With duplicates this can delete
					// an earlier copy instead of the one at j-1.
					list.Remove(o1);
					list.Insert(j, o1);
				}
			}
		}
	}
}
