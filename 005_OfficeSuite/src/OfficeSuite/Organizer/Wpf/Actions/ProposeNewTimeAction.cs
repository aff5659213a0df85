/*
 * Handles a propose-new-time notification by asking the injected proposer to show its proposal
 * window over the parent window; the action itself returns null, so no result is passed back.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Actions;

public class ProposeNewTimeAction : CalendarEventAction<ProposeNewTimeNotification, object>
{
    public ICalendarEventNewTimeProposer CalendarEventNewTimeProposer { get; set; }

    protected override object ProcessEventNotifications(ProposeNewTimeNotification notification, Window parentWindow)
    {
        CalendarEventNewTimeProposer.ShowProposeWindow(notification, parentWindow);
        return null;
    }
}
