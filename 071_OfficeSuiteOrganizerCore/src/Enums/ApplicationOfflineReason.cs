/*
 * Lists the reasons the application can give for being offline.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum ApplicationOfflineReason
    {
        NoGoOnlineAttempt,
        SystemRequested,
        UserRequested
    }
}
