/*
 * Event data that carries the exception raised while pending items were handled.
 */
using System;

namespace Synchronizer.Core.Pending
{
    public class PendingErrorEventArgs : EventArgs
    {
        public PendingErrorEventArgs(Exception exception)
        {
            Error = exception;
        }

        public Exception Error { get; private set; }
    }
}
