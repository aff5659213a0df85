// Polyfill: the timed and cancellable waits of Task in newer .NET, which .NET Framework 4.8 lacks.
namespace System.Threading.Tasks
{
    internal static class TaskPolyfills
    {
        /// <summary>
        /// Ends as the task ends, or with a TimeoutException once the timeout has passed first.
        /// </summary>
        public static async Task WaitAsync(this Task task, TimeSpan timeout)
        {
            using (var delayCancellation = new CancellationTokenSource())
            {
                Task finished = await Task.WhenAny(task, Task.Delay(timeout, delayCancellation.Token)).ConfigureAwait(false);
                if (finished != task)
                {
                    throw new TimeoutException();
                }

                delayCancellation.Cancel();
                await task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Ends as the task ends, or with an OperationCanceledException once the token is cancelled first.
        /// </summary>
        public static async Task<TResult> WaitAsync<TResult>(this Task<TResult> task, CancellationToken cancellationToken)
        {
            var cancelled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => cancelled.TrySetResult(true)))
            {
                if (await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false) != task)
                {
                    throw new OperationCanceledException(cancellationToken);
                }
            }

            return await task.ConfigureAwait(false);
        }
    }
}
