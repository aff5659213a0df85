/*
 * Declares three analytics sends for meeting events; each returns true on success.
 */
namespace OfficeSuite.Calendar.Wpf.Analytics;

public interface IAppointmentEditorAnalyticsService
{
    bool TrySendMeetingCreatedAnalytic();
    bool TrySendMeetingCanceledAnalytic();
    bool TrySendMeetingSentAnalytic();
}
