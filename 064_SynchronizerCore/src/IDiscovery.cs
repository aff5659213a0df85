/*
 * Contract for a disposable discovery source. Once started, it raises events for local and cloud
 * notifications, local notification errors, connection changes, and pending changes or errors.
 * IsConnected reports the current connection state.
 */
using System;

using Synchronizer.Common.EventArguments;
using Synchronizer.Core.Notifications;
using Synchronizer.Core.Pending;

namespace Synchronizer.Core
{
    public interface IDiscovery : IDisposable
    {
        event EventHandler<LocalInfoEventArgs> LocalNotificationReceived;

        event EventHandler LocalNotificationError;

        event EventHandler<CloudInfoEventArgs> CloudNotificationReceived;

        event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        event EventHandler<PendingEventArgs> PendingChanged;

        event EventHandler<PendingErrorEventArgs> PendingError;

        bool IsConnected { get; }

        void Start();

        void Stop();
    }
}
