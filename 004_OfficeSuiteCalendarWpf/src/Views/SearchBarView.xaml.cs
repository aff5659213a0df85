/*
 * Code-behind for the search bar: on Loaded it registers a command that focuses the search box
 * with the window's FocusSearch composite command, and Cleanup unregisters it. Opening the
 * advanced search rebuilds the view model's filters, and a closed advanced search popup is raised
 * again as this view's own event.
 */
using System;
using System.Windows;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;

namespace OfficeSuite.Calendar.Wpf.Views
{
    public partial class SearchBarView
    {
        private IMainWindowCommands? mainWindowCommands;
        private DelegateCommand focusSearchCommand;
        public event EventHandler<EventArgs>? AdvansedSearchPopupClosed;

        public SearchBarView()
        {
            InitializeComponent();
            focusSearchCommand = new DelegateCommand(OnFocusSearch);
        }

        private void OnFocusSearch()
        {
            searchBox.Focus();
        }

        private void SearchBarView_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            // The Contains check keeps a repeated Loaded from registering the same command twice.
            if (mainWindowCommands != null && !mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands?.FocusSearch.RegisterCommand(focusSearchCommand);
            }
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            // Only a command that is still registered is unregistered, so calling Cleanup more
            // than once is harmless.
            if (mainWindowCommands != null && mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands.FocusSearch.UnregisterCommand(focusSearchCommand);
            }
        }

        private void SearchBox_AdvancedSearchOpening(object? sender, RoutedEventArgs e)
        {
            if (DataContext is SearchBarViewModel viewModel)
            {
                // Filters are cleared before being populated, so each opening starts from a
                // freshly built set.
                viewModel.ClearAdvancedSearchFilters();
                viewModel.PopulateAdvancedSearchFilters();
            }
        }

        private void SearchBox_AdvansedSearchPopupClosed(object? sender, EventArgs e)
        {
            AdvansedSearchPopupClosed?.Invoke(this, e);
        }
    }
}
