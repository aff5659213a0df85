using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    /// <summary>
    /// The selected events of a list, with what the selection is (meeting, organizer, recurrence …),
    /// and the notifications that edit or delete them; the user chooses occurrence or series.
    /// </summary>
    public class AppointmentSelectionViewModel
    {
        public AppointmentSelectionViewModel(IEnumerable<EventNotificationData> events, OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels.AppointmentSelectionInfo selectionInfo)
        {
            Events = events?.ToList() ?? new List<EventNotificationData>();
            SelectionInfo = selectionInfo;
        }

        public IReadOnlyList<EventNotificationData> Events { get; }

        public OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels.AppointmentSelectionInfo SelectionInfo { get; }

        public EditEventNotification EditSelectedEventsNotification =>
            Events.GetEditEventNotification(RecurrencePreference.Choose);

        public DeleteEventNotification DeleteSelectedEventsNotification =>
            Events.GetDeleteEventNotification(RecurrencePreference.Choose, DeleteEventResponsePreference.Choose);
    }
}
