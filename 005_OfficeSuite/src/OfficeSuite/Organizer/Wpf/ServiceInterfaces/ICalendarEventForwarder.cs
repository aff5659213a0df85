/*
 * Turns a forward-event notification into a notification for showing the compose e-mail window and
 * returns it to the caller.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventForwarder
    {
        ShowComposeEmailWindowNotification CreateForwardComposeWindowNotification(ForwardEventNotification notification, Window parentWindow);
    }
}
