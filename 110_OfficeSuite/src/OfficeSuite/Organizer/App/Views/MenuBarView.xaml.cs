using System;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows.Media;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    ///     Interaction logic for MenuBarView.xaml.
    /// </summary>
    public partial class MenuBarView
    {
        public MenuBarView()
        {
            InitializeComponent();

            // Binding the busy switch and commands waits for Loaded, because the parent window and
            // DataContext are only reachable once the view is in the visual tree.
            Loaded += UserControlBase_Loaded;

            // When the dispatcher shutsdown cleanup the viewmodel if it exists
            Application.Current.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

        public IGlobalCommands GlobalCommands { get; set; }

        private void UserControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            var busyStateControllerImpl = DataContext as IBusyStateController;
            if (busyStateControllerImpl != null)
            {
                // The busy switch is copied only when a parent window implements IBusyWindow and
                // has one; otherwise the controller keeps its own.
                var window = FindParentWindow(this) as IBusyWindow;
                if (window != null && window.BusySwitch != null)
                {
                    busyStateControllerImpl.BusySwitch = window.BusySwitch;
                }
            }

            toggleReadingPaneLayoutCommand = new Prism.Commands.DelegateCommand<object>(OnToggleReadingPaneLayoutExecuted) { IsActive = true };

            var cmds = WindowCommandsProvider.GetCommands(this);
            // The cast is not checked; a DataContext that is not a MailMenuBarViewModel makes the
            // next line throw.
            var viewModel = DataContext as MailMenuBarViewModel;

            // Ties the window-level online/offline command to this view model's command.
            CompositeCommandBindings.Bind(this, cmds.ToggleOnlineOffline, null, viewModel.ToggleOnlineOffline);
        }

        private Prism.Commands.DelegateCommand<object> toggleReadingPaneLayoutCommand;
        private void OnToggleReadingPaneLayoutExecuted(object newReadingPanelLayout)
        {
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // Cleanup runs on dispatcher shutdown rather than on Unloaded, so the view model lives
            // as long as the application.
            CleanupInternal();
        }

        private void CleanupInternal()
        {
            var viewModel = DataContext as ICleanup;
            if (viewModel != null)
                viewModel.Cleanup();
        }

        protected virtual void Cleanup()
        {
        }

        #region Helpers
        /// <summary>
        /// This method finds the parent window that this instance belongs to
        /// </summary>
        /// <param name="child">A dependancy object (most likely a control)</param>
        /// <returns>The parent window or null.</returns>
        private static Window FindParentWindow(DependencyObject child)
        {
            // Walks up the visual tree one parent at a time until a Window is found or the root is
            // passed, returning null at the root.
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            var parentWindow = parentObject as Window;
            if (parentWindow != null)
                return parentWindow;

            return FindParentWindow(parentObject);
        }

        /// <summary>
        /// This methods find the parent of the type passed
        /// </summary>
        /// <typeparam name="T">The type to search for.</typeparam>
        /// <param name="child">A dependancy object (most likely a control)</param>
        /// <returns>The parent window or null.</returns>
        T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            var parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            var parent = parentObject as T;
            // Returns the nearest ancestor of type T, not the furthest.
            if (parent != null)
                return parent;

            return FindParent<T>(parentObject);
        }
        #endregion
    }
}
