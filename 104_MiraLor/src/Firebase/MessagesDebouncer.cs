using System;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Firebase
{
    /// <summary>
    /// Collapses a burst of push messages into one ExecuteAction, raised through the dispatcher once no message has
    /// come for the quiet period; each message starts the period again.
    /// </summary>
    public sealed class MessagesDebouncer : IDisposable
    {
        private static readonly TimeSpan QuietPeriod = TimeSpan.FromSeconds(5);

        private readonly IDispatcher dispatcher;
        private readonly Timer timer;
        private bool disposed;

        public MessagesDebouncer(IDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            timer = new Timer(OnQuietPeriodElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler ExecuteAction;

        public void MessageReceived()
        {
            lock (timer)
            {
                if (!disposed)
                {
                    timer.Change(QuietPeriod, Timeout.InfiniteTimeSpan);
                }
            }
        }

        public void Dispose()
        {
            lock (timer)
            {
                disposed = true;
                timer.Dispose();
            }
        }

        private void OnQuietPeriodElapsed(object state)
        {
            lock (timer)
            {
                if (disposed)
                {
                    return;
                }
            }

            _ = dispatcher.InvokeAsync(() => ExecuteAction?.Invoke(this, EventArgs.Empty));
        }
    }
}
