/*
 * Base view model for the account wizard pages. It wires the Back, Next and Help commands to
 * virtual hooks that subclasses override, and it provides error helpers that show a dialog through
 * an interaction request and turn the user's choice into a retry flag, a handled flag or a dialog
 * result. IsClosed is set once the window starts closing; after that every helper skips its dialog
 * and returns its default. The mail-failure helpers record each failed, non-cancelled test result
 * in the context's analytics before asking the user. LoadingOperationAsync runs an operation
 * through the dispatcher and keeps IsLoading true until that operation finishes or throws.
 */
using QuareFen;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base
{
    public abstract class AccountPageViewModel : WizardPage<AccountWizardPage, AccountWizardContext>,
        ICloseNotifiable
    {
        protected readonly ILogger logger;
        private readonly ILocalizationService localizationService;
        private readonly IDispatcher dispatcher;
        /// <summary>
        /// Holds the context's email address as it was at the last forward or backward transition.
        /// </summary>
        private string lastEmailAddress;

        protected AccountPageViewModel(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localizationService,
            IDispatcher dispatcher,
            IHelpService helpService)
            : base(router, context)
        {
            this.logger = logger;
            this.localizationService = localizationService;
            this.dispatcher = dispatcher;
            HelpService = helpService;
            // Back runs synchronously, and CanGoBack decides whether the command is enabled;
            // WelcomePage overrides it to return false.
            BackCommand = new Prism.Commands.DelegateCommand(() => Back(), CanGoBack);
            // Next goes through the virtual NextExecuted so a subclass can prepare state first, as
            // WelcomePage does by clearing IsManualSetup. The command action is synchronous, so
            // the returned task is handed to Forget with the logger instead of being awaited.
            NextCommand = new Prism.Commands.DelegateCommand(() => NextExecuted().Forget(logger), NextCommandCanExecute);
            NeedHelpCommand = new Prism.Commands.DelegateCommand(() => helpService.ShowAccountWizardHelp());
        }

        /// <summary>
        /// The error helpers below raise these requests, and the awaited RaiseAsync result is the
        /// user's choice in the dialog that was shown.
        /// </summary>
        public InteractionRequest<Notification, WizardManualSetupRetryDialogResult> AutoConfigurationConnectionErrorInteraction { get; } =
            new InteractionRequest<Notification, WizardManualSetupRetryDialogResult>();

        public InteractionRequest<Notification, WizardHelpDialogResult> ConnectionErrorInteraction { get; } =
            new InteractionRequest<Notification, WizardHelpDialogResult>();

        public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> AuthenticationErrorInteraction { get; } =
            new InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult>();

        public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.CheckboxMessageBoxDialogResult> ConfirmationCertificateInteraction { get; } =
            new InteractionRequest<Notification, QuareFen.Wpf.Dialogs.CheckboxMessageBoxDialogResult>();

        /// <summary>
        /// Set by OnClosing and never reset. Every dialog-raising helper checks it, so after
        /// closing they return false or Cancel without asking the user.
        /// </summary>
        protected bool IsClosed { get; private set; }

        protected IHelpService HelpService { get; }

        public Prism.Commands.DelegateCommand BackCommand { get; }
        public Prism.Commands.DelegateCommand NextCommand { get; }

        public Prism.Commands.DelegateCommand NeedHelpCommand { get; }

        protected virtual Task NextExecuted() => Next();

        protected virtual bool CanGoBack() => true;

        protected virtual bool NextCommandCanExecute() => true;

        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
            // Only records the close. The event arguments are not touched, so this does not veto
            // the closing.
            IsClosed = true;
        }

        protected void AddFailedConnectionTestResultToAnalytics(AccountWizardContext context, Mail.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            // Successful or user-cancelled tests are not recorded, so analytics lists only real
            // connection failures.
            if (!connectionTestResult.IsSuccessful &&
                !connectionTestResult.IsCanceled)
            {
                context.Analytics.FailedMailServerConnectionAttempts.Add(connectionTestResult);
            }
        }

        /// <summary>
        /// Returns true only when the user answers Yes. The checkbox then decides whether the
        /// thumbprint goes into the permanent list or the session-only list; No, any other answer,
        /// or a closed window returns false and stores nothing.
        /// </summary>
        protected async Task<bool> HandleCertificateErrorAsync(AccountWizardContext context,
            Mail.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            bool certificateHandled = false;

            if (!IsClosed)
            {
                // If the result or its certificate is null, an empty string is stored as the
                // thumbprint.
                var certificateThumb = connectionTestResult?.UntrustedCertificate?.Thumbprint ?? string.Empty;
                // The email address from the context fills the first placeholder of the localized
                // message.
                var notif = new Notification(localizationService.Localize("OSM_AllowUntrustedCertificateTitle"),
                    string.Format(localizationService.Localize("OSM_Wizard_Errors_UntrustedCertificate"), context.MailPersonalData.EmailAddress));
                var confirmationCertificateInteractionResult = await ConfirmationCertificateInteraction.RaiseAsync(notif);
                if (confirmationCertificateInteractionResult.MessageBoxResult == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
                {
                    certificateHandled = true;

                    if (confirmationCertificateInteractionResult.CheckboxChecked)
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
                // No notification content is passed, and the dialog's answer is discarded, so the
                // caller only waits for the dialog to close.
                await AuthenticationErrorInteraction.RaiseAsync(null);
            }
        }

        protected Task HandleMailAuthenticationErrorAsync(AccountWizardContext context,
            Mail.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            // The failure is recorded even when the window is already closed and no dialog will
            // appear.
            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);
            return HandleAuthenticationErrorAsync(context);
        }

        protected async Task<WizardManualSetupRetryDialogResult> HandleMailAutoConfigurationConnectionErrorAsync(AccountWizardContext context,
            Mail.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            // Cancel is the answer returned when no dialog can be shown because the window is
            // closed.
            var result = WizardManualSetupRetryDialogResult.Cancel;
            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);

            if (!IsClosed)
            {
                result = await AutoConfigurationConnectionErrorInteraction.RaiseAsync(null);
            }

            return result;
        }

        protected async Task<bool> HandleMailConnectionErrorAsync(AccountWizardContext context,
            Mail.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            // Only Retry yields true. NeedHelp opens help and still returns false, so the caller
            // does not reconnect; any other answer also returns false.
            bool shouldRetry = false;

            AddFailedConnectionTestResultToAnalytics(context, connectionTestResult);

            if (!IsClosed)
            {
                var result = await ConnectionErrorInteraction.RaiseAsync(null);
                if (result == WizardHelpDialogResult.NeedHelp)
                {
                    HelpService.ShowHelp();
                }
                else if (result == WizardHelpDialogResult.Retry)
                {
                    shouldRetry = true;
                }
            }

            return shouldRetry;
        }

        /// <summary>
        /// Works like HandleMailConnectionErrorAsync but takes a calendar test result and adds
        /// nothing to analytics, because the failed-attempts list receives mail results.
        /// </summary>
        protected async Task<bool> HandleCalendarConnectionErrorAsync(AccountWizardContext context,
            Calendar.Common.DataTransfer.ConnectionTestResult connectionTestResult)
        {
            bool shouldRetry = false;

            if (!IsClosed)
            {
                var result = await ConnectionErrorInteraction.RaiseAsync(null);
                if (result == WizardHelpDialogResult.NeedHelp)
                {
                    HelpService.ShowHelp();
                }
                else if (result == WizardHelpDialogResult.Retry)
                {
                    shouldRetry = true;
                }
            }

            return shouldRetry;
        }

        protected override Task PageShownAsync(AccountWizardContext context)
        {
            // Turns validation off each time the page is shown, so its fields show no errors until
            // validation is switched on again.
            RunValidation = false;
            return Task.CompletedTask;
        }

        protected override void OnTransitionedToNextPage(AccountWizardContext context)
        {
            this.lastEmailAddress = context.MailPersonalData.EmailAddress;
        }

        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            this.lastEmailAddress = context.MailPersonalData.EmailAddress;
            // The address is stored before the base transition logic runs.
            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// The operation is started through dispatcher.InvokeAsync, whose task is only handed to
        /// Forget. The TaskCompletionSource therefore carries the outcome back: awaiting it waits
        /// for the operation and rethrows its exception to the caller. The finally block clears
        /// IsLoading on both success and failure.
        /// </summary>
        protected override async Task LoadingOperationAsync(Func<Task> operation)
        {
            TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

            this.IsLoading = true;

            try
            {
                dispatcher.InvokeAsync(async () =>
                {
                    try
                    {
                        await operation();
                        // Only completion matters here; the stored value is never read.
                        tcs.TrySetResult(1);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                }).Forget(logger);

                await tcs.Task;
            }
            finally
            {
                this.IsLoading = false;
            }
        }
    }
}
