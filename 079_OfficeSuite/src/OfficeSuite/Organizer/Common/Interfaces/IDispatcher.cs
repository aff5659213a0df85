/*
 * Queues callbacks onto a dispatcher and inherits thread-access checks from IThreadIdentity. The
 * overloads accept a priority or return the callback's result, and InvokeAsyncIfNecessary also
 * returns the result as a task.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    using System;
    using System.Threading.Tasks;
    using OfficeSuite.Organizer.Common.Enums;
    
    public interface IDispatcher : IThreadIdentity
    {
        Task InvokeAsync(Action callback);

        Task InvokeAsync(Action callback, DispatcherPriority priority);

        Task<TResult> InvokeAsync<TResult>(Func<TResult> callback);

        Task<TResult> InvokeAsyncIfNecessary<TResult>(Func<TResult> callback);
    }
}
