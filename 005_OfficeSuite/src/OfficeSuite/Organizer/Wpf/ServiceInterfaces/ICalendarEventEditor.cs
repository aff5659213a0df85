/*
 * Opens an editor window for the event described by an edit notification, under a parent window.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventEditor
    {
        void ShowEditorWindow(EditEventNotification notification, Window parentWindow);
    }
}
