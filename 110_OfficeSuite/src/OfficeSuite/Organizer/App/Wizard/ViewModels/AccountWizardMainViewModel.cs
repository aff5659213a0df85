/*
 * Coordinates the account setup wizard as a whole. It starts on the Welcome page, and FinishAsync
 * creates, activates and syncs the new account from the shared AccountWizardContext. Completion is
 * reported to analytics and through WizardCompleted, either from CompleteWizardAsync after the
 * last page or from OnClosing when the window closes. The forceClose flag links the two routes, so
 * a close started by CompleteWizardAsync does not report completion a second time. OnClosing
 * clears the flag after every call.
 */
using MiraLor;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.ViewModels;
using OfficeSuite.Mail.Common.IoC;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using System.Threading.Tasks;
using QuareFen;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels
{
    public class AccountWizardMainViewModel
        : MainWizardViewModel<AccountWizardPage, AccountWizardContext>, ICloseNotifiable, IClosableViewModel
    {
        private readonly ISignatureService signatureService;
        private readonly IApplication application;
        private readonly IUserAccountConfigurationsFactory userAccountConfigurationsFactory;
        private readonly IAccountWizardAnalyticsService accountWizardAnalyticsService;
        /// <summary>
        /// Set by CompleteWizardAsync and read and reset by the next OnClosing call.
        /// </summary>
        private bool forceClose;

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public AccountWizardMainViewModel(
            ILogger logger,
            IWizardPageProvider<AccountWizardPage, AccountWizardContext> pageSource,
            ISignatureService signatureService,
            IApplication application,
            IUserAccountConfigurationsFactory userAccountConfigurationsFactory,
            IAccountWizardAnalyticsService accountWizardAnalyticsService)
        : base(logger, pageSource, AccountWizardPage.Welcome)
        {
            this.signatureService = signatureService;
            this.application = application;
            this.userAccountConfigurationsFactory = userAccountConfigurationsFactory;
            this.accountWizardAnalyticsService = accountWizardAnalyticsService;
        }

        public event EventHandler<WizardCompletedEventArgs> WizardCompleted;

        public bool GoToInbox { get; private set; }

        public Account Account { get; private set; }

        private void OnWizardCompleted()
        {
            // An account counts as added only when the wizard stands on the Finish page, so
            // closing from any earlier page reports false both to analytics and in the event
            // arguments.
            bool accountAdded = CurrentWizardPageType == AccountWizardPage.Finish;

            accountWizardAnalyticsService.TrySendWizardCompletedAnalyticsEvent(Context, CurrentWizardPageType, accountAdded);

            WizardCompleted?.Invoke(this, new WizardCompletedEventArgs
            {
                AccountAdded = CurrentWizardPageType == AccountWizardPage.Finish,
            });
        }

        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
            try
            {
                // forceClose is read here before the finally block resets it. OnClosingAsync
                // finishes synchronously, and its task is handed to Forget with the logger instead
                // of being awaited.
                OnClosingAsync(eventArgs, forceClose).Forget(logger);
            }
            finally
            {
                forceClose = false;
            }
        }

        public Task OnClosingAsync(WindowClosingEventArgs eventArgs, bool forceClose)
        {
            // The page cache is cleared and the current page is told about the close before the
            // page is reset, so the page can react while it is still current.
            pageSource.ClearPageCache();
            (CurrentWizardPage as ICloseNotifiable)?.OnClosing(eventArgs);
            ResetCurrentPage();
            // A forced close comes from CompleteWizardAsync, which reports completion itself.
            if (!forceClose)
            {
                OnWizardCompleted();
            }
            return Task.CompletedTask;
        }

        public override async Task FinishAsync()
        {
            try
            {
                // Any exception in these steps is logged and swallowed, so callers see FinishAsync
                // succeed. Account keeps its previous value if CreateNewAccount throws.
                logger.Log(LogType.Info, "AccountWizard - Get Account configuration");
                var accountConfiguration = userAccountConfigurationsFactory
                   .CreateConfigurations(Context);

                logger.Log(LogType.Info, "AccountWizard - CreateAndConfigureAccount");
                Account = application.CreateNewAccount(accountConfiguration);

                logger.Log(LogType.Info, "AccountWizard - application.ActivateAccountAsync");
                // The account is activated only when the application state is StartPerformed; in
                // any other state it is created but not activated here.
                if (application.State == ApplicationState.StartPerformed)
                    await application.ActivateAccountAsync(Account);

                logger.Log(LogType.Info, "AccountWizard - application.GetAccount");
                IMailAccount mailAccount = application.GetAccount<IMailAccount>(Account);
                // Folders are synced only when the new account resolves to a mail account.
                if (mailAccount != null)
                {
                    logger.Log(
                        LogType.Info, $"AccountWizard - syncing account folders {((IAccount) mailAccount).AccountType}...");

                    await mailAccount.SyncFolderTreeAsync();

                    logger.Log(
                        LogType.Info, $"AccountWizard - synced account folders {((IAccount) mailAccount).AccountType}.");
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        public override async Task CompleteWizardAsync()
        {
            // Set before the close interaction is raised, so an OnClosing call arriving during it
            // skips its own completion report.
            forceClose = true;
            await CloseInteraction.RaiseAsync();
            OnWizardCompleted();

            // GoToInbox records that the wizard ended normally, and the context and current page
            // are then reset for a possible next run.
            GoToInbox = true;
            Context = new AccountWizardContext();
            ResetCurrentPage();
        }

        public override async Task RestartWizardAsync()
        {
            // Restarting drops the cached pages and the old context, clears GoToInbox and returns
            // to firstPage.
            pageSource.ClearPageCache();
            GoToInbox = false;
            Context = new AccountWizardContext();
            await SetNextPage(firstPage);
        }
    }
}
