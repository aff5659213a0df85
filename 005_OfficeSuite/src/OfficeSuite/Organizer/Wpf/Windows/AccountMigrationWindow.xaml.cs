using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    /// <summary>
    /// The account migration wizard's window for the given accounts (the one account alone when it is opened for
    /// it), on the wizard view model that the registered factory makes from them; as the contacts accounts' window,
    /// closing it cancels the current step where that step can be cancelled.
    /// </summary>
    public partial class AccountMigrationWindow
    {
        private readonly AccountMigrationViewModel accountMigrationViewModel;

        public AccountMigrationWindow(IEnumerable<OrganizerAccountViewModel> accounts, bool isSingleAccount)
        {
            accountMigrationViewModel = ServiceLocator.Current
                .GetInstance<Func<IEnumerable<OrganizerAccountViewModel>, bool, AccountMigrationViewModel>>()(accounts, isSingleAccount);
            DataContext = accountMigrationViewModel;

            InitializeComponent();
        }

        private void AccountMigrationWindow_OnClosed(object sender, EventArgs e)
        {
            (accountMigrationViewModel.CurrentViewModel as ICancelable)?.Cancel();
        }
    }
}
