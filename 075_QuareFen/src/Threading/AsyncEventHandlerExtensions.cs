/*
 * Raises async events by awaiting each subscriber in turn rather than running them in parallel; a
 * null handler completes at once.
 */
namespace QuareFen.Threading
{
    using System;
    using System.Threading.Tasks;

    public static class AsyncEventHandlerExtensions
    {
        public static async Task InvokeAsync<TEventArgs>(this AsyncEventHandler<TEventArgs>? asyncEventHandler, object? sender, TEventArgs eventArgs)
        {
            if (asyncEventHandler == null)
            {
                return;
            }

            // Subscribers run in invocation-list order, each finishing before the next starts; an
            // exception from one skips the rest and propagates to the caller.
            foreach (AsyncEventHandler<TEventArgs> asyncSubscriber in asyncEventHandler.GetInvocationList())
            {
                await asyncSubscriber.Invoke(sender, eventArgs);
            }
        }

        public static async Task InvokeAsync(this AsyncEventHandler? asyncEventHandler, object? sender, EventArgs eventArgs)
        {
            if (asyncEventHandler == null)
            {
                return;
            }

            foreach (AsyncEventHandler asyncSubscriber in asyncEventHandler.GetInvocationList())
            {
                await asyncSubscriber.Invoke(sender, eventArgs);
            }
        }
    }
}
