/*
 * Sends daily event information and records the time since process start under a key.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IOrganizerAnalytics
    {
        void SendDailyEvents(DailyEventsInfo dailyEventsInfo);

        void TrackTimeSinceProcessStart(string key);
    }
}
