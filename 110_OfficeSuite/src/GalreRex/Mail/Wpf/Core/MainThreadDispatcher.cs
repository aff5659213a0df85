/*
 * Implements the dispatcher interface over the WPF application's UI dispatcher. It looks up
 * Application.Current.Dispatcher on every call, so an application object must exist.
 */
using System;
using System.Threading.Tasks;
using GalreRex.Mail.Common.Interfaces;
using System.Windows;
using DispatcherPriority = GalreRex.Mail.Common.Enums.DispatcherPriority;

namespace GalreRex.Mail.Wpf.Core
{
    public class MainThreadDispatcher : IDispatcher
    {
        public bool CheckAccess()
        {
            var dispatcher = Application.Current.Dispatcher;

            return dispatcher.CheckAccess();
        }

        public Task InvokeAsync(Action callback)
        {
            var dispatcher = Application.Current.Dispatcher;

            return dispatcher.InvokeAsync(callback).Task;
        }

        /// <summary>
        /// The priority is cast by numeric value to the WPF DispatcherPriority, so the two enums'
        /// values must match member for member.
        /// </summary>
        public Task InvokeAsync(Action callback, DispatcherPriority priority)
        {
            var dispatcher = Application.Current.Dispatcher;

            return dispatcher.InvokeAsync(callback, (System.Windows.Threading.DispatcherPriority)priority).Task;
        }

        public void VerifyAccess()
        {
            var dispatcher = Application.Current.Dispatcher;

            dispatcher.VerifyAccess();
        }
    }
}
