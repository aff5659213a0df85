using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Threading
{
    /// <summary>
    /// An auto-reset event that is awaited: each Set lets one waiter through. Hands on to Nito.AsyncEx.
    /// </summary>
    public class AsyncAutoResetEvent
    {
        private readonly Nito.AsyncEx.AsyncAutoResetEvent autoResetEvent;

        public AsyncAutoResetEvent(bool set = false)
        {
            autoResetEvent = new Nito.AsyncEx.AsyncAutoResetEvent(set);
        }

        public void Set() => autoResetEvent.Set();

        public Task WaitAsync(CancellationToken cancellationToken) => autoResetEvent.WaitAsync(cancellationToken);
    }
}
