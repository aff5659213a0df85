/*
 * Response parameter for an info message; None is last at 3.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum InfoMessageParam
{
    Accepted,
    Declined,
    Tentative,
    None
}
