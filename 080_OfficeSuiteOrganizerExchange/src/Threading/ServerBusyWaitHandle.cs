using System;
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Threading;

/// <summary>
/// Holds back requests to the Exchange server until the back-off time that the server asked for has passed.
/// </summary>
internal class ServerBusyWaitHandle : IServerBusyWaitHandle
{
    private readonly object syncRoot = new object();
    private DateTime backOffUntil = DateTime.MinValue;

    public void Wait(CancellationToken cancellationToken)
    {
        TimeSpan delay;
        lock (syncRoot)
            delay = backOffUntil - DateTime.UtcNow;
        if (delay > TimeSpan.Zero)
            cancellationToken.WaitHandle.WaitOne(delay);
        cancellationToken.ThrowIfCancellationRequested();
    }

    public void SetBackOffTime(TimeSpan timeSpan)
    {
        lock (syncRoot)
        {
            DateTime until = DateTime.UtcNow + timeSpan;
            if (until > backOffUntil)
                backOffUntil = until;
        }
    }
}
