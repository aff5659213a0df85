/*
 * Opens the editor window for replying to an event, based on a reply notification.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventReplier
    {
        void ShowEditorWindow(ReplyToEventNotification notification, Window parentWindow);
    }
}
