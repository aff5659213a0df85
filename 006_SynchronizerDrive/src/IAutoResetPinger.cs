/*
 * A startable, stoppable component that raises Connected; IsStarted reports whether it is running.
 */
using System;
using System.Net.NetworkInformation;

namespace Synchronizer.Drive
{
    public interface IAutoResetPinger
    {
        event EventHandler Connected;
        bool IsStarted { get; }
        void Start();
        void Stop();
    }
}
