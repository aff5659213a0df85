// Stand-in for Dasync.Collections (the AsyncEnumerator package, not served here): an asynchronous
// sequence whose producer runs alongside its reader, handing over one item at a time.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dasync.Collections
{
    public interface IAsyncEnumerable
    {
        IAsyncEnumerator GetAsyncEnumerator(CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface IAsyncEnumerator : IDisposable
    {
        object Current { get; }

        Task<bool> MoveNextAsync();
    }

    public class AsyncEnumerable<T> : IAsyncEnumerable
    {
        private readonly Func<AsyncEnumerator<T>.Yield, Task> enumerationFunction;

        public AsyncEnumerable(Func<AsyncEnumerator<T>.Yield, Task> enumerationFunction)
        {
            this.enumerationFunction = enumerationFunction;
        }

        public IAsyncEnumerator GetAsyncEnumerator(CancellationToken cancellationToken = default(CancellationToken))
        {
            return new AsyncEnumerator<T>(this.enumerationFunction, cancellationToken);
        }
    }

    /// <summary>
    /// Starts the producer on the first MoveNextAsync; each ReturnAsync waits until the reader asks
    /// for the next item, so the producer never runs more than one item ahead.
    /// </summary>
    public class AsyncEnumerator<T> : IAsyncEnumerator
    {
        private readonly Func<Yield, Task> enumerationFunction;
        private readonly CancellationToken cancellationToken;
        private readonly SemaphoreSlim itemRequested = new SemaphoreSlim(0);
        private TaskCompletionSource<bool> itemReady;
        private Task producer;
        private bool disposed;

        public AsyncEnumerator(Func<Yield, Task> enumerationFunction, CancellationToken cancellationToken)
        {
            this.enumerationFunction = enumerationFunction;
            this.cancellationToken = cancellationToken;
        }

        public T Current { get; private set; }

        object IAsyncEnumerator.Current => this.Current;

        public async Task<bool> MoveNextAsync()
        {
            if (this.disposed || this.cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            this.itemReady = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (this.producer == null)
            {
                this.producer = Task.Run(RunProducerAsync);
            }
            else
            {
                this.itemRequested.Release();
            }

            return await this.itemReady.Task.ConfigureAwait(false);
        }

        private async Task RunProducerAsync()
        {
            try
            {
                await this.enumerationFunction(new Yield(this)).ConfigureAwait(false);
                this.itemReady.TrySetResult(false);
            }
            catch (OperationCanceledException)
            {
                this.itemReady.TrySetResult(false);
            }
            catch (Exception ex)
            {
                this.itemReady.TrySetException(ex);
            }
        }

        private async Task OnReturnAsync(T item)
        {
            this.Current = item;
            this.itemReady.TrySetResult(true);
            await this.itemRequested.WaitAsync(this.cancellationToken).ConfigureAwait(false);
            if (this.disposed)
            {
                throw new OperationCanceledException();
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                this.itemRequested.Release();
            }
        }

        public sealed class Yield
        {
            private readonly AsyncEnumerator<T> enumerator;

            internal Yield(AsyncEnumerator<T> enumerator)
            {
                this.enumerator = enumerator;
            }

            public Task ReturnAsync(T item) => this.enumerator.OnReturnAsync(item);
        }
    }
}
