/*
 * Maps a PST time zone definition to the system time zone whose Id exactly equals its KeyName. It
 * returns null for null input or when nothing matches.
 */
using XstReader;

namespace OfficeSuite.Organizer.Import;

public static class Extensions
{
    public static TimeZoneInfo GetTimeZoneInfo(this TimeZoneDefinitionStructure timeZoneDefinition)
    {
        if (timeZoneDefinition is null)
        {
            return null;
        }
        
        TimeZoneInfo match = TimeZoneInfo.GetSystemTimeZones()
            .FirstOrDefault(t => t.Id == timeZoneDefinition.KeyName);
        return match;
    }
}
