/*
 * Wizard step shown when the user's existing subscription came from another store. OnNavigatedTo
 * reads the origin store id and name from AnotherExistingSubscriptionArgs, and the view binds to
 * them and to IsQuareFenStoreOrigin. Each of the three commands ends the wizard through
 * stepTransition.Finish(). Before finishing, contact support opens the help center, and
 * go-to-store opens a built upgrade URL in the shell. Failures in those actions are only logged,
 * so the wizard still finishes.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia.Login;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Help;
using Prism.Commands;
using SynchronizerApp.Upgrade.TransitionArgs;
using SynchronizerApp.Web;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class AnotherStoreSubscriptionViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Sent as the click-source argument of BuildUpgradeUrl, so the upgrade URL records where
        /// the request came from.
        /// </summary>
        private const string AnotherStoreSubscriptionClickedBy = "AnotherStoreSubscription";

        private readonly HelpCenter helpCenter;
        private readonly ILogger logger;

        private readonly User user;
        private readonly string deviceId;
        private readonly ISynchronizerUrlBuilder urlBuilder;

        public AnotherStoreSubscriptionViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            User user,
            string deviceId,
            ISynchronizerUrlBuilder urlBuilder,
            HelpCenter helpCenter,
            ILogger logger)
            : base(stepTransition, defaultNavigateBackStep)
        {
            CloseCommand = new DelegateCommand(Close);
            ContactSupportCommand = new DelegateCommand(ContactSupport);
            GoToStoreCommand = new DelegateCommand(GoToQuareFenStore);
            this.user = user;
            this.deviceId = deviceId;
            this.urlBuilder = urlBuilder;
            this.helpCenter = helpCenter;
            this.logger = logger;
        }

        public override string Id => "AnotherStoreExistingSubscription";
        public ICommand CloseCommand { get; }
        public ICommand ContactSupportCommand { get; }

        public ICommand GoToStoreCommand { get; }
        public string OriginStoreId { get; private set; }
        public string OriginStoreName { get; private set; }
        /// <summary>
        /// Recomputed on each read, so it follows OriginStoreId. It is false while OriginStoreId is
        /// still null before navigation.
        /// </summary>
        public bool IsQuareFenStoreOrigin => IsQuareFenStoreOriginCore(OriginStoreId);

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Arguments of any other type leave the previous origin values untouched.
            if (transitionArguments is AnotherExistingSubscriptionArgs args)
            {
                OriginStoreId = args.OriginStoreId;
                OriginStoreName = args.OriginStoreName;
            }
        }

        private void Close()
        {
            stepTransition.Finish();
        }

        /// <summary>
        /// Because this is async void, exceptions must be caught here or they escape to the
        /// dispatcher. Finish runs whether or not the help center opened.
        /// </summary>
        private async void ContactSupport()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (Exception e)
            {
                logger.LogError($"Failed to open Contact Support: {e}");
            }

            stepTransition.Finish();
        }

        private async void GoToQuareFenStore()
        {
            try
            {
                string url = await this.urlBuilder.BuildUpgradeUrl(user.Account, user.Token, AnotherStoreSubscriptionClickedBy, this.deviceId);
                // UseShellExecute = true lets the shell open the URL in the default browser. On
                // .NET Core it defaults to false, and Process.Start would then fail on a URL.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                logger.LogWarn("Opening Northwind Store failed.", e);
            }

            this.stepTransition.Finish();
        }
        /// <summary>
        /// Exact, case-sensitive match against two ids. For example, "admin" gives true, while
        /// "Admin" or null gives false.
        /// </summary>
        private bool IsQuareFenStoreOriginCore(string originStoreId)
        {
            return originStoreId == "web_paypal" ||
                originStoreId == "admin";
        }
    }
}
