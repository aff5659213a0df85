using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Core.Calendar.Entities;
using OfficeSuite.Organizer.Storage.Calendar;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications.Dialogs
{
    /// <summary>
    /// This adds no members, and only its type distinguishes this request.
    /// </summary>
    internal class AttendeeEmailChooserNotification : Notification
    {
       
    }
}
