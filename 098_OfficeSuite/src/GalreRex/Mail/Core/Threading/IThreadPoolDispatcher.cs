/*
 * Contract for running sync or async delegates, with or without a result, each given a
 * CancellationToken, plus a parameterless Cancel.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Threading
{
    public interface IThreadPoolDispatcher
    {
        Task<T> PostAsync<T>(System.Func<CancellationToken, T> func);
        Task<T> PostAsync<T>(System.Func<CancellationToken, Task<T>> func);
        Task PostAsync(System.Func<CancellationToken, Task> func);
        Task PostAsync(System.Action<CancellationToken> action);
        void Cancel();
    }
}
