/*
 * Turns a forward-event notification into a compose-window notification by delegating to the
 * injected forwarder with the parent window. Unlike the delete and edit actions, it returns the
 * forwarder's result to the caller.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class ForwardCalendarEventAction : CalendarEventAction<ForwardEventNotification, ShowComposeEmailWindowNotification>
{
    public ICalendarEventForwarder CalendarEventForwarder { get; set; }

    protected override ShowComposeEmailWindowNotification ProcessEventNotifications(ForwardEventNotification notification, Window parentWindow)
        => this.CalendarEventForwarder.CreateForwardComposeWindowNotification(notification, parentWindow);
}
