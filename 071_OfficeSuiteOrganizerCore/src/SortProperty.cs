/*
 * Holds a sort key and direction and compares two values under them. Strings compare
 * case-insensitively in the current culture, other values through IComparable, and descending
 * order flips the sign.
 */
using System;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core
{
    public sealed class SortProperty
    {
        public SortProperty(SortPropertyType type, SortDirection sortDirection)
        {
            Type = type;
            SortDirection = sortDirection;
        }

        public SortPropertyType Type { get; }

        public SortDirection SortDirection { get; }

        public int Compare(IComparable xValue, IComparable yValue)
        {
            // The same reference, including both values being null, counts as equal before any
            // member of xValue is called.
            if (ReferenceEquals(xValue, yValue))
                return 0;

            int result = xValue is string 
                ? string.Compare(xValue as string, yValue as string, StringComparison.CurrentCultureIgnoreCase) 
                : xValue.CompareTo(yValue);
            
            return SortDirection == SortDirection.Descending ? -result : result;
        }
    }
}
