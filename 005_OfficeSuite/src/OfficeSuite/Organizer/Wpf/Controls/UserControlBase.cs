/*
 * A base user control that ties its data context's lifetime to loading and unloading. On Loaded it
 * notifies an ILoadNotificatable data context and subscribes to the dispatcher's shutdown and the
 * host window's Closed event. On Unloaded or at dispatcher shutdown, it calls Cleanup on an
 * ICleanup data context and then the virtual Cleanup. Closing the window only drops the shutdown
 * subscription, leaving cleanup to Unloaded. Errors during cleanup are logged when a service
 * locator is set, and are swallowed otherwise.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen.Core.Contracts.Interfaces;
using CommonServiceLocator;
using System;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class UserControlBase : UserControl
    {
        private Window parentWindow;

        public UserControlBase() : base()
        {
            Unloaded += UserControlBase_Unloaded;
            Loaded += UserControlBase_Loaded;
        }

        /// <summary>
        /// Removes the dispatcher's reference to this control once its window has closed.
        /// </summary>
        private void ParentWindow_Closed(object sender, EventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            }
        }

        private void UserControlBase_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                // Removing before adding leaves exactly one handler when a control is loaded again
                // after being unloaded.
                Application.Current.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
                Application.Current.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Closed -= ParentWindow_Closed;
                    window.Closed += ParentWindow_Closed;
                }
                // Kept for Unloaded, where the control is already out of the tree and
                // Window.GetWindow no longer finds the window.
                parentWindow = window;
            }
            // Runs on every Loaded, so a control loaded twice notifies its data context twice.
            if (this.DataContext is ILoadNotificatable)
                (this.DataContext as ILoadNotificatable).Loaded();
        }

        private void UserControlBase_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            }
            if (parentWindow != null)
            {
                parentWindow.Closed -= ParentWindow_Closed;
                parentWindow = null;
            }
            // Runs on every Unloaded, so a control that is loaded and unloaded again cleans up
            // again each time.
            CleanupInternal();
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            CleanupInternal();
        }

        private void CleanupInternal()
        {
            try
            {
                // The data context is cleaned before the subclass hook; an exception from the
                // first skips the second.
                if (this.DataContext is ICleanup cleanable)
                {
                    cleanable.Cleanup();
                }

                Cleanup();
            }
            catch (Exception ex)
            {
                if (ServiceLocator.IsLocationProviderSet)
                {
                    ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>().LogError(ex);
                }
            }
        }


        /// <summary>
        /// Control-specific teardown, called after the data context's cleanup and inside the same
        /// exception handler.
        /// </summary>
        protected virtual void Cleanup()
        {
        }
    }
}
