using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Threading.Tasks
{
    /// <summary>
    /// A running task that reports its progress, in percent, as it goes.
    /// </summary>
    public interface IAsyncOperation<T>
    {
        IObservable<int> Progress { get; }

        CancellationToken CancellationToken { get; }

        Task<T> AsTask();

        TaskAwaiter<T> GetAwaiter();
    }
}
