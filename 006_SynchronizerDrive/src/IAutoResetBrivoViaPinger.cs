/*
 * Exposes start, stop, running state and a Connected event for the pinger.
 */
namespace Synchronizer.Drive
{
    using System;

    public interface IAutoResetBrivoViaPinger
    {
        event EventHandler Connected;

        bool IsStarted { get; }

        void Start();

        void Stop();
    }
}
