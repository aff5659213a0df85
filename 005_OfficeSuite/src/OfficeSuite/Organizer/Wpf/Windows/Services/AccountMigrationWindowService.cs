/*
 * Opens the account migration window either for all accounts awaiting migration or for one
 * account, and reports when the count of valid accounts may have changed. Accounts is rebuilt
 * through the factory on each read, so ValidAccountsCount reflects the application's current list.
 * ValidAccountsCountChanged fires when the application adds or removes an account and after every
 * run of the dialog, whether it succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
    public class AccountMigrationWindowService : IAccountMigrationWindowService
    {
        private readonly IMailApplication application;
        private readonly Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory;
        private readonly ILogger logger;
        private readonly IWindowsManager windowsManager;

        public event EventHandler ValidAccountsCountChanged;

        public AccountMigrationWindowService(IMailApplication application,
            Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory, ILogger logger, IWindowsManager windowsManager)
        {
            this.organizerAccountViewModelFactory = organizerAccountViewModelFactory;
            this.logger = logger;
            this.windowsManager = windowsManager;
            this.application = application;

            // These subscriptions are made once, in the constructor.
            this.application.AccountAdded += (o, a) => ValidAccountsCountChanged?.Invoke(this, EventArgs.Empty);
            this.application.AccountRemoved += (o, a) => ValidAccountsCountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lazy projection: each enumeration calls the factory again and creates new view models.
        /// </summary>
        private IEnumerable<OrganizerAccountViewModel> Accounts => application.AccountsToMigrate.Select(organizerAccountViewModelFactory);

        /// <summary>
        /// Counts accounts whose migration state is past None (not started).
        /// </summary>
        public int ValidAccountsCount => Accounts.Count(x => x.State is >
            OrganizerAccountState.None);

        public void ShowDialog() => ShowDialog(isSingleAccount: false);

        public void ShowDialog(Account account) => ShowDialog(isSingleAccount: true, account);

        /// <summary>
        /// Exceptions from building or showing the window are logged rather than rethrown, and a
        /// window that was created is closed.
        /// </summary>
        private void ShowDialog(bool isSingleAccount, Account account = null)
        {
            AccountMigrationWindow accountMigrationWindow = null;

            try
            {
                // For example, a single account yields a one-element array. Otherwise the lazy
                // Accounts sequence is passed on and enumerated only when the window reads it.
                var accounts = isSingleAccount ? new OrganizerAccountViewModel[] { organizerAccountViewModelFactory(account) } : Accounts;
                accountMigrationWindow = new AccountMigrationWindow(accounts, isSingleAccount)
                {
                    Owner = windowsManager.MainWindow,
                };

                accountMigrationWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                accountMigrationWindow?.Close();
            }
            finally
            {
                // Raised after the modal window returns or fails, so listeners can recount.
                ValidAccountsCountChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
