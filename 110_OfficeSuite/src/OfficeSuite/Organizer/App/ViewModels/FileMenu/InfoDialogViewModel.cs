/*
 * Drives the account-information dialog: the account list, a details view for the selected
 * account, and a premium-wrapped command to add accounts. A selection change in
 * AccountListViewModel surfaces as a change of SelectedAccountDetails, which builds a details view
 * model through the injected factory and listens for its AccountChanged event. When an account
 * changes, the list is rebuilt from the mail application, and the previously selected account is
 * reselected by id where possible. Account add/remove events and subscription changes arrive
 * through weak handlers and only re-raise IsTotalAccountsLimitReached and IsPremium.
 */
using Microsoft.Practices.ServiceLocation;
using QuareFen;
using MiraLor.Commands;
using MiraLor.BrivoVia;
using MiraLor.Organizer;
using MiraLor.Organizer.DataAccess;
using MiraLor.Organizer.Services.Analytics;
using MiraLor.Resources;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Diagnostics;
using OfficeSuite.Organizer.App.Helpers;
using OfficeSuite.Organizer.App.Models.Notifications;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.FormControl;
using Telerik.Windows.Controls.TransitionEffects;
using System.Windows.Input;
using MiraLor.BrivoVia.Premium;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using MiraLor.Constants;
using MiraLor.Utils.AppsFlyer;
using MSDomain.OAuth;
using OfficeSuite.Storage;
using QuareFen.Storage;
using MSApp;
using MiraLor.KnowledgeGraph.API;
using MiraLor.Localization;
using System.Web;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Core;
using QuareFen.Wpf.InteractionRequest;
using MiraLor.Controls.Dialogs;
using OfficeSuite.Mail.Storage.Conversations.NotificationService;
using OfficeSuite.Organizer.Wpf.ViewModels;
using MiraLor.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class InfoDialogViewModel : BindableBase
    {
        private readonly ILogger logger;
        private readonly AccountListViewModel accountListViewModel;
        private readonly MiraLor.Localization.ILocalization localization;
        private readonly IWindowsManager windowsManager;
        private readonly Func<IMailAccount, AccountDetailsViewModel> accountDetailsViewModelFactory;
        private readonly IMailApplication application;
        private readonly IUserManager userManager;
        private readonly IGoPremiumWindowService goPremiumWindowService;

        /// <summary>
        /// The view answers this request to run the add-account flow. ExecuteAddAccountAsync raises
        /// it with a fresh notification.
        /// </summary>
        public InteractionRequest<AddAccountNotification> AddAccount { get; } = new InteractionRequest<AddAccountNotification>();

        public InfoDialogViewModel(
            ILogger logger, 
            MiraLor.Localization.ILocalization localization, 
            IWindowsManager windowsManager, 
            IMailApplication application,
            AccountListViewModel accountListViewModel,
            Func<IMailAccount, AccountDetailsViewModel> accountDetailsViewModelFactory,
            IUserManager userManager,
            IGoPremiumWindowService goPremiumWindowService)
        {
            this.logger = logger;
            this.localization = localization;
            this.windowsManager = windowsManager;
            this.accountDetailsViewModelFactory = accountDetailsViewModelFactory;
            this.application = application;
            this.accountListViewModel = accountListViewModel;
            this.userManager = userManager;
            this.goPremiumWindowService = goPremiumWindowService;

            // Forwards each list selection change to bindings on SelectedAccountDetails, which
            // rebuilds the details view model when it is read.
            accountListViewModel.SelectionChanged += () =>
            {
                RaisePropertyChanged(nameof(SelectedAccountDetails));
            };

            // Preselects the first account so the dialog opens with details showing. With no
            // accounts nothing is selected, and SelectedAccountDetails returns null.
            if (accountListViewModel.Accounts.Any())
            {
                accountListViewModel.Accounts.First().IsSelected = true;
            }

            // The delegate starts the async add flow without awaiting it and passes the task to
            // Forget with the logger. The DelegateCommand is wrapped in PremiumFeatureCommand
            // under the label "Add Multiple Accounts".
            AddAccountCommand = new PremiumFeatureCommand(new DelegateCommand(() => ExecuteAddAccountAsync().Forget(logger), CanExecuteAddAccount), "Add Multiple Accounts");

            // WeakEventManager subscriptions let the application raise these events without
            // holding this view model alive. Adding and removing an account both just re-evaluate
            // the ten-account limit.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this.application, nameof(IApplication.AccountAdded), OnAccountCountChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this.application, nameof(IApplication.AccountRemoved), OnAccountCountChanged);

            WeakEventManager<IUserManager, SubscriptionTypeChangedEventArgs>.AddHandler(this.userManager, nameof(IUserManager.SubscriptionTypeChanged), OnSubscriptionTypeChanged);
        }

        public ICommand AddAccountCommand { get; }

        public AccountDetailsViewModel SelectedAccountDetails
        {
            get
            {
                var accountViewModel = accountListViewModel?.SelectedAccount;

                if (accountViewModel == null)
                {
                    return null;
                }

                // Every read calls the factory and attaches a weak AccountChanged handler to the
                // result, so the value is rebuilt rather than cached. The field keeps only the
                // last one built.
                previousSelectedAccountDetailsViewModel = accountDetailsViewModelFactory(application.GetMailAccount(accountViewModel.Account));

                if (previousSelectedAccountDetailsViewModel != null)
                {
                    WeakEventManager<AccountDetailsViewModel, EventArgs>.AddHandler(previousSelectedAccountDetailsViewModel, nameof(AccountDetailsViewModel.AccountChanged), OnAccountChanged);
                }

                return previousSelectedAccountDetailsViewModel;
            }
        }

        public AccountListViewModel Accounts => accountListViewModel;

        /// <summary>
        /// Enumerates the user accounts on every read: 9 accounts gives false, and 10 or more gives
        /// true.
        /// </summary>
        public bool IsTotalAccountsLimitReached => application.UserAccounts.Count() >= 10;

        public bool IsPremium => userManager.User.SubscriptionType == SubscriptionType.Premium;

        /// <summary>
        /// Always true, so the inner DelegateCommand never disables itself.
        /// </summary>
        private bool CanExecuteAddAccount()
        {
            return true;
        }

        private void OnAccountCountChanged(object sender, AccountEventArgs e)
        {
            RaisePropertyChanged(nameof(IsTotalAccountsLimitReached));
        }

        private Task ExecuteAddAccountAsync()
        {
            return AddAccount.RaiseAsync(new AddAccountNotification());
        }

        private void RefillAccounts(int selectedAccountId)
        {
            accountListViewModel.PopulateAccounts(application.UserAccounts, application.InvalidAccounts);

            AccountViewModel selectedAccount = null;

            // Ids of zero or below mean no previous selection. OnAccountChanged passes -1 when
            // nothing was selected.
            if (selectedAccountId > 0)
            {
                selectedAccount = accountListViewModel.Accounts.FirstOrDefault(x => x.Id == selectedAccountId);
            }

            // Falls back to the first account when the old id is gone. For example, if id 7 was
            // removed and the list is now [3, 5], account 3 is selected.
            if (selectedAccount == null)
            {
                selectedAccount = accountListViewModel.Accounts.FirstOrDefault();
            }

            // With an empty list, nothing is selected and no change is raised.
            if (selectedAccount != null)
            {
                selectedAccount.IsSelected = true;
                RaisePropertyChanged(nameof(SelectedAccountDetails));
            }
        }

        private void OnAccountChanged(object sender, EventArgs e)
        {
            var selectedAccountId = -1;
            // This handler reads SelectedAccountDetails twice, and each read runs the factory and
            // subscribes again.
            if (SelectedAccountDetails != null)
            {
                selectedAccountId = SelectedAccountDetails.Id;
            }

            RefillAccounts(selectedAccountId);
        }

        /// <summary>
        /// Written only by the SelectedAccountDetails getter. It holds the details view model from
        /// the most recent read.
        /// </summary>
        AccountDetailsViewModel previousSelectedAccountDetailsViewModel;

        private void OnSubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsPremium));
        }
    }
}
