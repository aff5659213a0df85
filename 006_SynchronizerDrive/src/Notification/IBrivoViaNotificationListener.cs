/*
 * Adds the push notification event to the IConnected contract.
 */
using System;
using Synchronizer.Common;
using Synchronizer.Drive.Notification.EventArguments;


namespace Synchronizer.Drive.Notification;

public interface IBrivoViaNotificationListener : IConnected
{
    event EventHandler<PushInfoEventArg> NotificationReceived;
}
