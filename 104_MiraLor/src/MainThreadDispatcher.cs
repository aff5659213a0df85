using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor
{
    /// <summary>
    /// Implements IDispatcher by forwarding each call to the WPF dispatcher of the current
    /// Application.
    /// </summary>
    public class MainThreadDispatcher : IDispatcher
    {
        /// <summary>
        /// Reports false when no Application exists, so callers treat that case as being off the UI
        /// thread.
        /// </summary>
        public bool CheckAccess() => Application.Current?.Dispatcher.CheckAccess() ?? false;

        /// <summary>
        /// Without an Application, the callback is skipped and the call returns at once.
        /// </summary>
        public void Invoke(Action callback) => Application.Current?.Dispatcher.Invoke(callback);

        public void Invoke<T>(Action callback) => Invoke(callback);

        /// <summary>
        /// With no Application, the callback never runs and an already-completed task is returned.
        /// </summary>
        public Task InvokeAsync(Action callback) => Application.Current?.Dispatcher.InvokeAsync(callback).Task ?? Task.CompletedTask;

        /// <summary>
        /// Without an Application, the callback is not run and default(T) comes back, such as 0 for
        /// int or null for a class.
        /// </summary>
        public T InvokeFunc<T>(Func<T> callback) => Application.Current is { } application ? application.Dispatcher.Invoke(callback) : default;

        public Task<T> InvokeFuncAsync<T>(Func<T> callback) => Application.Current?.Dispatcher.InvokeAsync<T>(callback).Task ?? Task.FromResult<T>(default);

        public Task InvokeAsync(Action callback, QuareFen.Core.Contracts.Interfaces.DispatcherPriority priority)
            => Application.Current?.Dispatcher.InvokeAsync(callback, ToWpf(priority)).Task ?? Task.CompletedTask;

        /// <summary>
        /// Throws only when an Application exists and the caller is off its thread.
        /// </summary>
        public void VerifyAccess() => Application.Current?.Dispatcher.VerifyAccess();

        private static System.Windows.Threading.DispatcherPriority ToWpf(QuareFen.Core.Contracts.Interfaces.DispatcherPriority priority)
        {
            // Only Background and Render are mapped by name; every other value runs at Normal
            // priority.
            return priority switch
            {
                QuareFen.Core.Contracts.Interfaces.DispatcherPriority.Background => System.Windows.Threading.DispatcherPriority.Background,
                QuareFen.Core.Contracts.Interfaces.DispatcherPriority.Render => System.Windows.Threading.DispatcherPriority.Render,
                _ => System.Windows.Threading.DispatcherPriority.Normal
            };
        }
    }
}
