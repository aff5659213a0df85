/*
 * Child position in three cases; FirstChild is 0, which makes it the default.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

public enum Position
{
    FirstChild,
    MiddleChild,
    LastChild
}
