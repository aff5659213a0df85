/*
 * Holds a view's sort properties and returns the direction of the first property with a given
 * type; First throws when no property matches.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using System.Linq;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization
{
    public class Sort
    {
        public Sort(SortProperty[] sortProperties)
        {
            SortProperties = sortProperties;
        }

        public SortProperty[] SortProperties { get; }

        public SortDirection GetSortDirection(SortPropertyType sortPropertyType)
        {
            return SortProperties.First(sp => sp.Type == sortPropertyType).SortDirection;
        }
    }
}
