/*
 * An editor request that finds the appointment by component id and recurrence id.
 */
namespace OfficeSuite.Organizer.Wpf.Models
{
    public class OpenAppointmentEditorWindowNotificationByComponentId : OpenAppointmentEditorWindowNotification
    {
        public string ComponentId { get; set; }

        public long RecurrenceId { get; set; }
    }
}
