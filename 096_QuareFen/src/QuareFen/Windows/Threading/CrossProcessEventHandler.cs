using System.Security.AccessControl;
using System.Security.Principal;
using QuareFen.Diagnostics;
using QuareFen.Threading;

namespace QuareFen.Windows.Threading;

#nullable enable

/// <summary>
/// Processes several instances can wait and have an event raised in all of them at once. The <see cref="CrossProcessEventHandler.Signaled">Signaled</see> event is raised in "on thread pool" mode.
/// Both the "set" and the "wait" capabilities are implemented by an instance of this class.
/// </summary>
public sealed class CrossProcessEventHandler: IDisposable, ICrossProcessEventHandler
{
    private RegisteredWaitHandle? sharedEventHandleRegistration;
    /// <summary>
    /// Read from the thread-pool callback and from Dispose.
    /// </summary>
    private volatile SharedEventWaitHandle? sharedEventWaitHandle;

    private volatile bool disposedValue = false;

    public event EventHandler<EventArgs>? Signaled;

    /// <summary>
    /// Initializes a new instance of <see cref="CrossProcessEventHandler">CrossProcessEventHandler</see> based on a <see cref="SharedEventWaitHandle">SharedEventWaitHandle</see> instance.
    /// </summary>
    /// <param name="eventName">Name of the event. Must be unique inside a given session, including across multiple users.</param>
    /// <param name="processRegistry"><see cref="IProcessRegistry"/> instance.</param>
    public CrossProcessEventHandler(string eventName, IProcessRegistry processRegistry)
    {
        sharedEventWaitHandle = new(eventName);

        // schedule a wait operation on the ThreadPool. When signaled it will will fire the custom Windows event (see 'Signaled').
        RegisterSharedWaitHandleToThreadPool();
    }

    public void Trigger()
    {
        CheckDisposed();

        sharedEventWaitHandle?.Trigger(false);
    }

    private void RaiseSignaledEvent() => Signaled?.Invoke(this, EventArgs.Empty);

    private void RegisterSharedWaitHandleToThreadPool()
    {
        // executeOnlyOnce false re-arms the wait after every signal. With an infinite timeout, the
        // callback's timedOut is never true.
        sharedEventHandleRegistration = ThreadPool.RegisterWaitForSingleObject(sharedEventWaitHandle!.WaitHandle,
            WaitHandleSignaledCallback, null, Timeout.Infinite, executeOnlyOnce: false);
    }

    private void CheckDisposed()
    {
        if (disposedValue)
            throw new ObjectDisposedException(GetType().Name);
    }

    private void WaitHandleSignaledCallback(object? state, bool timedOut)
    {
        if (disposedValue)
        {
            // handle the scenario where the event has been signaled but the instance has been disposed before the registered delegate had the chance to run.
            return;
        }

        RaiseSignaledEvent();
    }

    #region IDisposable
    public void Dispose() => Dispose(disposing: true);

    private void Dispose(bool disposing)
    {
        if (disposedValue)
            return;

        // Set before unregistering so that callbacks already queued return without raising
        // Signaled.
        disposedValue = true;

        if (!disposing)
            return;

        // release managed resources
        if (sharedEventWaitHandle != null)
        {
            // Unregister WaitHandle hook
            sharedEventHandleRegistration?.Unregister(null);
            sharedEventWaitHandle?.Dispose();
        }

        // Do not 'set sharedEventWaitHandle = null', object references must never change
    }
    #endregion
}
