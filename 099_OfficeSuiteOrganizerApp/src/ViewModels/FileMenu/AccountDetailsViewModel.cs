/*
 * Presents one mail account in the file menu's account details: it derives the address, display
 * name, protocol label, sync status and status state from the account, and exposes commands that
 * open the settings, signature, calendar-connection and reconnect dialogs or make the account the
 * default. The constructor stores its services first, then assigns Account, whose setter needs the
 * status helper already in place, and last subscribes through weak event managers so the account
 * and user manager don't keep this view model alive. Each account event handler copies the changed
 * value into a bindable property and, where network or online state moved, recomputes StatusState.
 */
using System;
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.GraphMigration;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class AccountDetailsViewModel : BindableBase
{
    private readonly ILogger _logger;
    private readonly IMailApplication _application;
    private readonly IAccountSettingsWindowService _accountSettingsWindowService;
    private readonly ISetDefaultAccountService _setDefaultAccountService;
    private readonly IAccountMigrationWindowService _accountMigrationWindowService;
    private readonly IAccountHostDataProvider _accountHostDataProvider;
    private readonly AccountStatusHelper _accountStatusHelper;
    private readonly IGraphReconnectDialogWindowService _graphReconnectDialogWindowService;
    /// <summary>
    /// Backing field for Account; the handlers below read live values from it rather than from the
    /// bindable copies.
    /// </summary>
    private IMailAccount _account;
    private string _status;
    private string _statusState;
    private ICommand _setDefaultAccountCommand;
    private NetworkStatus _networkStatus;
    private OperationStatus _operationStatus;
    public bool isOnline;
    private OfflineReason _accountOfflineReason;

    /// <summary>
    /// Raised only after the settings dialog returns; no other path in this class raises it.
    /// </summary>
    public event EventHandler<EventArgs> AccountChanged;

    public AccountDetailsViewModel(
        ILogger logger,
        IMailAccount account,
        IMailApplication application,
        IAccountSettingsWindowService accountSettingsWindowService,
        ISetDefaultAccountService setDefaultAccountService,
        IAccountMigrationWindowService accountMigrationWindowService,
        IAccountHostDataProvider accountHostDataProvider,
        IUserManager userManager,
        AccountStatusHelper accountStatusHelper,
        IGraphReconnectDialogWindowService graphReconnectDialogWindowService,
        IGraphMigrationService graphMigrationService)
    {
        this._application = application;
        this._accountSettingsWindowService = accountSettingsWindowService;
        this._setDefaultAccountService = setDefaultAccountService;
        this._accountMigrationWindowService = accountMigrationWindowService;
        this._accountHostDataProvider = accountHostDataProvider;
        this._accountStatusHelper = accountStatusHelper;
        this._graphReconnectDialogWindowService = graphReconnectDialogWindowService;
        this.SettingsCommand = new DelegateCommand(OpenSettingsExecute);
        this.ConnectCalendarCommand = new DelegateCommand(ConnectCalendarExecute, ConnectCalendarCanExecute);
        this.OpenSignatureWindowCommand = new DelegateCommand(OpenSignatureWindowExecuted);
        this.ReconnectAccountCommand = new DelegateCommand(ReconnectAccountExecute);
        this._logger = logger;
        // Assigning through the setter derives Name, DisplayName, Server, Status and StatusState,
        // and it depends on _accountStatusHelper being set above.
        this.Account = account;
        this.Id = account.Account.Id;
        // A null migration service means no reconnect is offered; the flag is fixed here and
        // raises no change notification.
        this.NeedsReconnect = graphMigrationService != null && graphMigrationService.NeedsReconnect(account);

        // Weak subscriptions look up each event by its string name at runtime, so the names must
        // match the source's event members exactly.
        WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(userManager,
            "SubscriptionTypeChanged", OnSubscriptionTypeChanged);
        
        WeakEventManager<IAccount, EventArgs>.AddHandler(Account, "IsOnlineChanged",
            OnAccountIsOnlineChanged);
        WeakEventManager<IAccount, EventArgs>.AddHandler(Account, "OperationStatusChanged",
            OnAccountOperationStatusChanged);
        WeakEventManager<IAccount, EventArgs>.AddHandler(Account, "NetworkStatusChanged",
            OnAccountNetworkStatusChanged);
        WeakEventManager<IMailAccount, MailFolderSynchronizationCompleted>.AddHandler(Account,
            "FolderSynchronizationCompleted", OnFolderSynchronizationCompleted);
        
        WeakEventManager<IAccount, EventArgs>.AddHandler(Account, "OfflineReasonChanged", OnOfflineReasonChanged);

        // Seeds the bindable copies from the account's current values, because the handlers above
        // fire only on later changes.
        AccountOfflineReason = account.OfflineReason;
        IsOnline = account.IsOnline;
        NetworkStatus = account.NetworkStatus;
        OperationStatus = account.OperationStatus;
    }
    
        /// <summary>
        /// Passed to the set-default service, which can raise it to get a MessageBoxResult from a
        /// dialog bound in the view.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmationDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();
    
    public IMailAccount Account  
    {
        get => _account;
        private set
        {
            _account = value;
            // A null value stores null and leaves every derived property as it was.
            if (value == null)
            {
                return;
            }

            Name = _account.MailAddress;
            this.DisplayName = _account.DisplayName;

            // Account types outside these four cases leave Server unchanged, which is null on the
            // first assignment.
            switch (_account.MailAccountType)
            {
                case MailAccountType.Imap:
                    this.Server = InternationalStrings.OSM_AccountTypeImap;
                    break;
                case MailAccountType.Pop3:
                    this.Server = InternationalStrings.OSM_AccountTypePop3;
                    break;
                case MailAccountType.Exchange:
                    this.Server = InternationalStrings.OSM_MicrosoftExchangeProtocoName;
                    break;
                case MailAccountType.Graph:
                    this.Server = InternationalStrings.OSM_MicrosoftGraphProtocoName;
                    break;
            }

            // Status comes from the last sync time, which may be null; StatusState combines the
            // network status with the online flag.
            DateTime? lastSyncDateUtc = value.LastSyncDateUtc;
            this.Status = _accountStatusHelper.CalculateStatus(lastSyncDateUtc);
            this.StatusState =
                _accountStatusHelper.CalculateStatusState(_account.NetworkStatus, _account.IsOnline);
        }
    }

    public NetworkStatus NetworkStatus
    {
        get => this._networkStatus;
        private set => this.SetProperty(ref this._networkStatus, value);
    }

    public OperationStatus OperationStatus
    {
        get => this._operationStatus;
        private set => this.SetProperty(ref this._operationStatus, value);
    }

    public bool IsOnline
    {
        get => this.isOnline;
        private set => this.SetProperty(ref this.isOnline, value);
    }
    
    public OfflineReason AccountOfflineReason
    {
        get => _accountOfflineReason;
        private set => SetProperty(ref _accountOfflineReason, value);
    }

    public DelegateCommand SettingsCommand { get; }
    public DelegateCommand OpenSignatureWindowCommand { get; }
    
    public DelegateCommand ReconnectAccountCommand { get; }
    public bool NeedsReconnect { get; private set; }

    private void OpenSignatureWindowExecuted()
    {
        new AccountSignatureWindow(this._account.Account).ShowDialog();
    }

    private void ReconnectAccountExecute()
    {
        // The reconnect service takes a collection and here gets only this account; its task is
        // handed to Forget with the logger instead of being awaited.
        this._graphReconnectDialogWindowService
            .ReconnectAffectedAccountsAsync(new[] { Account })
            .Forget(_logger);
    }

    public ICommand SetDefaultAccountCommand
    {
        get
        {
            // Created on first read and reused after that.
            return this._setDefaultAccountCommand ??= new DelegateCommand(SetDefaultAccount);
        }
    }

    /// <summary>
    /// Id, Name, DisplayName and Server raise no PropertyChanged, so bindings won't pick up later
    /// changes to them.
    /// </summary>
    public int Id { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }

    public string Status
    {
        get => this._status;
        set => this.SetProperty(ref this._status, value);
    }

    public string StatusState
    {
        get => this._statusState;
        set => this.SetProperty(ref this._statusState, value);
    }

    public string Server { get; set; }

    /// <summary>
    /// Recomputed on each read and never announced; false when the application has no default
    /// account, otherwise true only if the Ids match.
    /// </summary>
    public bool IsDefault =>
        this._application.DefaultAccount != null &&
        this._application.DefaultAccount.Id == this._account.Account.Id;

    public DelegateCommand ConnectCalendarCommand { get; }

    private void ConnectCalendarExecute()
    {
        this._accountMigrationWindowService.ShowDialog(this.Account.Account);
    }

    private bool ConnectCalendarCanExecute()
    {
        // Enabled only when calendar host data matches the mail address and the application still
        // lists this account among those to migrate.
        return this._accountHostDataProvider.HasCalendarHostDataMatch(this.Account.MailAddress) &&
               this._application.AccountsToMigrate.Contains(this.Account.Account);
    }

    private void OpenSettingsExecute()
    {
        this._accountSettingsWindowService.ShowDialog(this._account.Account);
        // Raised once ShowDialog returns, whether or not any setting was changed.
        this.AccountChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SetDefaultAccount()
    {
        // The returned task is not awaited; it goes to Forget with the logger.
        this._setDefaultAccountService
            .SetDefault(this.Account, this.ConfirmationDialogInteraction)
            .Forget(this._logger);
    }

    private void OnSubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
    {
        this.StatusState =
            this._accountStatusHelper.CalculateStatusState(this._account.NetworkStatus, this._account.IsOnline);
        // The setter already notifies when the value differs; this explicit raise also makes
        // bindings re-read when the recomputed string is unchanged.
        RaisePropertyChanged(nameof(StatusState));
    }

    private void OnFolderSynchronizationCompleted(object sender, MailFolderSynchronizationCompleted e)
    {
        // Reads the sync time from the sender rather than _account, and ignores senders that
        // aren't mail accounts.
        if (sender is not IMailAccount account)
        {
            return;
        }

        // A sync with no recorded time leaves Status as it was.
        if (account.LastSyncDateUtc.HasValue)
        {
            this.Status = this._accountStatusHelper.CalculateStatus(account.LastSyncDateUtc);
        }
    }

    private void OnAccountOperationStatusChanged(object sender, EventArgs e)
    {
        this.OperationStatus = this._account.OperationStatus;
    }

    private void OnAccountNetworkStatusChanged(object sender, EventArgs e)
    {
        // Direct cast: a sender that isn't an IAccount throws InvalidCastException.
        var account = (IAccount)sender;
        this.NetworkStatus = account.NetworkStatus;
        this.StatusState = this._accountStatusHelper.CalculateStatusState(account.NetworkStatus, account.IsOnline);
    }

    private void OnAccountIsOnlineChanged(object sender, EventArgs e)
    {
        // Reads both values back from _account so StatusState reflects the state after the change.
        this.IsOnline = this._account.IsOnline;
        this.StatusState =
            this._accountStatusHelper.CalculateStatusState(this._account.NetworkStatus, this._account.IsOnline);
    }
    
    private void OnOfflineReasonChanged(object? sender, EventArgs eventArgs)
    {
        AccountOfflineReason = Account.OfflineReason;
    }
}
