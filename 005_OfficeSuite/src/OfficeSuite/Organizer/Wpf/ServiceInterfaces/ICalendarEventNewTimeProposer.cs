/*
 * Shows the window for proposing a new time for an event, under a parent window.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventNewTimeProposer
    {
        void ShowProposeWindow(ProposeNewTimeNotification notification, Window parentWindow);
    }
}
