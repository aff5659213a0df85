/*
 * Wires the mail menu bar to its window and data context once it is loaded, and cleans the data
 * context up when the application shuts down. On load, the data context receives the enclosing
 * window's busy switch if both sides support it. The view model's online/offline toggle is then
 * registered under the main window's ToggleOnlineOffline command. The enclosing window is found by
 * walking up the visual tree from this control.
 */
namespace GalreRex.Mail.Wpf.Views
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using MiraLor.Toolbars;

    using MailCore = GalreRex.Mail.Core;
    using OrganizerCore = GalreRex.Organizer.Core;
    using Prism.Commands;

    using GalreRex.Mail.Wpf.Common.Converters;
    using GalreRex.Mail.Wpf.Commands;
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Mail.Wpf.ViewModels;

    using Controls;
    using GalaSoft.MvvmLight;

    public partial class MailMenuBarView : MenuBar
    {
        private DelegateCommand<object> toggleReadingPaneLayoutCommand;

        public IGlobalCommands GlobalCommands { get; set; }

        public MailMenuBarView()
        {
            this.InitializeComponent();

            this.Loaded += this.UserControlBase_Loaded;
            // Cleanup is tied to the application dispatcher's ShutdownStarted event, so in the
            // shown code the data context is cleaned when the app begins shutting down, not when
            // this view unloads.
            Application.Current.Dispatcher.ShutdownStarted += this.Dispatcher_ShutdownStarted;
        }

        private void UserControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The busy switch is handed over only when the data context is an IBusyStateController
            // and the nearest Window ancestor is an IBusyWindow with a non-null switch. Otherwise
            // the controller keeps whatever switch it already had.
            if (this.DataContext is IBusyStateController busyStateController)
            {
                if (FindParentWindow(this) is IBusyWindow window && window.BusySwitch != null)
                {
                    busyStateController.BusySwitch = window.BusySwitch;
                }
            }

            // activate toggle reading pane layout delegate.
            this.toggleReadingPaneLayoutCommand = new DelegateCommand<object>(this.OnToggleReadingPaneLayoutExecuted) { IsActive = true };

            var mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            // Loading requires both of these to be present, since both are dereferenced without a
            // check. The provider must return commands, and DataContext must be a
            // MailMenuBarViewModel, because the as-cast yields null for any other type.
            var viewModel = DataContext as MailMenuBarViewModel;

            CompositeCommandBindings.RegisterCommand(this, mainWindowCommands.ToggleOnlineOffline, viewModel.ToggleOnlineOffline);           
        }

        private void OnToggleReadingPaneLayoutExecuted(object newReadingPanelLayout)
        {

        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            this.CleanupInternal();
        }

        private void CleanupInternal()
        {
            // Only data contexts implementing MvvmLight's ICleanup are cleaned. Any other data
            // context is left untouched.
            if (this.DataContext is ICleanup cleanupable)
            {
                cleanupable.Cleanup();
            }
        }




        protected virtual void Cleanup()
        {
        }






        /// <summary>
        /// Climbs VisualTreeHelper parents recursively, one level per call. It returns the first
        /// Window ancestor, or null once a parent-less element is reached, for example before the
        /// control sits inside a window.
        /// </summary>
        private static Window FindParentWindow(DependencyObject child)
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is Window parent)
            {
                return parent;
            }
            else
            {
                return FindParentWindow(parentObject);
            }
        }

        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is T parent)
            {
                return parent;
            }
            else
            {
                return this.FindParent<T>(parentObject);
            }
        }
    }
}
