using System;

namespace OfficeSuite.Mail.Core.Tasks
{
    /// <summary>
    /// Raised when a queued task is cancelled; a handler that queues the task again keeps its awaiter waiting.
    /// </summary>
    public class TaskCancellationEventArgs : EventArgs
    {
        public bool DoNotCancelTaskCompletionSource { get; set; }
    }
}
