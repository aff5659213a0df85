/*
 * Trial-expired notification window; its constructor applies the application resource
 * TrialExpiredNotificationStyle when that value is a Style.
 */
using AutoUpdate.CustomNotifications.TrialExpiredNotification;
using System.Windows;

namespace OfficeSuiteAutoUpdate.CustomNotifications.TrialExpiredNotification
{
    internal class OfficeSuiteTrialExpiredNotification : TrialExpiredNotificationBase
    {
        public OfficeSuiteTrialExpiredNotification() : base()
        {
            if (Application.Current.FindResource("TrialExpiredNotificationStyle") is Style style)
            {
                this.Style = style;
            } 
        }
    }
}
