/*
 * Enums for stored preferences: a log severity scale and a preferred meeting provider.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Values rise with detail, from Error at 0 to Verbose at 3.
    /// </summary>
    internal enum LogLevel
    {
        Error = 0,
        Warn = 1,
        Info = 2,
        Verbose = 3,
    }

    internal enum PreferredMeetingProviderForIslandsMode
    {
        TeamsAndSfb,
        Teams,
    }
}
