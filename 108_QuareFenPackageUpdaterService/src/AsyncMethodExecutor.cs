/*
 * Waits for a delegate's task for up to a timeout by racing it against a delay, and throws
 * TimeoutException when the delay finishes first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.PackageUpdater.Service
{
    internal class AsyncMethodExecutor
    {
        public static async Task<T> ExecuteWithTimeoutAsync<T>(
            Func<Task<T>> asyncMethod,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            using var delayCts = new CancellationTokenSource();
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(delayCts.Token, cancellationToken);

            var timeoutTask = Task.Delay(timeout, linkedCts.Token);
            // The delegate gets no token, so a timeout stops only the wait, not the work itself.
            var asyncMethodTask = asyncMethod();

            if (await Task.WhenAny(asyncMethodTask, timeoutTask).ConfigureAwait(false) == asyncMethodTask)
            {
                delayCts
                    .Cancel(); // if asyncMethodTask completed, cancel the timeoutTask to avoid keeping the CancellationTokenSource alive
                return await asyncMethodTask.ConfigureAwait(false);
            }

            // Caller cancellation also ends the delay first, so it comes out here as a timeout.
            throw new TimeoutException("The operation has timed out.");
        }
    }
}
