/*
 * A disposable listener with Start and Stop that raises NotificationReceived carrying push info
 * and reports connection state through IConnected.
 */
using System;
using Synchronizer.Common;
using Synchronizer.Drive.Notification.EventArguments;
using Synchronizer.Drive.Extensions;

namespace Synchronizer.Drive.Notification
{
    public interface IMSCNotificationListener : IConnected, IDisposable
    {
        event EventHandler<PushInfoEventArg> NotificationReceived;

        void Start();

        void Stop();
    }
}
