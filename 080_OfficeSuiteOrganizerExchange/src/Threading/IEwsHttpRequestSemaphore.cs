/*
 * Gate for EWS HTTP requests, with a cancellable Wait, a Release, and a boolean attempt to lower
 * the initial count.
 */
using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Threading;

internal interface IEwsHttpRequestSemaphore
{
    void Wait(CancellationToken cancellationToken);

    void Release();

    bool TryReduceInitialCount();
}
