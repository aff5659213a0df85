/*
 * Handles a delete-event notification by handing it, with the owning window, to the injected
 * remover; it returns null because this action passes no result back.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class DeleteCalendarEventAction : CalendarEventAction<DeleteEventNotification, object>
{
    public ICalendarEventRemover CalendarEventRemover { get; set; }

    protected override object ProcessEventNotifications(DeleteEventNotification notification, Window parentWindow)
    {
        CalendarEventRemover.RemoveAppointment(notification, parentWindow);
        return null;
    }
}
