/*
 * Runs work on the WPF application's UI thread by forwarding each call to
 * Application.Current.Dispatcher, either blocking until the callback has run or returning a Task
 * that completes once it has.
 */
namespace SynchronizerApp
{
    using QuareFen.Core.Contracts.Interfaces;
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    public class MainThreadDispatcher : IDispatcher
    {
        public bool CheckAccess()
        {
            return Application.Current.Dispatcher.CheckAccess();
        }

        public void Invoke<T>(Action callback)
        {
            Application.Current.Dispatcher.Invoke(callback);
        }

        public T InvokeFunc<T>(Func<T> callback)
        {
            return Application.Current.Dispatcher.Invoke(callback);
        }

        public Task<T> InvokeFuncAsync<T>(Func<T> callback)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }

        public Task InvokeAsync(Action callback)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }

        /// <summary>
        /// The interface's priority is converted to WPF's DispatcherPriority by numeric value, so
        /// each member lands on the WPF priority with the same number.
        /// </summary>
        public Task InvokeAsync(Action callback, DispatcherPriority priority)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback, (System.Windows.Threading.DispatcherPriority)priority).Task;
        }

        /// <summary>
        /// Throws InvalidOperationException when called from any thread other than the
        /// dispatcher's.
        /// </summary>
        public void VerifyAccess()
        {
            Application.Current.Dispatcher.VerifyAccess();
        }
    }
}
