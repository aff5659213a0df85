/*
 * Severity of an info message; Regular is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum InfoMessageType
{
    Regular,
    Warning,
    Error
}
