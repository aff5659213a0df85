using QuareFen.Threading.Tasks;

namespace System.Threading.Tasks
{
    public static class DoNotWaitIfCancelledExtensions
    {
        /// <summary>
        /// Awaits the task, but stops waiting as soon as the token is canceled: the returned task
        /// is then canceled while the original task runs on unobserved. A fault of the task, when
        /// it ends first, goes to the caller.
        /// </summary>
        public static async Task DoNotWaitIfCancelled(this Task task, CancellationToken cancellationToken)
        {
            using (CancellationTokenTaskSource canceled = new CancellationTokenTaskSource(cancellationToken))
            {
                Task first = await Task.WhenAny(task, canceled.Task).ConfigureAwait(false);
                await first.ConfigureAwait(false);
            }
        }

        /// <inheritdoc cref="DoNotWaitIfCancelled(Task, CancellationToken)"/>
        public static async Task<T> DoNotWaitIfCancelled<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            await ((Task)task).DoNotWaitIfCancelled(cancellationToken).ConfigureAwait(false);
            return await task.ConfigureAwait(false);
        }
    }
}
