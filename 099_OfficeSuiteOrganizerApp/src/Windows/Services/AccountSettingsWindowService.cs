/*
 * Opens the settings window for one account, gated by subscription. A non-premium user may open
 * settings only for the application's default account; any other request runs the upgrade command
 * instead. If that command throws, a generic error dialog is shown. Allowed requests get a view
 * model from the injected factory, which is shown through the base window service and disposed
 * afterwards. Any other exception is logged instead of reaching the caller.
 */
using System;

using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using QuareFen.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class AccountSettingsWindowService : WindowServiceBase<AccountSettingsWindow>, IAccountSettingsWindowService
    {
        private readonly IUserManager userManager;
        private readonly IApplication application;
        private readonly ILogger logger;
        private readonly Func<Account, AccountSettingsViewModel> accountSettingsViewModelFactory;
        private readonly IDialogsService dialogsService;
        private readonly IUpgrader upgrader;

        public AccountSettingsWindowService(
            IUserManager userManager,
            IApplication application,
            ILogger logger,
            Func<Account, AccountSettingsViewModel> accountSettingsViewModelFactory,
            IDialogsService dialogsService,
            IUpgrader upgrader)
        {
            this.userManager = userManager;
            this.application = application;
            this.logger = logger;
            this.accountSettingsViewModelFactory = accountSettingsViewModelFactory;
            this.dialogsService = dialogsService;
            this.upgrader = upgrader;
        }

        public void ShowDialog(Account account)
        {
            try
            {
                // Example: a free user opening account 7 while the default account is 3 takes the
                // upgrade path. Opening account 3, or any account as a premium user, shows the
                // window.
                if (!this.IsPremium && !this.IsDefault(account))
                {
                    try
                    {
                        upgrader.GoPremiumCommand.Execute(MiraLor.Utils.Analytics.TriggeredBySource.UpgradeTierAccounts);
                        // Settings stay closed even when the upgrade command succeeds; the user
                        // must ask again.
                        return;
                    }
                    catch
                    {
                        dialogsService.ShowGenericErrorDialog();
                        return;
                    }
                }

                // The view model is disposed as soon as ShowWindow returns.
                using (var accountSettingsViewModel = this.accountSettingsViewModelFactory.Invoke(account))
                {
                    this.ShowWindow(accountSettingsViewModel);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
            }
        }

        /// <summary>
        /// Always answers true to the base class's query.
        /// </summary>
        protected override bool ShowDialog()
        {
            return true;
        }

        private bool IsPremium => this.userManager.User.SubscriptionType == SubscriptionType.Premium;

        private bool IsDefault(Account account)
        {
            // False when no default account is set, so a non-premium user then gets only the
            // upgrade path.
            return this.application.DefaultAccount != null && this.application.DefaultAccount.Id == account.Id;
        }
    }
}
