/*
 * Keeps the file menu's account list: one AccountViewModel per loaded account, then one per
 * invalid account, plus an upgrade-to-premium entry for users without a Premium subscription.
 * Account events from the application rebuild the list and try to keep the same account selected.
 * Deleting an account asks for confirmation first, then removes the account and its data, fixes
 * the selection and returns to the start window when no accounts are left. Subscription changes
 * add or remove the upgrade entry, and Cleanup detaches that subscription handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Data;
using MiraLor.Localization;
using MiraLor.ViewModels;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using Prism.Commands;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Organizer.Common.Adapters;
using OfficeSuite.Organizer.Wpf.Utils;
using QuareFen;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class AccountListViewModel : ViewModelHandling, ICleanup
    {
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;
        private readonly ILocalization localization;
        /// <summary>
        /// Used only for loaded accounts. Invalid accounts are built directly in
        /// CreateInvalidAccount, with null as the last constructor argument.
        /// </summary>
        private readonly Func<Account, AccountViewModel> accountViewModelFactory;        
        private readonly IMailApplication application;
        private readonly IWindowsManager windowsManager;
        private readonly IUserManager userManager;
        private readonly IUpgradeButtonViewModel upgradeButtonViewModel;
        private readonly CurrentUserViewModel currentUserViewModel;
        /// <summary>
        /// Backing field for SelectedAccount. It holds a view model instance, which is replaced
        /// each time the list is rebuilt.
        /// </summary>
        private AccountViewModel selectedAccount;

        public event Action SelectionChanged;
        
        /// <summary>
        /// Only a Yes result from this request leads ExecuteDeleteAccount to delete anything.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationDeleteAccountInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public AccountListViewModel(
            ILogger logger,
            IGlobalSettings settings,
            IMailApplication application,
            ILocalization localization,
            Func<Account, AccountViewModel> accountViewModelFactory,
            IWindowsManager windowsManager,
            IExceptionHelper exceptionHelper,
            IUserManager userManager,
            IUpgradeButtonViewModel upgradeButtonViewModel,
            CurrentUserViewModel currentUserViewModel) : base(exceptionHelper)
        {
            this.logger = logger;
            this.settings = settings;
            this.application = application;
            this.localization = localization;
            this.accountViewModelFactory = accountViewModelFactory;
            this.localization = localization;
            this.windowsManager = windowsManager;
            this.userManager = userManager;
            this.upgradeButtonViewModel = upgradeButtonViewModel;
            this.currentUserViewModel = currentUserViewModel;

            Items = new ObservableCollection<InfoPageItemViewModel>();
            // The initial list comes from the application's current state, before any change
            // handlers are attached.
            PopulateAccounts(application.UserAccounts, application.InvalidAccounts);
            DeleteAccountCommand = new DelegateCommand<AccountViewModel>((vm) =>
            {
                // The command action is synchronous, so the returned task is passed to
                // TaskExtensions.Forget together with the logger instead of being awaited.
                TaskExtensions.Forget(ExecuteDeleteAccount(vm), logger);
            });
            userManager.SubscriptionTypeChanged += UserManagerOnSubscriptionTypeChanged;

            // WeakEventManager lets the application raise these events without keeping this view
            // model alive. Removal goes to the delete path, and the other three events share the
            // non-delete path.
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountRemoved), ApplicationOnAccountsDelete);
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountAdded), ApplicationOnAccountsChange);
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.DefaultAccountChanged), ApplicationOnAccountsChange);
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(application.AccountPositionChanged), ApplicationOnAccountsChange);
        }

        private void ApplicationOnAccountsChange(object sender, AccountEventArgs accountEventArgs)
        {
            AccountChanged(accountEventArgs, false);
        }

        private void ApplicationOnAccountsDelete(object sender, AccountEventArgs accountEventArgs)
        {
            AccountChanged(accountEventArgs, true);
        }

        private void AccountChanged(AccountEventArgs accountEventArgs, bool isDelete)
        {
            // Once shutdown has started, the list is no longer rebuilt.
            if (application.HasShutdownStarted)
                return;
            // The Account model is captured rather than the view model, because PopulateAccounts
            // creates new view models. Example: with B selected in [A, B], removing A rebuilds the
            // list as [B'], and selection moves to B' by matching the same Account. If B itself is
            // removed, the first entry is chosen, or null if the list is empty.
            var currentSelectedAccount = SelectedAccount?.Account;
            var invalidAccounts = application.InvalidAccounts.ToList();
            // On removal, a local copy of InvalidAccounts drops the removed account before the
            // list is rebuilt.
            if (isDelete && invalidAccounts.Contains(accountEventArgs.Account))
            {
                invalidAccounts.Remove(accountEventArgs.Account);
            }

            PopulateAccounts(application.UserAccounts, invalidAccounts);
            if (currentSelectedAccount != null)
            {
                SelectedAccount = Accounts.FirstOrDefault(a => a.Account == currentSelectedAccount);
            }
            if (SelectedAccount == null)
            {
                SelectedAccount = Accounts.FirstOrDefault();
            }
        }

        public ObservableCollection<InfoPageItemViewModel> Items { get; set; }

        /// <summary>
        /// Items also holds the upgrade entry, so this view keeps only account view models, in list
        /// order.
        /// </summary>
        public IEnumerable<AccountViewModel> Accounts => Items.OfType<AccountViewModel>();

        public DelegateCommand<AccountViewModel> DeleteAccountCommand { get; set; }
        
        public AccountViewModel SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                // Assigning the current value raises neither SelectionChanged nor PropertyChanged.
                // SelectionChanged fires before the property notification.
                if (selectedAccount != value)
                {
                    selectedAccount = value;
                    SelectionChanged?.Invoke();
                    RaisePropertyChanged();
                }
            }
        }


        /// <summary>
        /// Clear also removes any upgrade entry, so a non-Premium user gets it inserted again at
        /// the end. The resulting order is loaded accounts, then invalid accounts, with the upgrade
        /// entry at index 1.
        /// </summary>
        public void PopulateAccounts(IEnumerable<Account> loadedAccounts, IEnumerable<Account> invalidAccounts)
        {
            Items.Clear();
            foreach (var account in loadedAccounts.ToList())
            {
                AccountViewModel accountViewModel = accountViewModelFactory(account);
                Items.Add(accountViewModel);
            }

            foreach (var invalidAccount in invalidAccounts)
            {
                Items.Add(CreateInvalidAccount(invalidAccount));
            }

            if (userManager.User.SubscriptionType != SubscriptionType.Premium)
            {
                ShowPremiumNotification();
            }
        }

        private InfoPageItemViewModel CreateInvalidAccount(Account brokenAccount)
        {
            var infoAccountVm = new AccountViewModel(logger, localization, brokenAccount, application, null);
            return infoAccountVm;
        }

        public void Cleanup()
        {
            userManager.SubscriptionTypeChanged -= UserManagerOnSubscriptionTypeChanged;
        }

        async Task ExecuteDeleteAccount(AccountViewModel accountViewModel)
        {
            var notification = new Notification(
            localization.Localize("OSM_ConfirmDeleteAccountTitle"),
                string.Format(localization.Localize("OSM_ConfirmDeleteAccountMessage"), accountViewModel.EmailAddress));

            MessageBoxResult result = await ConfirmationDeleteAccountInteraction.RaiseAsync(notification);

            if (result == MessageBoxResult.Yes)
            {
                // Compared by Id and computed before removal, since the account may be gone from
                // the list afterwards.
                bool deletedSelectedAccount = SelectedAccount?.Account.Id == accountViewModel.Account.Id;
                //If mailAccount in accountViewModel is null then Invalid Account is deleted. If it is deleted we need to Load all
                //accounts again so we can refresh the list.
                bool deleteBrokenAccount = (application.GetMailAccount(accountViewModel.Account) == null) 
                                           && (application.GetAccount<ICalendarAccount>(accountViewModel.Account) == null);
                // The account is removed, then its account, mail and calendar data are deleted, in
                // that order. The calendar step casts the application to ICalendarApplication.
                await application.RemoveAccountAsync(accountViewModel.Account);
                application.DeleteAccount(accountViewModel.Account);
                application.DeleteMailAccountData(accountViewModel.Account);
                (application as ICalendarApplication).DeleteCalendarAccountData(accountViewModel.Account);

                if (deleteBrokenAccount)
                {
                    PopulateAccounts(application.UserAccounts, application.InvalidAccounts);
                }

                // Selection moves by setting IsSelected on the first remaining account view model,
                // not by assigning SelectedAccount.
                if (deletedSelectedAccount)
                {
                    var firstAccountVm = Accounts.FirstOrDefault();
                    if (firstAccountVm != null)
                        firstAccountVm.IsSelected = true;
                }

                // Both the valid and the invalid account lists must be empty. Only then are
                // compose windows closed and the main window swapped for the start window.
                if (!application.UserAccounts.Any() && !application.InvalidAccounts.Any())
                {
                    windowsManager.CloseComposeWindows();
                    windowsManager.HideMainWindow();
                    windowsManager.ShowStartWindow();
                }
            }
        }
        
        /// <summary>
        /// Premium hides the upgrade entry, and every other subscription type shows it.
        /// </summary>
        private void UserManagerOnSubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
        {
            if (e.SubscriptionType == SubscriptionType.Premium)
            {
                HidePremiumNotification();
                return;
            }

            ShowPremiumNotification();
        }

        private void ShowPremiumNotification()
        {
            // Keeps at most one upgrade entry in the list.
            if (Items.Any(x => x is UpgradeToPremiumViewModel))
                return;

            // Example: [A, B] becomes [A, Upgrade, B], and an empty list becomes [Upgrade].
            int index = Items.Count > 0 ? 1 : 0;
            Items.Insert(index, new UpgradeToPremiumViewModel(upgradeButtonViewModel, currentUserViewModel));
        }

        private void HidePremiumNotification()
        {
            // Iterating a snapshot lets items be removed from the ObservableCollection during the
            // loop, and every upgrade entry found is removed.
            foreach (var item in Items.ToArray())
            {
                if (item is UpgradeToPremiumViewModel)
                {
                    Items.Remove(item);
                }
            }
        }
    }
}
