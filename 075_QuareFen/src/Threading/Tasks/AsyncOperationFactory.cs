/*
 * Creates an IAsyncOperation backed by TaskWithProgress, which calls the factory immediately, so
 * the work is already running when Create returns and its progress is exposed as an observable.
 */
namespace QuareFen.Threading.Tasks
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class AsyncOperationFactory
    {
        // Hot task with reactive progress reporting.
        public static IAsyncOperation<T> Create<T>(
            Func<IProgress<int>?, CancellationToken, Task<T>> taskFactory,
            CancellationToken cancellationToken = default)
        {
            return new TaskWithProgress<T>(taskFactory, cancellationToken);
        }
    }
}
