/*
 * Exposes a connection flag and an event raised when it changes.
 */
using System;
using Synchronizer.Common.EventArguments;

namespace Synchronizer.Drive.Notification
{
    public interface IConnected
    {
        event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        bool IsConnected { get; }
    }
}
