/*
 * Runs the account-setup wizard and decides what happens to the account when it finishes or
 * closes. FinishAsync looks up the entered email address to choose a path. A new address gets an
 * account that is created, brought online and has its folder trees synced. For an existing
 * address, a local calendar may be replaced through reconfiguration. ConfirmClose and
 * CompleteWizardAsync share the shouldSkipCallToWizardCompleted flag, so when CompleteWizardAsync
 * is the one closing, it alone raises WizardCompleted. RestartWizardAsync clears the cached pages
 * and the context and navigates back to the first page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.ViewModels;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels;

public class AccountWizardMainViewModel : MainWizardViewModel<AccountWizardPage, AccountWizardContext>,
    IClosableViewModel
{
    /// <summary>
    /// AccountAdded in the event args is true only when the wizard is on the Finish page at the
    /// moment the event is raised.
    /// </summary>
    public event EventHandler<WizardCompletedEventArgs> WizardCompleted;

    private readonly ISignatureService signatureService;
    private readonly IApplication application;
    private readonly IAccountConfigurationContextFactory configurationContextFactory;
    private readonly IAccountWizardAnalyticsService accountWizardAnalyticsService;
    /// <summary>
    /// CompleteWizardAsync sets this before raising the close interaction, and ConfirmClose clears
    /// it in its finally block.
    /// </summary>
    private bool shouldSkipCallToWizardCompleted;

    public AccountWizardMainViewModel(ILogger logger, IWizardPageProvider<AccountWizardPage, AccountWizardContext> pageSource,
        ISignatureService signatureService,
        IApplication application,
        IAccountConfigurationContextFactory configurationContextFactory, IAccountWizardAnalyticsService accountWizardAnalyticsService) : base(logger, pageSource,
        AccountWizardPage.Welcome)
    {
        this.signatureService = signatureService;
        this.application = application;
        this.configurationContextFactory = configurationContextFactory;
        this.accountWizardAnalyticsService = accountWizardAnalyticsService;
        // The task from RaiseAsync is discarded, so the command returns before the close
        // interaction finishes.
        this.CloseCommand = new DelegateCommand(() => { CloseInteraction.RaiseAsync(); });
    }

    /// <summary>
    /// Becomes true only in CompleteWizardAsync and goes back to false in RestartWizardAsync.
    /// </summary>
    public bool GoToInbox { get; private set; }

    /// <summary>
    /// FinishAsync sets this to the account found by email or to the newly created one. Because
    /// FinishAsync swallows exceptions, it keeps whatever was assigned before a failure.
    /// </summary>
    public Account Account { get; private set; }

    public QuareFen.Wpf.InteractionRequest.InteractionRequest CloseInteraction { get; } =
        new QuareFen.Wpf.InteractionRequest.InteractionRequest();

    public ICommand CloseCommand { get; }

    /// <summary>
    /// The current page decides the outcome: closing from Welcome reports AccountAdded false,
    /// closing from Finish reports true. The analytics event is sent before subscribers are
    /// notified.
    /// </summary>
    private void OnWizardCompleted()
    {
        var accountAdded = CurrentWizardPageType == AccountWizardPage.Finish;

        accountWizardAnalyticsService.TrySendWizardCompletedAnalyticsEvent(Context, CurrentWizardPageType, accountAdded);

        WizardCompleted?.Invoke(this,
            new()
            {
                AccountAdded = CurrentWizardPageType == AccountWizardPage.Finish
            });
    }

    /// <summary>
    /// ConfirmClose always resolves to true, so it never blocks closing; it only cleans up first.
    /// </summary>
    public Func<Task<bool>> ConfirmCloseDelegate => ConfirmClose;

    private async Task<bool> ConfirmClose()
    {
        try
        {
            // Pending operations on an account page are cancelled and then awaited, so none are
            // still running when the page cache is cleared and the page is reset.
            if (CurrentWizardPage is AccountPageViewModel accountPage)
            {
                accountPage.CancelOnGoingAsyncOperations();
                await accountPage.WaitForOnGoingAsyncOperationsToCompleteAsync();
            }

            pageSource.ClearPageCache();
            ResetCurrentPage();

            if (!shouldSkipCallToWizardCompleted)
            {
                OnWizardCompleted();
            }
        }
        finally
        {
            // The flag is reset even if cleanup throws, so the next ordinary close raises
            // WizardCompleted again.
            shouldSkipCallToWizardCompleted = false;
        }

        return true;
    }

    public override async Task FinishAsync()
    {
        try
        {
            logger.LogInfo("AccountWizard - Get Account configuration");

            // The configuration context is built before the lookup because both the create path
            // and the reconfigure path need it.
            var context = configurationContextFactory.CreateAccountContext(Context);

            logger.LogInfo("AccountWizard - CreateAndConfigureAccount");

            Account = application.GetAccountByEmailAddress(Context.MailPersonalData.EmailAddress);
            if (Account == null)
            {
                Account = await application.CreateNewAccount(context);

                logger.LogInfo("AccountWizard - application.ActivateAccountAsync");

                // The app goes online only when it is offline for a reason other than the user's
                // own request. An offline mode the user chose is left alone.
                if (!application.IsOnline &&
                    application.ApplicationOfflineReason != ApplicationOfflineReason.UserRequested)
                {
                    await application.GoOnlineAsync();
                }

                // IsOnline is read again because GoOnlineAsync may have been skipped or may not
                // have brought the app online. When it is still offline, remote services and the
                // folder syncs are skipped.
                if (application.IsOnline)
                {
                    await application.TryStartRemoteServices(Account);

                    logger.LogInfo("AccountWizard - application.GetAccount");

                    var mailAccount = application.GetAccount<IMailAccount>(Account);
                    if (mailAccount != null)
                    {
                        logger.LogInfo(
                            $"AccountWizard - syncing account folders {mailAccount.AccountType}...");

                        await mailAccount.SyncFolderTreeAsync();

                        logger.LogInfo(
                            $"AccountWizard - synced account folders {mailAccount.AccountType}.");
                    }

                    var calendarAccount = application.GetAccount<ICalendarAccount>(Account);
                    // Only the mail folder sync is awaited. The calendar and contacts syncs run in
                    // the background with Forget(logger), so finishing does not wait for them.
                    calendarAccount?.SyncFolderTreeAsync().Forget(logger);

                    var contactAccount = application.GetAccount<Contacts.Core.IContactsAccount>(Account);
                    contactAccount?.SyncFolderTreeAsync().Forget(logger);
                }
            }
            else
            {
                logger.LogInfo("AccountWizard - getting calendar configuration");

                // Only an existing account being set up again as Exchange gets its calendar
                // replaced, or one given a calendar on a server (the Finish page's "Add calendar account").
                bool calendarEnabled = context.AccountConfigurations.Any(x => x is MailAccountConfiguration { MailAccountType: Mail.Common.Enums.MailAccountType.Exchange } or CalendarAccountConfiguration { CalendarAccountType: not Calendar.Common.Enums.CalendarAccountType.Local });
                if (calendarEnabled)
                {
                    logger.LogInfo("AccountWizard - application.GetAccount");

                    var calendarAccount = application.GetAccount<ICalendarAccount>(Account);
                    // With ?? true, a missing calendar account counts as local, so reconfiguration
                    // still runs. Only an existing non-local calendar is left untouched.
                    if (calendarAccount?.IsLocal ?? true)
                    {
                        logger.LogInfo("AccountWizard - delete default folder");

                        var pdFolder = calendarAccount?.Folders.GetDefaultFolder();
                        if (pdFolder != null)
                        {
                            logger.LogInfo("AccountWizard - delete folder and subfolders");

                            calendarAccount.Folders.DeleteFolderAndSubfolders(pdFolder.Id, false);
                        }

                        logger.LogInfo("AccountWizard - application.ReconfigureAccount");

                        await application.ReconfigureAccount(Account, context);

                        logger.LogInfo("AccountWizard - application.GetAccount");

                        // The calendar account is fetched again after reconfiguration, so the sync
                        // runs against the account as it now stands.
                        calendarAccount = application.GetAccount<ICalendarAccount>(Account);
                        if (calendarAccount != null)
                        {
                            logger.LogInfo(
                                $"AccountWizard - syncing calendar account folders {calendarAccount.AccountType}...");

                            await calendarAccount.SyncFolderTreeAsync();

                            logger.LogInfo(
                                $"AccountWizard - synced calendar account folders {calendarAccount.AccountType}.");
                        }
                    }
                }
            }
        }
        catch (Exception x)
        {
            // Every failure is only logged, so FinishAsync never throws to the wizard even if
            // account creation failed.
            logger.LogError(x);
        }
    }

    public override async Task CompleteWizardAsync()
    {
        // The order matters: set the flag, then close, then raise the event. This way
        // WizardCompleted is raised exactly once, here, after the close.
        shouldSkipCallToWizardCompleted = true;
        await CloseInteraction.RaiseAsync();

        OnWizardCompleted();

        GoToInbox = true;
        // A fresh context and a reset page mean the next time the wizard opens, it starts with no
        // leftover input.
        Context = new();

        ResetCurrentPage();
    }

    public override async Task RestartWizardAsync()
    {
        pageSource.ClearPageCache();

        GoToInbox = false;
        Context = new();

        // The page cache is cleared first, so navigation builds new page instances instead of
        // reusing ones that hold old input.
        await SetNextPage(firstPage);
    }
}
