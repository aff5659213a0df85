/*
 * Code-behind for the account list. On load, it ties the window's shared delete-account command to
 * the view model's own delete command. A mouse press on a label opens the premium upgrade window
 * through the app service locator.
 */
using System.Windows;
using System.Windows.Controls;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.ViewModels.FileMenu;

namespace GalreRex.Mail.Wpf.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for AccountListView.xaml
    /// </summary>
    public partial class AccountListView : UserControl
    {
        public AccountListView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var mainCmd = WindowCommandsProvider.GetCommands(this);
            // DataContext must already be an AccountListViewModel when Loaded fires. Otherwise vm
            // is null and reading its command on the next line throws.
            var vm = DataContext as AccountListViewModel;
            CompositeCommandBindings.RegisterCommand(this, mainCmd.DeleteAccount, vm.DeleteAccountCommand);
        }

        private void UpgradeToPremium_OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            AppServiceLocator.GoPremiumWindowService.ShowWindow();
        }
    }
}
