/*
 * Wraps a sequence of rows, each an array of comparable values, in the public Items field.
 */
using OfficeSuite.Organizer.Core;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class CollectionItems
    {
        public IEnumerable<System.IComparable[]> Items;

        public CollectionItems(IEnumerable<System.IComparable[]> items, SortProperty[] sortProperties)
        {
            Items = items;
        }
    }
}
