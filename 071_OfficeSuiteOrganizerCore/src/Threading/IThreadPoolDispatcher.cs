/*
 * Posts work as a function or action that receives a CancellationToken. The returned Task carries
 * the function's value, even when the function itself returns a task. Cancel takes no arguments
 * and applies to the dispatcher as a whole.
 */
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Threading
{
    // FUNC
    
    public interface IThreadPoolDispatcher
    {
        // <T> - RETURNED FROM FUNCTION
        Task<T> PostAsync<T>(Func<System.Threading.CancellationToken, T> func);

        // <T> - RETURNED FROM FUNCTION
        Task<T> PostAsync<T>(Func<System.Threading.CancellationToken, Task<T>> func);    
        
        Task PostAsync(Func<System.Threading.CancellationToken, Task> func);

        // ACTION

        Task PostAsync(Action<System.Threading.CancellationToken> action);

        void Cancel();
    }
}
