/*
 * Removes the appointment described by a delete notification, given a parent window.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventRemover
    {
        void RemoveAppointment(DeleteEventNotification notification, Window parentWindow);
    }
}
