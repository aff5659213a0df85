/*
 * Ties reply-to-event notifications to the shared calendar event action base, with an injected
 * replier property; processing returns null, so no result flows back.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class ReplyToCalendarEventAction : CalendarEventAction<ReplyToEventNotification, object>
{
    public ICalendarEventReplier CalendarEventReplier { get; set; }

    protected override object ProcessEventNotifications(ReplyToEventNotification notification, Window parentWindow)
    {
        return null;
    }
}
