/*
 * Maintains the file menu's account list: Items holds a view model for each loaded account, one
 * for each invalid account, and, unless the user is Premium, an upgrade entry in second position.
 * PopulateAccounts rebuilds the whole list, and the application's added, removed, reordered and
 * default-changed events route through AccountChanged, which rebuilds and then restores the
 * selection by account. Deletion asks for confirmation, deletes through the application, repairs
 * the list and selection, and returns to the start window once no accounts remain. The
 * subscription-type event is attached strongly and detached when shutdown starts, while the
 * application events use weak handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalreRex.Organizer.Wpf.ViewModels.FileMenu;
using MiraLor.ViewModels;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using QuareFen.Wpf.InteractionRequest;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class AccountListViewModel : ViewModelHandling
{
    private readonly ILogger _logger;
    private readonly IGlobalSettings _settings;
    /// <summary>
    /// Creates the view model for each loaded account; invalid accounts bypass it.
    /// </summary>
    private readonly Func<Account, AccountViewModel> _accountViewModelFactory;
    private readonly IMailApplication _application;
    private readonly IWindowsManager _windowsManager;
    private readonly IUserManager _userManager;
    private readonly IUpgradeButtonViewModel _upgradeButtonViewModel;
    private readonly CurrentUserViewModel _currentUserViewModel;
    private AccountViewModel _selectedAccount;

    public AccountListViewModel(
        ILogger logger,
        IGlobalSettings settings,
        IMailApplication application,
        Func<Account, AccountViewModel> accountViewModelFactory,
        IWindowsManager windowsManager,
        IExceptionHelper exceptionHelper,
        IUserManager userManager,
        IUpgradeButtonViewModel upgradeButtonViewModel,
        CurrentUserViewModel currentUserViewModel)
        : base(exceptionHelper)
    {
        this._logger = logger;
        this._settings = settings;
        this._application = application;
        this._accountViewModelFactory = accountViewModelFactory;
        this._windowsManager = windowsManager;
        _userManager = userManager;
        this._upgradeButtonViewModel = upgradeButtonViewModel;
        this._currentUserViewModel = currentUserViewModel;
        this.Items = new ObservableCollection<InfoPageItemViewModel>();
        PopulateAccounts(application.UserAccounts, application.InvalidAccounts);
        // Each delete runs as a task handed to Forget with the logger rather than awaited.
        this.DeleteAccountCommand = new DelegateCommand<AccountViewModel>(vm => ExecuteDeleteAccount(vm).Forget(logger));

        // Strong subscription, removed in Cleanup when ShutdownStarting fires; the application
        // events below use weak handlers instead.
        userManager.SubscriptionTypeChanged += UserManagerOnSubscriptionTypeChanged;

        WeakEventManager<IApplication, EventArgs>.AddHandler(this._application, "ShutdownStarting", (s, e) => { Cleanup(); });
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this._application, "AccountRemoved", ApplicationOnAccountsDelete);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this._application, "AccountAdded", ApplicationOnAccountsChange);
        // Reuses the AccountEventArgs handler, which accepts DefaultAccountChangedEventArgs
        // because it is passed as an AccountEventArgs.
        WeakEventManager<IApplication, DefaultAccountChangedEventArgs>.AddHandler(this._application, "DefaultAccountChanged", ApplicationOnAccountsChange);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this._application, "AccountPositionChanged", ApplicationOnAccountsChange);
    }
    
    private void ApplicationOnAccountsChange(object sender, AccountEventArgs accountEventArgs)
    {
        AccountChanged(accountEventArgs, false);
    }
    
    private void ApplicationOnDefaultAccountChanged(object sender, DefaultAccountChangedEventArgs accountEventArgs)
    {
        ApplicationOnAccountsChange(sender, accountEventArgs);
    }

    private void ApplicationOnAccountsDelete(object sender, AccountEventArgs accountEventArgs)
    {
        AccountChanged(accountEventArgs, true);
    }

    private void AccountChanged(AccountEventArgs accountEventArgs, bool isDelete)
    {
        // During shutdown the list is left untouched.
        if (this._application.HasShutdownStarted)
        {
            return;
        }
        // Captured before the rebuild, because PopulateAccounts replaces every view model and the
        // old selected object won't be in the new list.
        Account? currentSelectedAccount = this.SelectedAccount?.Account;

        // Works on a copy, so the application's list is unchanged; dropping the deleted account
        // keeps it from reappearing as an invalid entry.
        List<Account> invalidAccounts = this._application.InvalidAccounts.ToList();
        if (isDelete && invalidAccounts.Contains(accountEventArgs.Account))
        {
            invalidAccounts.Remove(accountEventArgs.Account);
        }
        
        this.PopulateAccounts(this._application.UserAccounts, invalidAccounts);

        if (currentSelectedAccount != null)
        {
            // Matches on the Account: if the second account was selected, its new view model is
            // selected again; if it was deleted, this yields null.
            this.SelectedAccount = this.Accounts.FirstOrDefault(a => a.Account == currentSelectedAccount);
        }

        if (this.SelectedAccount == null)
        {
            // Falls back to the first account, and stays null when there are none.
            this.SelectedAccount = this.Accounts.FirstOrDefault();
        }
    }

    public event Action SelectionChanged;

    public ObservableCollection<InfoPageItemViewModel> Items { get; set; }

    /// <summary>
    /// Filters out the upgrade entry and any other item that isn't an account.
    /// </summary>
    public IEnumerable<AccountViewModel> Accounts => Items.OfType<AccountViewModel>();

    public DelegateCommand<AccountViewModel> DeleteAccountCommand { get; set; }

    public AccountViewModel SelectedAccount
    {
        get => this._selectedAccount;
        set
        {
            // Only real changes raise SelectionChanged and then PropertyChanged, in that order.
            if (this._selectedAccount != value)
            {
                this._selectedAccount = value;
                this.SelectionChanged?.Invoke();
                RaisePropertyChanged();
            }
        }
    }

    public InteractionRequest<Notification, MessageBoxResult>
        ConfirmationDeleteAccountInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    public void PopulateAccounts(IEnumerable<Account> loadedAccounts, IEnumerable<Account> invalidAccounts)
    {
        // Clearing also removes the upgrade entry, which is re-added below when needed.
        this.Items.Clear();

        // ToList takes a snapshot of the source before items are added.
        foreach (Account currentAccount in loadedAccounts.ToList())
        { 
            AccountViewModel currentAccountVM = this._accountViewModelFactory(currentAccount);
            Items.Add(currentAccountVM);
        }

        foreach (Account account in invalidAccounts)
        {
            Items.Add(CreateInvalidAccount(account));
        }

        if (_userManager.User.SubscriptionType != SubscriptionType.Premium)
        {
            ShowPremiumNotification();
        }
    }

    private InfoPageItemViewModel CreateInvalidAccount(Account brokenAccount)
    {
        // Built directly instead of through the factory, with null for the last two constructor
        // arguments.
        var accountBrokenViewModel = new AccountViewModel(_logger, brokenAccount, this._application, null, null);

        return accountBrokenViewModel;
    }

    private void Cleanup()
    {
        _userManager.SubscriptionTypeChanged -= UserManagerOnSubscriptionTypeChanged;
    }

    private async Task ExecuteDeleteAccount(AccountViewModel accountViewModel)
    {
        var notification = new Notification(OfficeStrings.OSM_ConfirmDeleteAccountTitle,
            string.Format(OfficeStrings.OSM_ConfirmDeleteAccountMessage, accountViewModel.EmailAddress));
        var result = await ConfirmationDeleteAccountInteraction.RaiseAsync(notification);

        // Any answer other than Yes, including closing the dialog, cancels the delete.
        if (result != MessageBoxResult.Yes)
        {
            return;
        }

        // Computed before deletion; false when nothing is selected.
        bool deletedSelectedAccount = this.SelectedAccount?.Account.Id == accountViewModel.Account.Id;

        // An account with neither a mail nor a calendar counterpart counts as broken; this is
        // checked before the delete runs.
        bool deleteBrokenAccount = this._application.GetMailAccount(accountViewModel.Account) == null
                                   && this._application.GetAccount<ICalendarAccount>(accountViewModel.Account) == null;

        await this._application.DeleteAccount(accountViewModel.Account);

        if (deleteBrokenAccount)
        {
            // Broken accounts are rebuilt here from the application's lists after the delete.
            PopulateAccounts(this._application.UserAccounts, this._application.InvalidAccounts);
        }

        if (deletedSelectedAccount)
        {
            // Selects the first remaining account through its IsSelected flag rather than through
            // SelectedAccount.
            var lastAccount = this.Accounts.FirstOrDefault();
            if (lastAccount != null)
            {
                lastAccount.IsSelected = true;
            }
        }

        // With no valid or invalid accounts left, compose windows close, the main window hides and
        // the start window opens.
        if (!this._application.UserAccounts.Any() && !this._application.InvalidAccounts.Any())
        {
            this._windowsManager.CloseComposeWindows();
            this._windowsManager.HideMainWindow();
            this._windowsManager.ShowStartWindow(null, null);
        }
    }

    private void UserManagerOnSubscriptionTypeChanged(object sender,
        SubscriptionTypeChangedEventArgs e)
    {
        // Premium removes the upgrade entry; any other type shows it.
        if (e.SubscriptionType == SubscriptionType.Premium)
        {
            HidePremiumNotification();
            return;
        }

        ShowPremiumNotification();
    }

    private void ShowPremiumNotification()
    {
        // Keeps at most one upgrade entry.
        if (Items.Any(x => x is UpgradeToPremiumViewModel))
        {
            return;
        }

        // Placed after the first item: with three accounts it goes to index 1, with an empty list
        // to index 0.
        int index = Items.Count > 0 ? 1 : 0;
        Items.Insert(index, new UpgradeToPremiumViewModel(_upgradeButtonViewModel, _currentUserViewModel));
    }

    private void HidePremiumNotification()
    {
        // Iterates a copy so removing from Items doesn't break the enumeration.
        foreach (InfoPageItemViewModel item in Items.ToArray())
        {
            if (item is UpgradeToPremiumViewModel)
            {
                Items.Remove(item);
            }
        }
    }
}
