/*
 * Handles an edit-event notification by asking the injected editor to show its editor window over
 * the parent window, then returns null since nothing comes back.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class EditCalendarEventAction : CalendarEventAction<EditEventNotification, object>
{
    public ICalendarEventEditor CalendarEventEditor { get; set; }

    protected override object ProcessEventNotifications(EditEventNotification notification, Window parentWindow)
    {
        CalendarEventEditor.ShowEditorWindow(notification, parentWindow);
        return null;
    }
}
