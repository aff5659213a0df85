/*
 * Declares a connection flag together with an event that carries ConnectedChangedEventArgs.
 */
using System;
using Synchronizer.Common.EventArguments;

namespace Synchronizer.Common
{
    public interface IConnected
    {
        event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;
        bool IsConnected { get; }
    }
}
