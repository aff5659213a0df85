using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Core;

public static class ListExtensions
{
    /// <summary>
    /// Inserts the item where the comparer puts it in the sorted list; an item that compares
    /// equal to one already there is not inserted, and false is returned.
    /// </summary>
    public static bool AddSorted<T>(this List<T> list, T item, IComparer<T> comparer)
    {
        var index = list.BinarySearch(item, comparer);
        if (index >= 0)
        {
            return false;
        }

        list.Insert(~index, item);
        return true;
    }
}
