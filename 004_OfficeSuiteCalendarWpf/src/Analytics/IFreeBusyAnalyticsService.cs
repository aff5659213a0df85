/*
 * Declares free/busy analytics sends for opening, adding an attendee, closing, and sending with
 * attendees. Each takes a domain string and returns success.
 */
namespace OfficeSuite.Calendar.Wpf.Analytics
{
    public interface IFreeBusyAnalyticsService
    {
        bool TrySendFreeBusyOpenedAnalytic(string domain);
        bool TrySendFreeBusyAddAttendeeAnalytic(string domain);
        bool TrySendFreeBusyCloseAnalytic(string domain);
        bool TrySendFreeBusySendWithAttendeesAnalytic(string domain);
    }
}
