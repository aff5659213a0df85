/*
 * Turns signals on three named, system-wide auto-reset events into three .NET events.
 * StartListening opens or creates each event by name and registers a thread-pool wait on it, so a
 * Set from any process that opens the same name runs the matching callback. Callbacks raise the
 * .NET events on thread-pool threads, so handlers that touch the UI must marshal that work
 * themselves. Dispose unregisters the waits first and then disposes the events.
 */
using System;
using System.Threading;

namespace SynchronizerApp.InterprocessCommunication
{
    public class InterprocessRequest : IDisposable
    {
        /// <summary>
        /// Named kernel events; the same names opened in another process refer to the same objects.
        /// </summary>
        private EventWaitHandle closeEvent;
        private EventWaitHandle activateEvent;
        private EventWaitHandle activateOrOpenSyncFolderEvent;
        /// <summary>
        /// Thread-pool registrations; each is unregistered before the event it watches is disposed.
        /// </summary>
        private RegisteredWaitHandle closeHandle;
        private RegisteredWaitHandle activateHandle;
        private RegisteredWaitHandle activateOrOpenSyncFolderHandle;
        private bool disposed = false;

        public event EventHandler CloseRequested;

        public event EventHandler ActivateRequested;

        public event EventHandler ActivateOrOpenSyncFolderRequested;

        public InterprocessRequest()
        {
        }

        public void StartListening()
        {
            // Dispose does nothing once the flag is set, so handles created after disposal would
            // never be released.
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(InterprocessRequest));
            }
            object state = null;
            // false re-arms the wait after every signal, so each Set raises the event again for as
            // long as the registration lives.
            bool executeOnlyOnce = false;
            // -1 is an infinite timeout, so callbacks come from signals rather than timeouts.
            const int notTimeOut = -1;

            // Each event starts unsignalled, and AutoReset clears it after it releases one wait,
            // so one Set produces one callback in this process.
            closeEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Synchronizer.Close");
            activateEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Synchronizer.Activate");
            activateOrOpenSyncFolderEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "OfficeSuite.Synchronizer.ActivateOrOpenSyncFolder");

            // Callbacks run on thread-pool threads, so the public events are raised off the UI
            // thread, and two different events can fire at the same time.
            closeHandle = ThreadPool.RegisterWaitForSingleObject(closeEvent, new WaitOrTimerCallback(CloseCallback), state, notTimeOut, executeOnlyOnce);
            activateHandle = ThreadPool.RegisterWaitForSingleObject(activateEvent, new WaitOrTimerCallback(ActivateCallback), state, notTimeOut, executeOnlyOnce);
            activateOrOpenSyncFolderHandle = ThreadPool.RegisterWaitForSingleObject(activateOrOpenSyncFolderEvent, new WaitOrTimerCallback(ActivateOrOpenSyncFolderCallback), state, notTimeOut, executeOnlyOnce);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern; with disposing false nothing is released, but the object is
        /// still marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The null checks cover a Dispose call made without an earlier StartListening,
                // when no handles exist.
                if (closeHandle != null)
                {
                    closeHandle.Unregister(closeEvent);
                }

                if (activateHandle != null)
                {
                    activateHandle.Unregister(activateEvent);
                }

                if (activateOrOpenSyncFolderHandle != null)
                {
                    activateOrOpenSyncFolderHandle.Unregister(activateOrOpenSyncFolderEvent);
                }

                // Events are disposed only after every wait is unregistered, so the pool is never
                // waiting on a closed handle.
                if (closeEvent != null)
                {
                    closeEvent.Dispose();
                }

                if (activateEvent != null)
                {
                    activateEvent.Dispose();
                }

                if (activateOrOpenSyncFolderEvent != null)
                {
                    activateOrOpenSyncFolderEvent.Dispose();
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Protected raisers let subclasses fire the events; the null-conditional invoke skips the
        /// call when no handler is attached.
        /// </summary>
        protected void OnCloseRequested()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void OnActivateRequested()
        {
            ActivateRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void OnActivateOrOpenSyncFolderRequested()
        {
            ActivateOrOpenSyncFolderRequested?.Invoke(this, EventArgs.Empty);
        }

        private void CloseCallback(object state, bool timedOut)
        {
            // A real signal gives timedOut false; with the infinite timeout it should not be true,
            // and the guard keeps a timeout from being treated as a request.
            if (!timedOut)
            {
                OnCloseRequested();
            }
        }

        private void ActivateCallback(object state, bool timedOut)
        {
            if (!timedOut)
            {
                OnActivateRequested();
            }
        }
        private void ActivateOrOpenSyncFolderCallback(object state, bool timedOut)
        {
            if (!timedOut)
            {
                OnActivateOrOpenSyncFolderRequested();
            }
        }
    }
}
