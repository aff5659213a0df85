/*
 * One mail account's entry in the file menu. At construction it copies the address, display name,
 * localized server type and sync status from the account. Weak event subscriptions to the account
 * and the user manager keep the status, state and offline reason current; the weak manager does
 * not let those sources keep this view model alive. The commands open the account settings dialog,
 * the signature window, the calendar migration dialog and the set-as-default flow.
 * `AccountChanged` is raised after the settings dialog finishes.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Localization;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class AccountDetailsViewModel : BindableBase
    {
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        private readonly ILogger logger;
        private readonly IMailApplication application;
        private readonly ILocalization localization;
        private readonly IAccountSettingsWindowService accountSettingsWindowService;
        private readonly ISetDefaultAccountService setDefaultAccountService;
        private readonly IAccountMigrationWindowService accountMigrationWindowService;
        private readonly IAccountHostDataProvider accountHostDataProvider;
        private readonly AccountStatusHelper accountStatusHelper;

        public event EventHandler<EventArgs> AccountChanged;
        private IMailAccount account;

        public IMailAccount Account
        {
            get => account;
            // A null value clears `account` but leaves the previously copied `Name`,
            // `DisplayName`, `Server` and status values in place.
            private set
            {
                account = value;

                if (value != null)
                {
                    Name = account.MailAddress;
                    DisplayName = account.DisplayName;
                    // Only IMAP gets the IMAP label; every other account type is shown with the
                    // POP3 label.
                    Server = account.MailAccountType == MailAccountType.IMAP ? localization.Localize("OSM_AccountTypeImap") : localization.Localize("OSM_AccountTypePop3");
                    Status = accountStatusHelper.CalculateStatus(account.LastSyncDateUtc);
                    StatusState = accountStatusHelper.CalculateStatusState(account.State);
                }
            }
        }

        /// <summary>
        /// Read live from the account each time. `OnAccountStateChanged` raises its change
        /// notification.
        /// </summary>
        public AccountState AccountState => Account.State;

        private OfflineReason accountOfflineReason;
        public OfflineReason AccountOfflineReason
        {
            get => accountOfflineReason;
            set
            {
                if (accountOfflineReason != value)
                {
                    accountOfflineReason = value;
                    RaisePropertyChanged(nameof(AccountOfflineReason));
                }
            }
        }

        public DelegateCommand SettingsCommand { get; }
        public DelegateCommand OpenSignatureWindowCommand { get; }

        private void OpenSignatureWindowExecuted()
        {
            AccountSignatureWindow signatureWindow = new AccountSignatureWindow(account.Account);
            signatureWindow.ShowDialog();
        }

        public AccountDetailsViewModel(
            ILogger logger,
            IMailAccount account,
            IMailApplication application,
            ILocalization localization,
            IAccountSettingsWindowService accountSettingsWindowService,
            ISetDefaultAccountService setDefaultAccountService,
            IAccountMigrationWindowService accountMigrationWindowService,
            IAccountHostDataProvider accountHostDataProvider,
            IUserManager userManager,
            AccountStatusHelper accountStatusHelper)
        {
            this.localization = localization;
            this.application = application;
            this.accountSettingsWindowService = accountSettingsWindowService;
            this.setDefaultAccountService = setDefaultAccountService;
            this.accountMigrationWindowService = accountMigrationWindowService;
            this.accountHostDataProvider = accountHostDataProvider;
            this.accountStatusHelper = accountStatusHelper;
            SettingsCommand = new DelegateCommand(OpenSettingsExecute);
            ConnectCalendarCommand = new DelegateCommand(ConnectCalendarExecute, ConnectCalendarCanExecute);
            OpenSignatureWindowCommand = new DelegateCommand(OpenSignatureWindowExecuted);
            this.logger = logger;

            // Must follow the field assignments above, because the setter uses `localization` and
            // `accountStatusHelper`.
            Account = account;
            Id = ((IAccount)account).Account.Id;

            WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(userManager, nameof(userManager.SubscriptionTypeChanged), OnSubscriptionTypeChanged);
            WeakEventManager<IAccount, AccountStateChangedEventArgs>.AddHandler(Account, nameof(Account.StateChanged), OnAccountStateChanged);
            // The current offline reason is seeded here. Later changes arrive through the
            // subscription on the next line.
            AccountOfflineReason = ((IAccount)account).OfflineReason;
            WeakEventManager<IAccount, EventArgs>.AddHandler(Account, nameof(Account.OfflineReasonChanged), OnOfflineReasonChanged);
        }

        /// <summary>
        /// Created on the first read and cached in `setDefaultAccountCommand`, so the same command
        /// instance is returned after that.
        /// </summary>
        public ICommand SetDefaultAccountCommand =>
            setDefaultAccountCommand ?? (setDefaultAccountCommand = new DelegateCommand(SetDefaultAccount));

        public int Id { get; set; }
        /// <summary>
        /// `Name`, `DisplayName` and `Server` are plain auto-properties set by the `Account`
        /// setter; changes to them raise no notification.
        /// </summary>
        public string Name { get; set; }
        public string DisplayName { get; set; }

        private string status;

        public string Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        private string statusState;

        public string StatusState
        {
            get => statusState;
            set
            {
                if (statusState != value)
                {
                    statusState = value;
                    RaisePropertyChanged(nameof(StatusState));
                }
            }
        }

        public string Server { get; set; }

        /// <summary>
        /// Compares IDs on each read. Nothing in this class raises a change notification when the
        /// default account changes.
        /// </summary>
        public bool IsDefault => application.DefaultAccount != null && application.DefaultAccount.Id == account.Account.Id;

        private ICommand setDefaultAccountCommand;

        public DelegateCommand ConnectCalendarCommand { get; }

        private void ConnectCalendarExecute()
        {
            accountMigrationWindowService.ShowDialog(Account.Account);
        }

        private bool ConnectCalendarCanExecute()
        {
            // Enabled only when the address has a calendar host match and the account is still
            // listed for migration.
            return accountHostDataProvider.HasCalendarHostDataMatch(Account.MailAddress) && application.AccountsToMigrate.Contains(Account.Account);
        }

        private void OpenSettingsExecute()
        {
            OpenSettingsExecuteAsync().Forget(logger);
        }

        private async Task OpenSettingsExecuteAsync()
        {
            await accountSettingsWindowService.ShowDialog(account.Account);
            // Raised only after the settings dialog's task completes, so listeners see values
            // saved in the dialog.
            AccountChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetDefaultAccount()
        {
            // The confirmation request is passed in so the service can ask through this view
            // model's dialog; the returned task is not awaited.
            setDefaultAccountService.SetDefault(Account, ConfirmationDialogInteraction).Forget(logger);
        }

        private void OnSubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
        {
            StatusState = accountStatusHelper.CalculateStatusState(account.State);
            // The setter already notifies on a change; this extra raise also notifies when the
            // recalculated text is unchanged.
            RaisePropertyChanged(nameof(StatusState));
        }

        private void OnAccountStateChanged(object sender, AccountStateChangedEventArgs e)
        {
            // The sync time is refreshed only when the account becomes Idle, using the sender's
            // last sync date. Every state change recalculates `StatusState`.
            if (e.State == AccountState.Idle)
            {
                if (sender is IMailAccount mailAccount)
                {
                    Status = accountStatusHelper.CalculateStatus(mailAccount.LastSyncDateUtc);
                }
            }

            StatusState = accountStatusHelper.CalculateStatusState(e.State);
            RaisePropertyChanged(nameof(StatusState));
            RaisePropertyChanged(nameof(AccountState));
        }

        private void OnOfflineReasonChanged(object sender, EventArgs e)
        {
            // Reads from the held account rather than from the event sender.
            AccountOfflineReason = Account.OfflineReason;
        }
    }
}
