/*
 * Wraps a task started from a factory together with a Reactive subject carrying its progress and
 * outcome. Values reported through the IProgress handed to the factory are forwarded to the
 * subject, and a continuation ends the subject with OnCompleted, or with OnError on cancellation
 * or fault. Awaiting the instance or calling AsTask yields the underlying task.
 */
namespace QuareFen.Threading.Tasks
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Reactive.Subjects;

    internal class TaskWithProgress<T> : IAsyncOperation<T>
    {
        private readonly Task<T> task;
        private readonly Subject<int> progressSubject;
        private readonly CancellationToken cancellationToken;

        internal TaskWithProgress(
            Func<IProgress<int>?, CancellationToken, Task<T>> taskFactory,
            CancellationToken cancellationToken)
        {
            if (taskFactory == null)
            {
                throw new ArgumentNullException(nameof(taskFactory));
            }

            this.progressSubject = new Subject<int>();
            this.cancellationToken = cancellationToken;
            // Progress<int> posts each report to the SynchronizationContext captured here, if
            // there is one, so subscribers may receive values on that context rather than on the
            // reporting thread.
            var progress = new Progress<int>(value => this.progressSubject.OnNext(value));

            this.task = taskFactory(progress, cancellationToken);

            this.task.ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    this.progressSubject.OnError(new TaskCanceledException("The operation was canceled."));
                }
                else if (t.IsFaulted)
                {
                    // The inner exception is passed on unwrapped, falling back to the
                    // AggregateException itself.
                    this.progressSubject.OnError(t.Exception.InnerException ?? t.Exception);
                }
                else
                {
                    this.progressSubject.OnCompleted();
                }
            }, TaskContinuationOptions.RunContinuationsAsynchronously);
        }

        public IObservable<int> Progress => this.progressSubject;

        public Task<T> AsTask() => this.task;

        public CancellationToken CancellationToken => this.cancellationToken;

        public TaskAwaiter<T> GetAwaiter() => this.task.GetAwaiter();
    }
}
