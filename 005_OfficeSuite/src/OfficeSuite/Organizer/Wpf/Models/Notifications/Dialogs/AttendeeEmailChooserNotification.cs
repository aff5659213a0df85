/*
 * Notification subtype adding no members; its type alone distinguishes this dialog notification.
 */
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications.Dialogs
{
    internal class AttendeeEmailChooserNotification : Notification
    {
       
    }
}
