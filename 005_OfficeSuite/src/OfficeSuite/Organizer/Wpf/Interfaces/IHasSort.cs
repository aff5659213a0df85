/*
 * Exposes the sort type and direction as read-only, plus a Sort method that takes SortOptions.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IHasSort
{
    SortType SortType { get; }

    SortDirection SortDirection { get; }

    void Sort(SortOptions sortOptions);
}
