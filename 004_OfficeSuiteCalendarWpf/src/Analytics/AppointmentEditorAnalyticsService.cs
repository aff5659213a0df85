using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Wpf.Analytics;

namespace OfficeSuite.Calendar.Wpf.Analytics;

/// <summary>
/// Sends the meeting editor's events, in the form of the calendar's other analytics (an event and its action);
/// every Try method returns false instead of throwing, so a reporting failure never stops the editor.
/// </summary>
internal class AppointmentEditorAnalyticsService(IAnalyticsTracker analyticsTracker) : IAppointmentEditorAnalyticsService
{
    private const string EventName = "meeting_editor";

    public bool TrySendMeetingCreatedAnalytic() => TrySend("meeting_created");

    public bool TrySendMeetingCanceledAnalytic() => TrySend("meeting_canceled");

    public bool TrySendMeetingSentAnalytic() => TrySend("meeting_sent");

    private bool TrySend(string action) => new Analytic(EventName, ("action", action)).TrySend(analyticsTracker);
}
