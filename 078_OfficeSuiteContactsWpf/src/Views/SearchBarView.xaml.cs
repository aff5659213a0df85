/*
 * Search bar that moves focus into its search box when the window's FocusSearch composite command
 * runs, and rebuilds the advanced-search filters when that popup opens. On load it registers its
 * own command with the window's commands, and on cleanup it unregisters it. A popup close is
 * passed on through an event.
 */
using OfficeSuite.Controls.Wpf;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using System;
using System.Windows;

namespace OfficeSuite.Contacts.Wpf.Views
{
    /// <summary>
    /// Interaction logic for SearchBarView.xaml
    /// </summary>
    public partial class SearchBarView : UserControlBase
    {
        public event EventHandler<EventArgs> AdvansedSearchPopupClosed;

        private IMainWindowCommands mainWindowCommands;
        /// <summary>
        /// Created once per view, so the instance later unregistered is the same one that was
        /// registered.
        /// </summary>
        private DelegateCommand focusSearchCommand;

        public SearchBarView()
        {
            InitializeComponent();
            focusSearchCommand = new(OnFocusSearch);
        }

        private void OnFocusSearch()
        {
            if (!searchBox.IsKeyboardFocusWithin)
            {
                searchBox.Focus();
            }
        }

        private void SearchBarView_OnLoaded(object sender, RoutedEventArgs e)
        {
            mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            // WPF can raise Loaded more than once, and this check keeps the command from being
            // registered twice.
            if (mainWindowCommands != null && !mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands?.FocusSearch.RegisterCommand(focusSearchCommand);
            }
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            if (mainWindowCommands != null && mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands.FocusSearch.UnregisterCommand(focusSearchCommand);
            }
        }

        private void SearchBox_AdvancedSearchOpening(object sender, RoutedEventArgs e)
        {
            // Clearing before populating rebuilds the filters on each opening instead of adding to
            // the last set; a different data context leaves them untouched.
            if (DataContext is SearchBarViewModel vm)
            {
                vm.ClearAdvancedSearchFilters();
                vm.PopulateAdvancedSearchFilters();
            }
        }

        /// <summary>
        /// Re-raises the search box's close with this view as sender.
        /// </summary>
        private void SearchBox_AdvansedSearchPopupClosed(object sender, EventArgs e)
        {
            AdvansedSearchPopupClosed?.Invoke(this, e);
        }
    }
}
