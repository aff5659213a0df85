using System.Threading;

namespace OfficeSuite.Organizer.Exchange.Threading;

/// <summary>
/// A counting semaphore whose number of slots can be lowered at run time, down to a minimum.
/// </summary>
internal class AdjustableSemaphore
{
    private readonly object syncRoot = new object();
    private readonly int minimumCount;
    private int maximumCount;
    private int currentCount;

    public AdjustableSemaphore(int initialCount, int minimumCount)
    {
        this.minimumCount = minimumCount;
        maximumCount = initialCount;
        currentCount = initialCount;
    }

    public void Wait(CancellationToken cancellationToken)
    {
        using (cancellationToken.Register(() => { lock (syncRoot) Monitor.PulseAll(syncRoot); }))
        {
            lock (syncRoot)
            {
                while (currentCount <= 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    Monitor.Wait(syncRoot);
                }
                currentCount--;
            }
        }
    }

    public void Release()
    {
        lock (syncRoot)
        {
            currentCount++;
            Monitor.Pulse(syncRoot);
        }
    }

    public bool TryReduceMaximumCount()
    {
        lock (syncRoot)
        {
            if (maximumCount <= minimumCount)
                return false;
            maximumCount--;
            currentCount--;
            return true;
        }
    }
}
