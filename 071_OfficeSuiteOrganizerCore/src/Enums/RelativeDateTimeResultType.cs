/*
 * Enumerates the three outcomes of a relative date: now, before or after.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum RelativeDateTimeResultType
    {
        Now,
        Before,
        After
    }
}
