/*
 * Icon choices; None is last at 4, while Accepted is 0 and the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum InfoIcon
{
    Accepted,
    Tentative,
    Declined,
    Info,
    None
}
