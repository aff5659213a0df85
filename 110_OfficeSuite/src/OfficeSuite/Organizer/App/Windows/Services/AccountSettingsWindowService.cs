/*
 * Opens the account settings window. A non-premium user may open it only for the default account.
 * For any other account, pricing is loaded and a go-premium dialog shows the full price; if
 * anything in that path fails, a generic error dialog is shown instead. Every other exception is
 * logged and not rethrown, so the returned task completes normally.
 */
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.WebServices;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using System;
using System.Threading.Tasks;
using SubscriptionType = OfficeSuite.Organizer.Common.Interfaces.SubscriptionType;
namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class AccountSettingsWindowService: WindowServiceBase<AccountSettingsWindow>, IAccountSettingsWindowService
    {
        private readonly IUserManager userManager;
        private readonly IApplication application;
        private readonly OfficeSuite.Framework.ILogger logger;
        /// <summary>
        /// Builds a new settings view model for the given account on each call.
        /// </summary>
        private readonly Func<Account, ViewModels.FileMenu.AccountSettingsViewModel> accountSettingsViewModelFactory;

        public AccountSettingsWindowService(
            IUserManager userManager,
            IApplication application,
            OfficeSuite.Framework.ILogger logger,
            Func<Account, ViewModels.FileMenu.AccountSettingsViewModel> accountSettingsViewModelFactory)
        {
            this.userManager = userManager;
            this.application = application;
            this.logger = logger;
            this.accountSettingsViewModelFactory = accountSettingsViewModelFactory;
        }

        public async Task ShowDialog(Account account)
        {
            try
            {
                // A premium user opens settings for any account. A free user opening the default
                // account also gets settings, but a free user opening any other account gets the
                // upsell.
                if (!IsPremium && !IsDefault(account))
                {
                    try
                    {
                        // Pricing is fetched on every upsell. The bare catch below covers the
                        // load, ToSinglePlan, building the dialog and showing it.
                        var _plan = (await new PricingInfoService().Load(null)).ToSinglePlan();
                        var goPremiumDialog = new OfficeSuiteGoPremiumDialog("Account", _plan.Price.FullPrice);
                        goPremiumDialog.ShowDialog();
                    }
                    catch 
                    {
                        var errorDialog = new GenericErrorDialog();
                        errorDialog.ShowDialog();
                    } 
                }
                else
                {
                    var viewModel = accountSettingsViewModelFactory(account);
                    ShowWindow(viewModel);
                }
            }
            catch (Exception exception)
            {
                // Catches failures from the factory, ShowWindow and the error dialog, logging them
                // instead of propagating.
                logger.LogException(exception);
            }
        }
        protected override bool ShowDialog() => true;

        /// <summary>
        /// Reads the current user on each call, so a subscription change applies the next time a
        /// dialog is requested.
        /// </summary>
        private bool IsPremium => userManager.User.SubscriptionType == SubscriptionType.Premium;

        /// <summary>
        /// False when there is no default account, so a non-premium user then gets the upsell for
        /// every account.
        /// </summary>
        private bool IsDefault(Account account) =>
                application.DefaultAccount != null && application.DefaultAccount.Id == account.Id;
    }
}
