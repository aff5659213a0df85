/*
 * Kinds of calendar occurrence, with Single being the zero default.
 */
namespace OfficeSuite.Organizer.Common;

public enum OccurrenceType
{
    Single,
    Recurring,
    Overridden,
    Rootless
}
