/*
 * Contract for running callbacks through a dispatcher, synchronously or as tasks, optionally with
 * a DispatcherPriority, plus two access checks.
 */
using System;
using System.Threading.Tasks;

namespace QuareFen.Core.Contracts.Interfaces
{
    public interface IDispatcher
    {
        void Invoke<T>(Action callback);
        T InvokeFunc<T>(Func<T> callback);
        Task InvokeAsync(Action callback);
        Task InvokeAsync(Action callback, DispatcherPriority priority);
        Task<T> InvokeFuncAsync<T>(Func<T> callback);
        bool CheckAccess();
        void VerifyAccess();
    }
}
