/*
 * Holds a Monitor lock from construction until Dispose, so a using statement releases it.
 */
using System.Threading;
using System;
namespace QuareFen.LocalStorage;

internal struct LockHandle : IDisposable
{
    private readonly object locker;

    internal LockHandle(object locker)
    {
        Monitor.Enter(locker);
        this.locker = locker;
    }

    public void Dispose()
    {
        Monitor.Exit(locker);
    }
}
