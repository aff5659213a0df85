/*
 * Builds a synthetic sort row for a group: each slot whose property type matches the given type
 * gets the supplied value, and every other slot gets the extreme value for its direction.
 * Ascending slots take the minimum and descending slots the maximum, so within one group value the
 * row sits at the start of the order a direction-aware comparer produces. Rows have one slot per
 * sort property, in the same order, matching what ComparablesComparer and
 * SecondarySortLookupComparer read.
 */
using OfficeSuite.Framework;
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public static class GroupItemFactory
    {
        public static IComparable[] Create(SortProperty[] sortProperties, SortPropertyType sortPropertyType, IComparable value)
        {
            IComparable[] properties = new IComparable[sortProperties.Length];
            for (int i = 0; i < properties.Length; i++)
            {
                // If several slots share the requested type, every one of them gets the value.
                if (sortProperties[i].Type == sortPropertyType)
                {
                    properties[i] = value;
                    continue;
                }

                switch (sortProperties[i].Type)
                {
                    case SortPropertyType.Id:
                    case SortPropertyType.UniqueId:
                    case SortPropertyType.EventSummary:
                        properties[i] = CreateIdValue(sortProperties[i].SortDirection);
                        break;
                    case SortPropertyType.ReceivedDate:
                        properties[i] = CreateDateValue(sortProperties[i].SortDirection);
                        break;
                    // Only Id slots (the appointment store's EventSummary holds the item's id) and
                    // Date slots can be filled with an extreme. Any other property type throws.
                    default:
                        throw new NotSupportedException();
                }
            }

            return properties;
        }

        private static ListItemId CreateIdValue(SortDirection sortDirection)
        {
            // Both the account number and the item number take int.MinValue, or int.MaxValue for
            // Descending; any direction other than Descending is treated as ascending here and in
            // CreateDateValue.
            return sortDirection != SortDirection.Descending
                    ? new ListItemId(new Account(int.MinValue, Guid.Empty.ToString()), int.MinValue)
                    : new ListItemId(new Account(int.MaxValue, Guid.Empty.ToString()), int.MaxValue);
        }

        private static DateTime CreateDateValue(SortDirection sortDirection)
        {
            return sortDirection != SortDirection.Descending
                    ? DateTime.MinValue
                    : DateTime.MaxValue;
        }
    }
}
