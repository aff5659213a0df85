using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Calendar.Wpf.Analytics;

/// <summary>
/// Sends the availability (free/busy) view's events, each with the account's domain; every Try method returns
/// false instead of throwing, so a reporting failure never stops the view.
/// </summary>
internal class FreeBusyAnalyticsService(IAnalyticsTracker analyticsTracker) : IFreeBusyAnalyticsService
{
    private const string EventName = "free_busy";

    public bool TrySendFreeBusyOpenedAnalytic(string domain) => TrySend("opened", domain);

    public bool TrySendFreeBusyAddAttendeeAnalytic(string domain) => TrySend("add_attendee", domain);

    public bool TrySendFreeBusyCloseAnalytic(string domain) => TrySend("close", domain);

    public bool TrySendFreeBusySendWithAttendeesAnalytic(string domain) => TrySend("send_with_attendees", domain);

    private bool TrySend(string action, string domain) => new Analytic(EventName, ("action", action), ("domain", domain)).TrySend(analyticsTracker);
}
