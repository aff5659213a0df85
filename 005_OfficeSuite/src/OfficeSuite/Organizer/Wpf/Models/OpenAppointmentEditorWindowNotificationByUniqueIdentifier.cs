/*
 * An editor request that finds the appointment by its unique identifier.
 */
namespace OfficeSuite.Organizer.Wpf.Models
{
    public class OpenAppointmentEditorWindowNotificationByUniqueIdentifier : OpenAppointmentEditorWindowNotification
    {
        public string UniqueIdentifier { get; set; }
    }
}
