/*
 * Queues a delegate through SynchronizationContext.Post and returns a Task that completes once the
 * delegate has run on that context, so callers can await work sent to another thread. An exception
 * from the delegate faults the returned task and does not escape on the target context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal static class Extension
{
    public static Task PostAsync(this SynchronizationContext synchronizationContext, Action action)
    {
        var completionSource = new TaskCompletionSource<int>();
        synchronizationContext.Post(state =>
        {
            try
            {
                action();
                completionSource.TrySetResult(1);
            }
            catch (Exception ex)
            {
                completionSource.TrySetException(ex);
            }
        }, null);
        return completionSource.Task;
    }

    public static Task PostAsync(this SynchronizationContext synchronizationContext, Func<Task> asyncAction)
    {
        var completionSource = new TaskCompletionSource<int>();
        // Post takes this async lambda as async void, so the try/catch inside is the only path
        // that carries a failure of the awaited task back to the caller.
        synchronizationContext.Post(async state =>
        {
            try
            {
                await asyncAction().ConfigureAwait(false);
                completionSource.TrySetResult(1);
            }
            catch (Exception ex)
            {
                completionSource.TrySetException(ex);
            }
        }, null);
        return completionSource.Task;
    }
}
