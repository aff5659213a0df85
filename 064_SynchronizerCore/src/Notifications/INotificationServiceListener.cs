/*
 * Source of cloud notification events for subscribers.
 */
using System;

namespace Synchronizer.Core.Notifications
{
    public interface INotificationServiceListener
    {
        event EventHandler<CloudInfoEventArgs> NotificationReceived;
    }
}
