/*
 * Base class that ties a user control's lifetime to its view model. On Loaded it passes the parent
 * window's busy switch to an IBusyStateController DataContext, subscribes to dispatcher shutdown
 * and notifies an ILoadNotificatable DataContext. On Unloaded or at shutdown it runs the view
 * model's Cleanup and then the overridable Cleanup.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Framework;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Wpf.Core;

namespace GalreRex.Mail.Wpf.Controls
{
    public class UserControlBase : System.Windows.Controls.UserControl
    {
        public UserControlBase()
        {
            this.Unloaded += UserControlBase_Unloaded;
            this.Loaded += UserControlBase_Loaded;
        }
        
        private void UserControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            var busyStateController = DataContext as IBusyStateController;
            if (busyStateController != null)
            {
                var busyWindow = FindParentWindow(this) as IBusyWindow;
                // The switch is copied only when the nearest Window ancestor implements
                // IBusyWindow and has a switch; otherwise the controller keeps its current one.
                if (busyWindow?.BusySwitch != null)
                {
                    busyStateController.BusySwitch = busyWindow.BusySwitch;
                }
            }

            if (Application.Current != null)
            {
                // Removing the handler before adding it keeps a single subscription when Loaded
                // fires more than once.
                Application.Current.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
                Application.Current.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            }

            if (this.DataContext is ILoadNotificatable)
            {
                (this.DataContext as ILoadNotificatable).Loaded();
            }
        }

        private void UserControlBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
            }

            CleanupInternal();
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            CleanupInternal();
        }

        /// <summary>
        /// An exception from either step is logged when a service locator is set, and swallowed
        /// otherwise; a failing view-model cleanup skips the control's own Cleanup.
        /// </summary>
        private void CleanupInternal()
        {
            try
            {
                var viewModel = this.DataContext as ICleanup;

                if (viewModel != null)
                {
                    viewModel.Cleanup();
                }

                Cleanup();
            }
            catch (Exception e)
            {
                if (ServiceLocator.IsLocationProviderSet)
                {
                    ServiceLocator.Current.GetInstance<ILogger>().LogException(e);
                }
            }
        }

        protected virtual void Cleanup()
        {
            
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first Window, or null on
        /// reaching the root without one.
        /// </summary>
        private static Window FindParentWindow(DependencyObject child)
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return null;
            }

            var parent = parentObject as Window;

            if (parent != null)
            {
                return parent;
            }

            //// else it's possible that the found object is another control, so check its parent
            return FindParentWindow(parentObject);
        }
    }
}
