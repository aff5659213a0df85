/*
 * Reply action whose processing ignores the notification and parent window and always returns
 * null.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public class ReplyToEventAction : ManipulateEventAction<ReplyToEventNotification, object>
    {
        protected override object ProcessEventNotifications(ReplyToEventNotification notification, Window parentWindow)
        {
            return null;
        }
    }
}
