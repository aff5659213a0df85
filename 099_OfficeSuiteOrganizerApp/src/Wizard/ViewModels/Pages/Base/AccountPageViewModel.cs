/*
 * Serves as the shared base for account-wizard pages. It wires the Back, Next and Help commands
 * and exposes the interaction requests that the error handlers raise for dialogs. Each handler
 * turns the dialog answer into a return value. Once WaitForOnGoingAsyncOperationsToCompleteAsync
 * has set IsClosed, every handler returns its default without raising a dialog. Mail connection
 * failures are added to the wizard's analytics unless the test was cancelled.
 * LoadingOperationAsync runs page work on the dispatcher and keeps IsLoading true until that work
 * ends.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using CalendarConnectionTestResult = OfficeSuite.Calendar.Common.DataTransfer.ConnectionTestResult;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base
{
    public abstract class AccountPageViewModel : WizardPage<AccountWizardPage, AccountWizardContext>
    {
        protected readonly ILogger logger;
        private readonly ILocalizationService localizationService;
        private readonly IDispatcher dispatcher;
        private string lastEmailAddress;

        protected AccountPageViewModel(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localizationService,
            IDispatcher dispatcher,
            IHelpService helpService) : base(router, context)
        {
            this.logger = logger;
            this.localizationService = localizationService;
            this.dispatcher = dispatcher;
            HelpService = helpService;
            BackCommand = new DelegateCommand(() => Back(), CanGoBack);
            // A command's execute delegate cannot be awaited. The task from NextExecuted is
            // therefore handed to Forget together with the logger. NextCommandCanExecute gates the
            // command.
            NextCommand = new DelegateCommand(() => NextExecuted().Forget(logger), NextCommandCanExecute);
            NeedHelpCommand = new DelegateCommand(() => helpService.ShowAccountWizardHelp());
        }

        /// <summary>
        /// Has a private setter and is set only by WaitForOnGoingAsyncOperationsToCompleteAsync.
        /// Once it is true, no further error dialogs are raised from this page.
        /// </summary>
        protected bool IsClosed { get; private set; }
        
        protected IHelpService HelpService { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand NextCommand { get; }
        
        public DelegateCommand NeedHelpCommand { get; }

        /// <summary>
        /// The handlers below raise these requests and await their results. The interactions that
        /// map to a return value decide it from the awaited result.
        /// </summary>
        public InteractionRequest<Notification, WizardManualSetupRetryDialogResult> AutoConfigurationConnectionErrorInteraction { get; } = new ();
        public InteractionRequest<Notification, WizardHelpDialogResult> ConnectionErrorInteraction { get; } = new ();
        public InteractionRequest<Notification, MessageBoxResult> AuthenticationErrorInteraction { get; } = new ();
        public InteractionRequest<Notification, MessageBoxResult> UnsupportedServerErrorInteraction { get; } = new ();
        public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationCertificateInteraction { get; } = new ();

        /// <summary>
        /// By default this goes straight to the base Next. Overrides can run connection tests first
        /// and call the handlers below on failure.
        /// </summary>
        protected virtual Task NextExecuted()
        {
            return Next();
        }

        protected virtual bool CanGoBack()
        {
            return true;
        }

        protected virtual bool NextCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Called only when the wizard is closed by the user
        /// by pressing the X button at the top right corner of the window
        /// </summary>
        public virtual void CancelOnGoingAsyncOperations()
        {
        }
        
        /// <summary>
        /// Called either when:
        /// - async operations in progress have recently been cancelled due to the wizard being closed by the user, or when
        /// - the wizard closes by an accomplished mail account configuration and this needs to perform necessary clean up.
        /// Implementations can wait asynchronously for async operations to complete before proceeding 
        /// </summary>
        public virtual Task WaitForOnGoingAsyncOperationsToCompleteAsync()
        {
            // An override must call this base method. Otherwise IsClosed stays false, and later
            // handlers would still raise dialogs after the wizard closed.
            IsClosed = true;
            return Task.CompletedTask;
        }

        protected void AddFailedConnectionTestResultToAnalytics(AccountWizardContext context, ConnectionTestResult connectionTestResult)
        {
            // A cancelled test is not counted as a failure. Only results that are neither
            // successful nor cancelled are added.
            if (!connectionTestResult.IsSuccessful && !connectionTestResult.IsCanceled)
            {
                context.Analytics.FailedMailServerConnectionAttempts.Add(connectionTestResult);
            }
        }

        /// <summary>
        /// Returns true only when the user answers Yes. The checkbox decides whether the thumbprint
        /// goes to the permanent list or the session-only list. If the result or its certificate is
        /// null, the thumbprint falls back to an empty string, and that empty string is what gets
        /// added. A closed page returns false without asking.
        /// </summary>
        protected async Task<bool> HandleCertificateErrorAsync(AccountWizardContext context, ConnectionTestResult connectionTestResult)
        {
            bool certificateHandled = false;

            if (!IsClosed)
            {
                var certificateThumb = connectionTestResult?.UntrustedCertificate?.Thumbprint ?? string.Empty;
                var connectionError = new Notification(
                    OfficeStrings.OSM_AllowUntrustedCertificateTitle,
                    string.Format(OfficeStrings.OSM_Wizard_Errors_UntrustedCertificate, context.MailPersonalData.EmailAddress));
                var dialogResult = await ConfirmationCertificateInteraction.RaiseAsync(connectionError);

                if (dialogResult.MessageBoxResult == MessageBoxResult.Yes)
                {
                    certificateHandled = true;

                    if (dialogResult.CheckboxChecked)
                    {
                        context.ExcludedCertificatesPermanent.Add(certificateThumb);
                    }
                    else
                    {
                        context.ExcludedCertificatesSession.Add(certificateThumb);
                    }
                }
            }

            return certificateHandled;
        }

        protected async Task HandleAuthenticationErrorAsync(AccountWizardContext context)
        {
            if (!IsClosed)
            {
                await AuthenticationErrorInteraction.RaiseAsync(null);
            }
        }

        /// <summary>
        /// Records the failure in analytics first, even when the page is already closed, and then
        /// shows the authentication dialog.
        /// </summary>
        protected Task HandleMailAuthenticationErrorAsync(AccountWizardContext context, ConnectionTestResult connectionTestResult)
        {
            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);
            return HandleAuthenticationErrorAsync(context);
        }

        /// <summary>
        /// Keep in mind that, if this wizard is used for manual configuration (subsequently to a
        /// failed or abandoned autoconfiguration), a retry will revert to the autoconfiguration page.
        /// <br/>
        /// If this is not wanted, this code has to be changed so from manual configuration, trying to
        /// setup the account resolves to an mail mail connection error and not back to the autoconfiguration.
        /// </summary>
        protected async Task<WizardManualSetupRetryDialogResult> HandleMailAutoConfigurationConnectionErrorAsync(
            AccountWizardContext context,
            ConnectionTestResult connectionTestResult)
        {
            // Cancel is the answer returned when the page is closed. In that case no dialog is
            // raised, but the failure is still recorded.
            WizardManualSetupRetryDialogResult result = WizardManualSetupRetryDialogResult.Cancel;

            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);

            if (!IsClosed)
            {
                result = await AutoConfigurationConnectionErrorInteraction.RaiseAsync(null);
            }

            return result;
        }

        /// <summary>
        /// Returns true only for Retry. NeedHelp opens the help and returns false, and any other
        /// answer also returns false.
        /// </summary>
        protected async Task<bool> HandleMailConnectionErrorAsync(AccountWizardContext context, ConnectionTestResult connectionTestResult)
        {
            bool shouldRetry = false;

            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);

            if (!IsClosed)
            {
                var dialogResult = await ConnectionErrorInteraction.RaiseAsync(null);

                if (dialogResult == WizardHelpDialogResult.NeedHelp)
                {
                    HelpService.ShowAccountWizardHelp();
                }
                else if (dialogResult == WizardHelpDialogResult.Retry)
                {
                    shouldRetry = true;
                }
            }

            return shouldRetry;
        }

        /// <summary>
        /// Shows the same dialog as the mail case and maps the answers the same way. Calendar
        /// results are not added to analytics.
        /// </summary>
        protected async Task<bool> HandleCalendarConnectionErrorAsync(AccountWizardContext context, CalendarConnectionTestResult connectionTestResult)
        {
            bool shouldRetry = false;

            if (!IsClosed)
            {
                var dialogResult = await ConnectionErrorInteraction.RaiseAsync(null);

                if (dialogResult == WizardHelpDialogResult.NeedHelp)
                {
                    HelpService.ShowAccountWizardHelp();
                }
                else if (dialogResult == WizardHelpDialogResult.Retry)
                {
                    shouldRetry = true;
                }
            }

            return shouldRetry;
        }

        protected async Task HandleUnsupportedServerErrorAsync(AccountWizardContext context)
        {
            if (!IsClosed)
            {
                await UnsupportedServerErrorInteraction.RaiseAsync(null);
            }
        }

        /// <summary>
        /// Turns validation off each time the page is shown. MailServerViewModel.Validate is what
        /// sets RunValidation to true again.
        /// </summary>
        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            RunValidation = false;
            return Task.CompletedTask;
        }

        protected override void OnTransitionedToNextPage(AccountWizardContext context)
        {
            lastEmailAddress = context.MailPersonalData.EmailAddress; 
        }

        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            lastEmailAddress = context.MailPersonalData.EmailAddress;
            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// Schedules the operation on the dispatcher at Normal priority and awaits a completion
        /// source instead of the dispatcher call. The source completes when the operation itself
        /// finishes, and an operation's exception is rethrown to the caller. The finally block sets
        /// IsLoading back to false on both success and failure.
        /// </summary>
        protected override async Task LoadingOperationAsync(System.Func<Task> operation)
        {
            // The int result is only a completion marker, and the 1 set below carries no meaning.
            var synchronousOperationCompletionSource = new TaskCompletionSource<int>();

            IsLoading = true;

            try
            {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        await operation();
                        synchronousOperationCompletionSource.TrySetResult(1);
                    }
                    catch (Exception ex)
                    {
                        synchronousOperationCompletionSource.SetException(ex);
                    }
                }, DispatcherPriority.Normal).Forget(logger);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                await synchronousOperationCompletionSource.Task;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
