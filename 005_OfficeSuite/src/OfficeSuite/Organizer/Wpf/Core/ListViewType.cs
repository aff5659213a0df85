/*
 * Layout choice for a list: none, list or grid; None is 0.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public enum ListViewType
{
    None,
    List,
    Grid
}
