/*
 * Shows the last wizard page. When it is displayed it runs FinishAsync under a loading operation
 * and only afterwards enables going to the inbox, and it also offers to restart the wizard for
 * another account. Going back is refused twice: CanGoBack returns false and
 * OnTransitioningToPreviousPage throws.
 */
using MiraLor.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class FinishPage : AccountPageViewModel
    {
        private bool canGoToInbox;
        private string emailAddress;
        private bool canAddAnotherAccount;
        private readonly IApplication application;

        public FinishPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService,
            IApplication application)
        : base(router, context, logger, localization, dispatcher, helpService)
        {
            // Adding another account restarts the wizard; the command is wrapped in
            // PremiumFeatureCommand together with its feature label.
            AddAnotherAccountCommand = new PremiumFeatureCommand(new DelegateCommand(() =>
            {
                AddAnotherAccountAsync().Forget(logger);
            }),"Add Multiple Accounts");

            GoToInboxCommand = new DelegateCommand(() =>
            {
                GoToInboxAsync().Forget(logger);
            });
            this.application = application;
        }

        public ICommand AddAnotherAccountCommand { get; private set; }

        public DelegateCommand GoToInboxCommand { get; private set; }

        public bool CanGoToInbox
        {
            get { return canGoToInbox; }
            set
            {
                // NextCommand's executable state is refreshed only when SetProperty reports a
                // change, because NextCommandCanExecute reads this value.
                if (this.SetProperty(ref canGoToInbox, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            private set { this.SetProperty(ref emailAddress, value); }
        }

        public bool CanAddAnotherAccount
        {
            get { return canAddAnotherAccount; }
            set { this.SetProperty(ref canAddAnotherAccount, value); }
        }

        public Task AddAnotherAccountAsync()
        {
            return RestartWizard();
        }

        /// <summary>
        /// Going to the inbox is the same as moving to the next page.
        /// </summary>
        private Task GoToInboxAsync()
        {
            return Next();
        }

        protected override bool NextCommandCanExecute()
        {
            return CanGoToInbox;
        }

        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            return Task.FromResult(true);
        }

        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            throw new NotSupportedException("Not allowed");
        }

        protected override async Task PageShownAsync(AccountWizardContext context)
        {
            // Adding another account is offered only while fewer than nine user accounts exist.
            CanAddAnotherAccount = application.UserAccounts.Count() < 9;
            EmailAddress = context.MailPersonalData.EmailAddress;
            // CanGoToInbox becomes true only after FinishAsync has run, so Next stays disabled
            // while the account is being set up.
            await LoadingOperationAsync(FinishAsync);
            CanGoToInbox = true;
            await base.PageShownAsync(context);
        }

        protected override bool CanGoBack()
        {
            return false;
        }
    }
}
