/*
 * Drives the account info dialog: it exposes the account list, builds a details view model for
 * whichever account is selected, and offers an add-account command that raises an interaction
 * request for the view to handle. A selection change in the list re-raises SelectedAccountDetails.
 * Each read of that property runs the factory again and weakly subscribes to the new model's
 * AccountChanged, which repopulates the list and reselects the same account by id. Account add and
 * remove events refresh the account-limit flag, and subscription changes refresh IsPremium.
 */
using Prism.Mvvm;
using System.Linq;
using System.Windows.Input;
using OfficeSuite.Organizer.App.Models.Notifications;
using System;
using System.Threading.Tasks;
using System.Windows;
using MiraLor.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class InfoDialogViewModel : BindableBase
{
	/// <summary>
	/// Raised with a new AddAccountNotification by the add command, which does nothing else.
	/// </summary>
	public InteractionRequest<AddAccountNotification> AddAccount { get; } = new();

	private readonly ILogger logger;
	private readonly AccountListViewModel accountListViewModel;
	private readonly IWindowsManager windowsManager;
	private readonly Func<IMailAccount, AccountDetailsViewModel> accountDetailsViewModelFactory;
	private readonly IMailApplication application;
	private readonly IUserManager userManager;
	/// <summary>
	/// Holds the details model built by the latest read of SelectedAccountDetails and is
	/// overwritten on every read.
	/// </summary>
	private AccountDetailsViewModel? previousSelectedAccountDetailsViewModel;

	public InfoDialogViewModel(
		ILogger logger,
		IWindowsManager windowsManager,
		IMailApplication application,
		AccountListViewModel accountListViewModel,
		Func<IMailAccount, AccountDetailsViewModel> accountDetailsViewModelFactory,
		IUserManager userManager)
	{
		this.logger = logger;
		this.windowsManager = windowsManager;
		this.accountDetailsViewModelFactory = accountDetailsViewModelFactory;
		this.application = application;
		this.accountListViewModel = accountListViewModel;
		this.userManager = userManager;

		// Bindings re-read SelectedAccountDetails on this notification, and that read is what
		// builds the details for the new selection.
		accountListViewModel.SelectionChanged += () => RaisePropertyChanged(nameof(SelectedAccountDetails));
		// Preselects the first account so the dialog opens with details shown; with no accounts
		// nothing is selected and SelectedAccountDetails returns null.
		if (accountListViewModel.Accounts.Any())
		{
			accountListViewModel.Accounts.First().IsSelected = true;
		}

		// The inner command starts the request without awaiting it and hands the task to Forget
		// with the logger; the wrapper adds the premium check under the "Add Multiple Accounts"
		// label.
		AddAccountCommand = new PremiumFeatureCommand(
			new DelegateCommand(
				() =>
				{
					ExecuteAddAccountAsync().Forget(logger);
				},
				CanExecuteAddAccount),
			"Add Multiple Accounts");

		// Weak handlers keep the application and user manager from holding this view model alive
		// through their events.
		WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this.application, nameof(this.application.AccountAdded), this.OnAccountCountChanged);
		WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this.application, nameof(this.application.AccountRemoved), this.OnAccountCountChanged);
		WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(this.userManager, nameof(this.userManager.SubscriptionTypeChanged), this.OnSubscriptionTypeChanged);
	}

	public ICommand AddAccountCommand { get; }

	public AccountDetailsViewModel? SelectedAccountDetails
	{
		get
		{
			// The null-conditional also yields null when the list itself is null.
			var selectedAccount = this.accountListViewModel?.SelectedAccount;
			if (selectedAccount == null)
			{
				return null;
			}

			// Maps the list item's account to the application's mail account before calling the
			// factory, so every read yields a fresh details model and adds one more AccountChanged
			// handler.
			this.previousSelectedAccountDetailsViewModel = this.accountDetailsViewModelFactory(this.application.GetMailAccount(selectedAccount.Account));
			if (this.previousSelectedAccountDetailsViewModel is not null)
			{
				WeakEventManager<AccountDetailsViewModel, EventArgs>.AddHandler(this.previousSelectedAccountDetailsViewModel, nameof(this.previousSelectedAccountDetailsViewModel.AccountChanged), this.OnAccountChanged);
			}

			return this.previousSelectedAccountDetailsViewModel;
		}
	}

	public AccountListViewModel Accounts => this.accountListViewModel;

	/// <summary>
	/// True from the tenth account on: 9 accounts give false, 10 or 11 give true.
	/// </summary>
	public bool IsTotalAccountsLimitReached => this.application.UserAccounts.Count() >= 10;

	public bool IsPremium => this.userManager.User.SubscriptionType == SubscriptionType.Premium;

	private bool CanExecuteAddAccount()
	{
		return true;
	}

	/// <summary>
	/// Only the limit flag depends on the account count, so only it is re-raised.
	/// </summary>
	private void OnAccountCountChanged(object? sender, AccountEventArgs e) => RaisePropertyChanged(nameof(IsTotalAccountsLimitReached));

	private Task ExecuteAddAccountAsync()
	{
		return AddAccount.RaiseAsync(new AddAccountNotification());
	}

	/// <summary>
	/// Rebuilds the list from the application's user and invalid accounts, then reselects. A
	/// positive id picks the matching entry; a non-positive or unmatched id falls back to the first
	/// entry. If the list is empty nothing is selected and no notification is raised.
	/// </summary>
	private void RefillAccounts(int selectedAccountId)
	{
		accountListViewModel.PopulateAccounts(this.application.UserAccounts, this.application.InvalidAccounts);

		var accountToSelect = selectedAccountId > 0
			? accountListViewModel.Accounts.FirstOrDefault(x => x.Id == selectedAccountId)
			: null;
		if (accountToSelect == null)
		{
			accountToSelect = accountListViewModel.Accounts.FirstOrDefault();
		}

		if (accountToSelect != null)
		{
			accountToSelect.IsSelected = true;
			RaisePropertyChanged(nameof(SelectedAccountDetails));
		}
	}

	/// <summary>
	/// Each of the two reads of SelectedAccountDetails runs the factory again; -1 marks no
	/// selection so RefillAccounts falls back to the first account. With account 7 selected, the
	/// list is rebuilt and 7 is selected again.
	/// </summary>
	private void OnAccountChanged(object? sender, EventArgs e)
	{
		int accountId = -1;
		if (this.SelectedAccountDetails != null)
		{
			accountId = this.SelectedAccountDetails.Id;
		}

		RefillAccounts(accountId);
	}

	private void OnSubscriptionTypeChanged(object? sender, SubscriptionTypeChangedEventArgs e)
	{
		RaisePropertyChanged(nameof(IsPremium));
	}
}
