/*
 * The base Prism notification for opening the appointment editor, carrying the account.
 */
namespace OfficeSuite.Organizer.Wpf.Models
{
    public abstract class OpenAppointmentEditorWindowNotification : Prism.Interactivity.InteractionRequest.Notification
    {
        public Storage.Entities.Account Account { get; set; }
    }
}
