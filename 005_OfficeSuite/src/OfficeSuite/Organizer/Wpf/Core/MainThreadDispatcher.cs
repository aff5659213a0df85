/*
 * Runs work on the WPF application's dispatcher thread through the IDispatcher and IThreadIdentity
 * interfaces. Every member looks up Application.Current.Dispatcher when it is called, so a WPF
 * Application must already exist.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class MainThreadDispatcher : IDispatcher, IThreadIdentity
    {
        public bool CheckAccess()
        {
            return Application.Current.Dispatcher.CheckAccess();
        }

        public Task InvokeAsync(Action callback)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }

        public Task<TResult> InvokeAsync<TResult>(Func<TResult> callback)
        {
            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }

        /// <summary>
        /// Skips queuing when the caller is already on the dispatcher thread; in that case an
        /// exception from the callback is thrown directly instead of being returned in a faulted
        /// task.
        /// </summary>
        public Task<TResult> InvokeAsyncIfNecessary<TResult>(Func<TResult> callback)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                return Task.FromResult(callback());
            }

            return Application.Current.Dispatcher.InvokeAsync(callback).Task;
        }

        public Task InvokeAsync(Action callback, DispatcherPriority priority)
        {
            // The enum cast keeps only the numeric value, so each value in the app's
            // DispatcherPriority must match WPF's value with the same meaning.
            return Application.Current.Dispatcher.InvokeAsync(callback, (System.Windows.Threading.DispatcherPriority)priority).Task;
        }

        public void VerifyAccess()
        {
            // Throws InvalidOperationException when called from any thread other than the
            // dispatcher's.
            Application.Current.Dispatcher.VerifyAccess();
        }
    }
}
