using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Provides a utility method for executing an asynchronous operation with a timeout.
/// </summary>
public class AsyncMethodExecutor
{
    /// <summary>
    /// Throws TimeoutException when the timeout elapses first. The method task itself is neither
    /// cancelled nor awaited then, so it keeps running. If the external token is cancelled first,
    /// the delay completes as cancelled, WhenAny returns it, and this also surfaces as
    /// TimeoutException.
    /// </summary>
    public static async Task<T> ExecuteWithTimeoutAsync<T>(Func<Task<T>> asyncMethod, TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        using (var delayCts = new CancellationTokenSource())
        using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(delayCts.Token, cancellationToken))
        {
            // Create a task that completes when the timeout expires. This task is linked to the provided cancellation token,
            // so it will also be cancelled if the external cancellation token is triggered.
            var timeoutTask = Task.Delay(timeout, linkedCts.Token);

            // Start executing the asynchronous method. This task will complete when the method finishes or is cancelled.
            var methodTask = asyncMethod();

            // Wait for either the method task or the timeout task to complete.
            var completedTask = await Task.WhenAny(methodTask, timeoutTask).ConfigureAwait(false);

            // If the method task completed first, it finished within the allotted time.
            if (completedTask == methodTask)
            {
                // Cancel the delayCts to cancel timeoutTask, ensuring proper cleanup.
                delayCts.Cancel();
                // Awaiting the completed task rethrows the method's own exception or cancellation.
                return await methodTask.ConfigureAwait(false);
            }

            // Otherwise the method has exceeded the allotted time.
            throw new TimeoutException("The operation has timed out.");
        }
    }
}
