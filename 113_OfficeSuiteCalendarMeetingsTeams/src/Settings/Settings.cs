/*
 * Declares two enums: an internal Teams upgrade mode and public user resolver flags that can be
 * combined bitwise.
 */
using Microsoft.Win32;
using OfficeSuite.Calendar.Meetings.Teams.Utils;
using System;
using static OfficeSuite.Calendar.Meetings.Teams.Settings.UserResolverType;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings;

/// <summary>
/// Members start at 1, so default(TeamsUpgradeMode), 0, matches no named member.
/// </summary>
internal enum TeamsUpgradeMode
{
    Islands = 1,
    IslandsWithTempInterop = 2,
    IslandsWithVoipDeepLinking = 3,
    SfBOnly = 4,
    SfBWithTeamsCollab = 5,
    SfBWithTeamsCollabAndMeetings = 6,
    TeamsOnly = 7,
    Legacy = 8,
}

/// <summary>
/// OR-ing both resolver bits gives 3; None means none are set.
/// </summary>
[Flags]
public enum UserResolverType
{
    None = 0,
    GetOrganizer = 1 << 0,
    MdbProviderProperty = 1 << 1
}
