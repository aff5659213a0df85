/*
 * Code-behind for the search bar: on load it adds its own focus-search command to the window's
 * shared FocusSearch composite command, and it removes that command again on cleanup. Each time
 * the advanced search popup opens, it refreshes the view model's filters, and it marks left mouse
 * presses on the search element as handled.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    ///     Interaction logic for SearchBarView.xaml.
    /// </summary>
    public partial class SearchBarView : UserControlBase
    {
        private IMainWindowCommands mainWindowCommands;
        /// <summary>
        /// Created once per view, so the same instance is registered on load and later found and
        /// unregistered in Cleanup.
        /// </summary>
        private RelayCommand focusSearchCommand;

        public SearchBarView()
        {
            InitializeComponent();
            focusSearchCommand = new RelayCommand(OnFocusSearch);
        }

        private void OnFocusSearch()
        {
            SearchTextBox.Focus();
        }

        private void SearchBarView_OnLoaded(object sender, RoutedEventArgs e)
        {
            mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            // The Contains check keeps a repeated Loaded event from registering the command twice.
            if(mainWindowCommands != null  && !mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands?.FocusSearch.RegisterCommand(focusSearchCommand);
            }
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            // mainWindowCommands stays null if the view never loaded, in which case nothing was
            // registered.
            if (mainWindowCommands != null && mainWindowCommands.FocusSearch.RegisteredCommands.Contains(focusSearchCommand))
            {
                mainWindowCommands.FocusSearch.UnregisterCommand(focusSearchCommand);
            }
        }

        private void SearchBox_AdvancedSearchOpening(object sender, RoutedEventArgs e)
        {
            if (DataContext is SearchBarViewModel viewModel)
            {
                // Clearing first keeps a reopened popup from keeping the filters of the last opening.
                viewModel.ClearAdvancedSearchFilters();
                viewModel.PopulateAdvancedSearchFilters();
            }
        }

        private void Search_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from routing any further.
            e.Handled = true;
        }
    }
}
