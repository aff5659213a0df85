/*
 * Contract for a startable and stoppable inspector that raises pending-change and error events;
 * one Start overload takes a due time and a period.
 */
using System;

namespace Synchronizer.Core.Pending
{
    public interface IPendingInspector
    {
        event EventHandler<PendingEventArgs> PendingChanged;

        event EventHandler<PendingErrorEventArgs> Error;

        void Start(int dueTime, int period);

        void Start();

        void Stop();
    }
}
