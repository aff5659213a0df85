/*
 * Code-behind for the account list. Each time the view loads, it routes the main window's
 * delete-account command to the current view model's command. During mouse moves it drops the list
 * box's mouse capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Commands;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class AccountListView
    {
        public AccountListView()
        {
            this.InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var mainWindowCommands = WindowCommandsProvider.GetCommands(this);

            var viewModel = DataContext as AccountListViewModel;

            // Clearing first matters because Loaded can fire again after the view is unloaded and
            // reloaded, and binding twice would stack duplicate routes.
            CompositeCommandBindings.Clear(this);
            // The commands are passed as lambdas, so they are read when the binding uses them;
            // viewModel is null if DataContext is not an AccountListViewModel.
            CompositeCommandBindings.Bind(this, () => mainWindowCommands.DeleteAccount, () => viewModel.DeleteAccountCommand);
        }

        private void AccountItems_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListBox mListBox && mListBox.IsMouseCaptured)
            {
                // prevent dragging on desktop on account list view by releasing the mouse capture
                mListBox.ReleaseMouseCapture();
            }
        }
    }
}
