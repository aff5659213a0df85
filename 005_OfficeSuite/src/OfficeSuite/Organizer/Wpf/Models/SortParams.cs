using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Models;

/// <summary>
/// The parameter of a list's sort-by command: the column to sort by, the direction a new column
/// starts in, and whether choosing the current column again reverses the direction.
/// </summary>
public class SortParams
{
    public SortType SortType { get; set; }

    public SortDirection DefaultDirection { get; set; }

    public bool CanReverse { get; set; }
}
