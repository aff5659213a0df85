/*
 * A TaskCompletionSource whose continuations run asynchronously unless the caller explicitly
 * allows them to run inline on the completing thread.
 */
namespace QuareFen.Threading
{
    using System.Threading.Tasks;

    internal class TaskCompletionSourceWithoutInlining<T> : TaskCompletionSource<T>
    {
        private readonly Task<T> exposedTask;

        internal TaskCompletionSourceWithoutInlining(bool allowInliningContinuations, TaskCreationOptions options = TaskCreationOptions.None, object? state = null)
            : base(state, AdjustFlags(options, allowInliningContinuations))
        {
            this.exposedTask = base.Task;
        }

        internal new Task<T> Task
        {
            get
            {
                return base.Task.IsCompleted
                    ? base.Task
                    : this.exposedTask;
            }
        }

        /// <summary>
        /// The boolean decides the outcome regardless of the incoming flag. Example: None with
        /// inlining disallowed gives RunContinuationsAsynchronously; RunContinuationsAsynchronously
        /// with inlining allowed gives None.
        /// </summary>
        private static TaskCreationOptions AdjustFlags(TaskCreationOptions options, bool allowInliningContinuations)
        {
            // Setting this flag will prevent a continuation from being executed by the completing thread.
            return allowInliningContinuations
                ? options & ~TaskCreationOptions.RunContinuationsAsynchronously
                : options | TaskCreationOptions.RunContinuationsAsynchronously;
        }
    }
}
