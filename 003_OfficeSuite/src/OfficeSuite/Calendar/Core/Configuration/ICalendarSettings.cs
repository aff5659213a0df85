/*
 * Read-only settings that control automatic replies to invitations, their comments and conflict
 * limit, and whether shared calendars are synchronized.
 */
namespace OfficeSuite.Calendar.Core.Configuration;
public interface ICalendarSettings
{
    bool AutoRespondToInvitations { get; }
    string AutoRespondToInvitationsDeclineComment { get; }
    string AutoRespondToInvitationsAcceptComment { get; }
    int AutoRespondToInvitationsAcceptMaxConflicts { get; }
    bool SyncSharedCalendars { get; }
}
