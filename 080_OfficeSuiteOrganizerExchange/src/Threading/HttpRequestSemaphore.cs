using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Threading;

/// <summary>
/// Limits the number of parallel requests to the Exchange server; the limit is lowered when the server reports that it is busy.
/// </summary>
internal class HttpRequestSemaphore : IEwsHttpRequestSemaphore
{
    private readonly AdjustableSemaphore semaphore;

    public HttpRequestSemaphore(AdjustableSemaphore semaphore)
    {
        this.semaphore = semaphore;
    }

    public void Wait(CancellationToken cancellationToken) => semaphore.Wait(cancellationToken);

    public void Release() => semaphore.Release();

    public bool TryReduceInitialCount() => semaphore.TryReduceMaximumCount();
}
