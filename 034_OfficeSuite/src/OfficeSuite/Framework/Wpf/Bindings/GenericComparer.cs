/*
 * Two nulls or equal values give 0. A null y with a non-null x gives 1; any other mismatch gives
 * -1.
 */
using System.Collections.Generic;
namespace OfficeSuite.Framework.Wpf.Bindings;

internal class GenericComparer<T> : IComparer<T>
{
    public int Compare(T x, T y)
    {
        if (x == null)
        {
            if (y != null)
                return -1;
            return 0;
        }

        if (y != null)
            return !x.Equals(y) ? -1 : 0;
        return 1;
    }
}
