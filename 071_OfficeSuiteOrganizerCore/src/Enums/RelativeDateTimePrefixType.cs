/*
 * Enumerates the units a relative date value can carry: none, days, months or years.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum RelativeDateTimePrefixType
    {
        None,
        Days,
        Months,
        Years
    }
}
