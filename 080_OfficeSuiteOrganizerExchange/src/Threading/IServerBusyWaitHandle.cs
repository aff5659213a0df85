/*
 * Wait handle for server-busy back-off, with a cancellable Wait and a setter that takes a TimeSpan
 * for the back-off time.
 */
using System;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Threading;

internal interface IServerBusyWaitHandle
{
    void Wait(CancellationToken cancellationToken);

    void SetBackOffTime(TimeSpan timeSpan);
}
