namespace QuareFen.Threading.Tasks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a <see cref="Task"/> that gets completed as soon as
    /// the specified <see cref="CancellationToken"/>is canceled.
    /// If a <see cref="Task"/> is required, and the CancellationTokenTaskSource
    /// instance is garbage collected before the Task is completed, the token's
    /// registration won't be released until the CancellationToken is canceled.
    /// </summary>
    public sealed class CancellationTokenTaskSource : IDisposable
    {
        private readonly IDisposable? registration;

        public CancellationTokenTaskSource(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // A token that is already canceled gives an already-canceled task, and nothing is
                // registered.
                this.Task = Task.FromCanceled(cancellationToken);
            }
            else
            {
                var tcs = new TaskCompletionSource<object?>();
                // The task completes only through this callback, so it stays pending until the
                // token is canceled.
                this.registration = cancellationToken.Register(
                    () => tcs.TrySetCanceled(cancellationToken), useSynchronizationContext: false);

                this.Task = tcs.Task;
            }
        }

        public Task Task { get; private set; }

        /// <summary>
        /// Disposing before cancellation removes the callback, so the task then never completes.
        /// </summary>
        public void Dispose() => this.registration?.Dispose();
    }
}
