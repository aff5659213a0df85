/*
 * On load, binds the window's DeleteAccount command to the view model's command and routes the
 * view model's delete confirmation request to a Yes/No message box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Commands;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for AccountListView.xaml
    /// </summary>
    public partial class AccountListView : UserControl
    {
        private Microsoft.Xaml.Behaviors.EventTrigger confirmationDeleteAccountTrigger;

        public AccountListView()
        {
            InitializeComponent();
            // Loaded can fire again after the view is re-added to the tree, so its work is written
            // to be repeated.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var windowCommands = WindowCommandsProvider.GetCommands(this);
            var viewModel = DataContext as AccountListViewModel;

            // Clearing first means a repeated Loaded leaves a single binding.
            CompositeCommandBindings.Clear(this);
            CompositeCommandBindings.Bind(this, windowCommands.DeleteAccount, () => viewModel.DeleteAccountCommand, viewModel.DeleteAccountCommand);

            // Removing an account asks Yes or No first.
            confirmationDeleteAccountTrigger ??= this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
            confirmationDeleteAccountTrigger.SourceObject = viewModel?.ConfirmationDeleteAccountInteraction;
        }

        //// Release capture when mouse move
        private void AccountItems_MouseMove(object sender, MouseEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null && listBox.IsMouseCaptured)
            {
                listBox.ReleaseMouseCapture();
            }
        }
    }
}
