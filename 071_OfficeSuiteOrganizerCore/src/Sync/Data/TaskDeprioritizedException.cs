using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using System;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    /// <summary>
    /// Thrown when a task is has been dropped to a higher priority
    /// <seealso cref="SpoolerContextOperationFlow.OperationSynchronousThread"/>
    /// </summary>
    public class TaskDeprioritizedException : Exception
    {
        /// <summary>
        /// Carries the task as it stood when it was dropped, together with the priority that caused
        /// the cancellation, so the catcher can inspect or requeue it.
        /// </summary>
        public TaskDeprioritizedException(ICommandTask taskCrystallizedState, ExecutionPriority cancellationPriority)
        {
            TaskCrystallizedState = taskCrystallizedState;
            CancellationPriority = cancellationPriority;
        }

        public ICommandTask TaskCrystallizedState { get; }

        public ExecutionPriority CancellationPriority { get; }
    }
}
