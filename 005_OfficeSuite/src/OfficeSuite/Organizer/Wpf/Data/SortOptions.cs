/*
 * Pairs a sort type with a sort direction; both are set once through the constructor and are
 * read-only afterwards.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Data
{
    public class SortOptions
    {
        public SortOptions(SortType sortType, SortDirection sortDirection)
        {
            SortType = sortType;
            SortDirection = sortDirection;
        }

        public SortType SortType { get; }
        public SortDirection SortDirection { get; }
    }
}
