/*
 * Opens the contacts account migration window when at least one contacts account needs OAuth
 * migration. GetContactsAccountsToMigrate filters the application's contacts accounts lazily.
 * ShowDialog turns them into view models and builds the migration view model through the injected
 * factory, passing false as its bool argument. It then marks the state as a contacts migration and
 * shows the window modally over the main window, and failures are logged instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;

namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
    internal class ContactsAccountMigrationWindowService : IContactsAccountMigrationWindowService
    {
        private readonly IApplication application;
        private readonly ILogger logger;
        private readonly IWindowsManager windowsManager;
        private readonly Func<IEnumerable<OrganizerAccountViewModel>, bool, AccountMigrationViewModel> accountMigrationViewModelFactory;
        private readonly Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory;

        public ContactsAccountMigrationWindowService(IApplication application, ILogger logger, IWindowsManager windowsManager,
            Func<IEnumerable<OrganizerAccountViewModel>, bool, AccountMigrationViewModel> accountMigrationViewModelFactory,
            Func<Account, OrganizerAccountViewModel> organizerAccountViewModelFactory)
        {
            this.application = application;
            this.logger = logger;
            this.windowsManager = windowsManager;
            this.accountMigrationViewModelFactory = accountMigrationViewModelFactory;
            this.organizerAccountViewModelFactory = organizerAccountViewModelFactory;
        }

        public void ShowDialog()
        {
            ContactsAccountMigrationWindow accountMigrationWindow = null;

            try
            {
                // ToList runs the factory once per account, so the Any check and the view model
                // factory use the same instances.
                var organizerAccountViewModels = GetContactsAccountsToMigrate()
                    .Select(a => organizerAccountViewModelFactory(a))
                    .ToList();

                // With no accounts to migrate, no window is shown and nothing is logged.
                if (organizerAccountViewModels.Any() is true)
                {
                    var accountMigrationViewModel = accountMigrationViewModelFactory(organizerAccountViewModels, false);
                    // Set before the window is built, so the flag is in place when the view model
                    // becomes the window's data context.
                    accountMigrationViewModel.State.IsContactsMigration = true;

                    accountMigrationWindow = new ContactsAccountMigrationWindow(accountMigrationViewModel)
                    {
                        Owner = windowsManager.MainWindow,
                    };

                    accountMigrationWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                accountMigrationWindow?.Close();
            }
        }

        /// <summary>
        /// Queries the application afresh on each call, and Any stops at the first matching
        /// account.
        /// </summary>
        public bool ThereAreAccountsToMigrate() => GetContactsAccountsToMigrate().Any();

        /// <summary>
        /// Iterator method: GetAccounts runs only when the result is enumerated, not when this
        /// method is called.
        /// </summary>
        private IEnumerable<Account> GetContactsAccountsToMigrate()
        {
            var allAccounts = this.application.GetAccounts<IContactsAccount>();

            foreach (var acc in allAccounts)
            {
                // Only accounts whose flag is true are yielded.
                if (acc.NeedsOAuthMigration is true)
                {
                    yield return acc.Account;
                }
            }
        }
    }
}
