using System;
using System.Threading.Tasks;

namespace QuareFen.Wpf.InteractionRequest
{
    /// <summary>
    /// Lets a view model ask its view for an interaction and await its result: RaiseAsync hands the
    /// context to whatever listens to Raised (a trigger action in the view), which answers through
    /// the event's Callback. With no listener the task ends at once with the default result.
    /// </summary>
    public class InteractionRequest<TContext, TResult>
    {
        public event EventHandler<InteractionRequestedEventArgs<TResult>> Raised;

        public Task<TResult> RaiseAsync(TContext context = default)
        {
            var handler = Raised;
            if (handler == null)
            {
                return Task.FromResult(default(TResult));
            }

            var completion = new TaskCompletionSource<TResult>();
            handler(this, new InteractionRequestedEventArgs<TResult>(context, result => completion.TrySetResult(result)));
            return completion.Task;
        }
    }

    /// <summary>An interaction whose result is not used.</summary>
    public class InteractionRequest<TContext> : InteractionRequest<TContext, object>
    {
    }

    /// <summary>An interaction with neither context nor result, such as closing a window.</summary>
    public class InteractionRequest : InteractionRequest<object>
    {
    }

    public class InteractionRequestedEventArgs<TResult> : EventArgs
    {
        public InteractionRequestedEventArgs(object context, Action<TResult> callback)
        {
            Context = context;
            Callback = callback;
        }

        public object Context { get; }

        public Action<TResult> Callback { get; }
    }
}
