/*
 * Drives a multi-step mail account setup wizard. Each step is chosen by an
 * AccountWizardChangeStepRequest received through the messenger, and HandleStep routes it to a
 * handler. The handlers run connection and authentication tests through the injected testers and
 * then create and activate the account. They share several fields: the detected host data, whether
 * the server was recognised, the view to return to, one cancellation source and two lists of
 * accepted certificate thumbprints. Dialog callbacks re-enter the flow, either moving to another
 * view or re-running the current step. Analytics events record completion, cancellation or failure
 * when the wizard ends.
 */
using MiraLor.Utils.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Messages;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.Utils;
using System.Windows.Input;
using GalreRex.Framework;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Organizer.Storage.Entities;
using Prism.Interactivity.InteractionRequest;
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Storage;
using GalreRex.Mail.Wpf.Models;
using GalreRex.OAuth2;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    /// <summary>
    /// The view model holds one child view model per wizard page. CurrentView selects the page that
    /// is shown, and the Step handlers below move between pages by setting CurrentView.
    /// </summary>
    public class AccountWizardViewModel : AccountBaseViewModel<AccountWizardViewModel>, ICleanup
    {
        /// <summary>
        /// Shows OAuth authorization failures and, through HandleException, other error notices.
        /// </summary>
        public INotificationDialogInteraction NotificationDialogInteraction { get; }

        /// <summary>
        /// Used by HandleExceptions for the generic error raised while identifying the server from
        /// the welcome address.
        /// </summary>
        public INotificationDialogInteraction ErrorDialogInteraction { get; }

        /// <summary>
        /// Offers manual setup after an authentication failure when no advanced form exists yet.
        /// MessageDialogCallBack moves to Advanced when the result is OK.
        /// </summary>
        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> ConfirmationGotoAdvancedInteraction
        {
            get;
        }

        /// <summary>
        /// Shown after connection or authentication failures on unknown servers. Any answer other
        /// than Cancel or No calls NeedHelp.
        /// </summary>
        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> HelpInteraction { get; }

        /// <summary>
        /// Shown only when a connection test against a recognised server fails. Any answer other
        /// than Cancel or No returns to the Welcome view.
        /// </summary>
        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> RetryInteraction { get; }

        /// <summary>
        /// Asks whether to accept an untrusted server certificate. CertificateDialogCallBack stores
        /// the thumbprint and retries the step.
        /// </summary>
        public IConfirmationDialogInteraction<DialogWithCheckConfirmation>
            ConfirmationCertificateInteraction
        {
            get;
        }

        /// <summary>
        /// Each page factory takes the lowercased welcome address, so a fresh page view model is
        /// built each time the wizard enters that page.
        /// </summary>
        private readonly Func<string, AccountWizardAdvancedViewModel> advancedViewModelFactory;

        private readonly Func<string, AccountWizardChooserViewModel> chooserViewModelFactory;

        private readonly IExceptionHelper exceptionHelper;
        /// <summary>
        /// Picks the inbound tester from the account type in the host data being tested. A single
        /// outbound tester serves every account type.
        /// </summary>
        private readonly Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory;
        private readonly ILocalization localization;

        private readonly Func<string, MailHostData, AccountWizardOAuthViewModel>
            oauthViewModelFactory;

        private readonly Func<string, AccountWizardOneLastStepViewModel>
            oneLastStepViewModelFactory;

        private readonly Func<string, AccountWizardFinishedViewModel> finishedViewModelFactory;
        private readonly IOutboundConnectionTester outboundConnectionTester;
        private readonly Func<string, AccountWizardStandardViewModel> standardViewModelFactory;
        private readonly IApplication application;
        
        public RelayCommand ClosingCommand { get; }
        /// <summary>
        /// Backing field for BackVisible, kept in step with CurrentView by its setter.
        /// </summary>
        private bool backVisible;
        /// <summary>
        /// Taken from the incoming direction only, first by the connection test and then by a
        /// successful authentication test.
        /// </summary>
        private MailCapabilities capabilities;
        /// <summary>
        /// Re-entrancy guard for CreateAccount, so a second request made while one is running
        /// returns at once.
        /// </summary>
        private bool createAccountInProgress;
        /// <summary>
        /// Set after activation. The completed analytics event reads its address host from this
        /// field.
        /// </summary>
        private IMailAccount createdAccount;
        private WizardView currentView = WizardView.Welcome;
        /// <summary>
        /// Set by any failed connection or authentication test. It makes a manual close report a
        /// failure instead of a cancellation.
        /// </summary>
        private bool errorEncountered;
        /// <summary>
        /// Set by Cleanup. Deferred dialog code checks it so that no dialog opens after the wizard
        /// has been torn down.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Host settings found for the welcome address, or Gmail's settings when picked in the
        /// chooser. The Welcome step resets it to null on each run.
        /// </summary>
        private MailHostData hostData;
        private bool isKnownServer;
        /// <summary>
        /// Mail host of the last failed test, sent as the analytics dimension in the failure event.
        /// </summary>
        private string lastErrorHost;
        private bool performActivate;
        private bool performClose;
        /// <summary>
        /// View to restore when a test ends in failure or cancellation while the Connect page is
        /// showing. The authentication test also checks it to decide which host data to use.
        /// </summary>
        private WizardView previousView;
        /// <summary>
        /// Replaced at the start of every connection and authentication test. BackExecuted and
        /// HandleStepConnect cancel whichever source is current.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Thumbprints accepted with an OK result in the certificate dialog. They go to every test
        /// and into the created account's data.
        /// </summary>
        private List<String> excludedCertificatesPermanent;
        /// <summary>
        /// Thumbprints accepted with a Yes result, used the same way but passed to the account
        /// under a separate context field.
        /// </summary>
        private List<String> excludedCertificatesSession;
        /// <summary>
        /// Thumbprint of the most recent untrusted certificate. The certificate dialog callback
        /// reads it later, and each new untrusted result overwrites it.
        /// </summary>
        private String certificateThumb;
        /// <summary>
        /// Reset at the start of each TestConnection and set when a test stops at an untrusted
        /// certificate. The Welcome and Advanced handlers use it to stay on their own page so the
        /// dialog callback re-runs that step.
        /// </summary>
        private bool isLastConnectionFailDueToUntrustedCertificate;

        public AccountWizardViewModel(IApplication application, IMessageBroker messageBroker,
            IDispatcher dispatcher, IMailHostDataService mailHostDataService,
            Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory,
            IOutboundConnectionTester outboundConnectionTester,
            Func<AccountWizardWelcomeViewModel> welcomeViewModelFactory,
            Func<string, AccountWizardStandardViewModel> standardViewModelFactory,
            Func<string, MailHostData, AccountWizardOAuthViewModel> oauthViewModelFactory,
            Func<string, AccountWizardAdvancedViewModel> advancedViewModelFactory,
            Func<string, AccountWizardChooserViewModel> chooserViewModelFactory,
            Func<string, AccountWizardOneLastStepViewModel> oneLastStepViewModelFactory,
            Func<string, AccountWizardFinishedViewModel> finishedViewModelFactory,
            AccountWizardConnectViewModel connectViewModel,
            IExceptionHelper exceptionHelper, ILogger logger, IValidator validator,
            ILocalization localization, IAccountService accountService) : base(messageBroker,
            dispatcher, mailHostDataService, logger, validator, accountService)
        {
            this.standardViewModelFactory = standardViewModelFactory;
            this.oauthViewModelFactory = oauthViewModelFactory;
            this.advancedViewModelFactory = advancedViewModelFactory;
            this.chooserViewModelFactory = chooserViewModelFactory;
            this.oneLastStepViewModelFactory = oneLastStepViewModelFactory;
            this.exceptionHelper = exceptionHelper;
            this.application = application;
            this.finishedViewModelFactory = finishedViewModelFactory;
            ConnectViewModel = connectViewModel;
            this.inboundConnectionTesterFactory = inboundConnectionTesterFactory;
            this.outboundConnectionTester = outboundConnectionTester;
            this.localization = localization;

            // The welcome page is built once and kept for the wizard's lifetime. Every other page
            // comes from its factory on demand, keyed by the welcome address.
            WelcomeViewModel = welcomeViewModelFactory();
            // Back stays enabled only between Welcome and Finished, as BackCanExecute checks.
            BackCommand = new RelayCommand<object>(BackExecuted, BackCanExecute);
            ClosingCommand = new RelayCommand(OnClosingExecuted);
            
            // Step requests arrive through this registration until Cleanup removes it. Without it,
            // Next on any page would do nothing.
            MessengerInstance
                .Register<AccountWizardChangeStepRequest>(this, DoHandleStep);

            // Both lists start empty, so the first test of a session treats no certificate as
            // accepted.
            excludedCertificatesPermanent = new List<String>();
            excludedCertificatesSession = new List<String>();
            NotificationDialogInteraction = new NotificationDialogInteraction();
            ErrorDialogInteraction = new NotificationDialogInteraction();
            ConfirmationGotoAdvancedInteraction = new ConfirmationDialogWithCheckInteraction();
            RetryInteraction = new ConfirmationDialogWithCheckInteraction();
            HelpInteraction = new ConfirmationDialogWithCheckInteraction();
            ConfirmationCertificateInteraction = new ConfirmationDialogWithCheckInteraction();
        }


        public AccountWizardWelcomeViewModel WelcomeViewModel { get; }

        public AccountWizardStandardViewModel StandardViewModel { get; private set; }
        public AccountWizardChooserViewModel ChooserViewModel { get; private set; }

        public AccountWizardOAuthViewModel OAuthViewModel { get; private set; }

        public AccountWizardAdvancedViewModel AdvancedViewModel { get; private set; }
        public AccountWizardFinishedViewModel FinishedViewModel { get; private set; }
        public AccountWizardConnectViewModel ConnectViewModel { get; }

        public AccountWizardOneLastStepViewModel OneLastStepViewModel { get; private set; }

        public RelayCommand CloseCommand { get; set; }

        public ICommand BackCommand { get; set; }

        public bool BackVisible
        {
            get { return backVisible; }
            set
            {
                backVisible = value;
                RaisePropertyChanged("BackVisible");
            }
        }

        /// <summary>
        /// The setter raises a change and recomputes BackVisible only when the view really changes.
        /// Assigning the same view twice therefore has no visible effect.
        /// </summary>
        public WizardView CurrentView
        {
            get { return currentView; }
            set
            {
                if (value != currentView)
                {
                    currentView = value;
                    RaisePropertyChanged("CurrentView");
                    // Back is hidden on the first and last pages, matching BackCanExecute except
                    // for views ordered before Welcome.
                    BackVisible = currentView != WizardView.Welcome &&
                        currentView != WizardView.Finished;
                }
            }
        }

        /// <summary>
        /// Set to true by the Finished step. The closing command reads it to tell a completed
        /// wizard from one the user closed.
        /// </summary>
        public bool PerformClose
        {
            get { return performClose; }
            set
            {
                if (value != performClose)
                {
                    performClose = value;
                    RaisePropertyChanged("PerformClose");
                }
            }
        }

        public bool IsDisplayNameEntered { get; set; }

        /// <summary>
        /// Becomes true only in CreateAccount, after the account has been added and activated.
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// Selects the "Change Account" analytics event names instead of the "First Account" ones.
        /// </summary>
        public bool RunBySettings { get; set; }

        public bool PerformActivate
        {
            get { return performActivate; }
            set
            {
                if (value != performActivate)
                {
                    performActivate = value;
                    RaisePropertyChanged("PerformActivate");
                }
            }
        }

        /// <summary>
        /// Unregisters the step handler and marks the wizard closed, so pending async work stops
        /// raising dialogs.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            MessengerInstance
                .Unregister<AccountWizardChangeStepRequest>(this, DoHandleStep);

            isClosed = true;
        }

        /// <summary>
        /// Runs when the window closes. Only a close that did not come from the Finished step is
        /// reported as failed or cancelled.
        /// </summary>
        private void OnClosingExecuted()
        {
            if (!PerformClose)
            {
                SendWizardManuallyClosedAnalyticsEvent();
            }
        }

        /// <summary>
        /// Dispatches on the requested page. Steps without a case, such as None, are ignored.
        /// </summary>
        private async Task HandleStep(AccountWizardChangeStepRequest step)
        {
            switch (step.WizardStep)
            {
                case WizardView.Welcome:
                    await HandleStepWelcome();
                    break;
                case WizardView.Connect:
                    HandleStepConnect(step.IsAdvancedSettingsRequest);
                    break;
                case WizardView.Chooser:
                    HandleStepChooser();
                    break;
                case WizardView.Standard:
                    await HandleStepStandard();
                    break;
                case WizardView.OAuth:
                    await HandleStepOAuth();
                    break;
                case WizardView.Advanced:
                    await HandleStepAdvanced();
                    break;
                case WizardView.OneLastStep:
                    await HandleOneLastStep();
                    break;
                case WizardView.Finished:

                    // The completed event is sent before the close is requested, so the closing
                    // command sees PerformClose true and skips the cancelled event.
                    SendWizardCompletedAnalyticsEvent();

                    PerformClose = true;
                    break;
            }
        }

        /// <summary>
        /// Completes the advanced path when the display name was missing. The advanced form
        /// supplies credentials and server settings, and this page supplies the name.
        /// </summary>
        private async Task HandleOneLastStep()
        {
            var personalData = AdvancedViewModel.GetEmailPersonalData();
            personalData.DisplayName = OneLastStepViewModel.DisplayName;

            // Host data is rebuilt from the advanced form, not taken from the detected field,
            // because the user may have edited the servers.
            var selectedHostData = GetMailHostData(AdvancedViewModel);

            // Keeps the page in its busy state while the account is created. The finally block
            // clears it even if creation throws.
            OneLastStepViewModel.ConnectionTestInProgress = true;
            try
            {
                await CreateAccount(selectedHostData, personalData);
            }
            finally
            {
                OneLastStepViewModel.ConnectionTestInProgress = false;
            }
        }

        /// <summary>
        /// Cancels any test still running and restarts at the Standard page with a fresh view
        /// model. The parameter does not affect the result.
        /// </summary>
        private void HandleStepConnect(bool stepIsAdvancedSettingsRequest)
        {
            tokenSource?.Cancel();
            SetCurrentViewToStandard();
        }

        /// <summary>
        /// Tests the servers typed in the advanced form with isKnown false, so failures offer help
        /// instead of a retry. Authentication runs only after the connection test succeeds.
        /// </summary>
        private async Task HandleStepAdvanced()
        {
            var personalData = AdvancedViewModel.GetEmailPersonalData();
            var selectedHostData = GetMailHostData(AdvancedViewModel);
            // TestConnection records Advanced as previousView, so TestAuthentication also uses the
            // form's host data instead of the detected one.
            if (await TestConnection(selectedHostData, false))
            {
                if (await TestAuthentication(personalData))
                {
                    // An empty display name routes through the extra OneLastStep page. A name that
                    // is present lets the account be created at once.
                    if (string.IsNullOrEmpty(personalData.DisplayName))
                    {
                        OneLastStepViewModel =
                            oneLastStepViewModelFactory.Invoke(AdvancedViewModel.EmailAddress);
                        CurrentView = WizardView.OneLastStep;
                    }
                    else
                    {
                        await CreateAccount(selectedHostData, personalData);
                    }
                }
            }
            else if (isLastConnectionFailDueToUntrustedCertificate)
            {
                // An untrusted-certificate failure leaves the Connect page showing. Returning to
                // Advanced makes the certificate callback re-run this step once the user answers.
                CurrentView = WizardView.Advanced;
            }
        }

        /// <summary>
        /// Finishes OAuth setup. The token from authorization replaces both passwords for the
        /// authentication test, and the full authorization result is stored with the account.
        /// </summary>
        private async Task HandleStepOAuth()
        {
            // On a failed authorization the spinner is reset and a notice is shown, and the step
            // stops without testing or creating anything.
            if (!OAuthViewModel.AuthorizeResult.Success)
            {
                OAuthViewModel.AuthorizingInProgress = false;

                var notification = new Notification
                {
                    Title = localization.Localize("OSM_AuthorizationFailedCaption"),
                    Content = localization.Localize("OSM_AuthorizationFailedMessage"),
                };

                if (!isClosed)
                {
                    NotificationDialogInteraction.ShowDialog(notification);
                }
                return;
            }

            // With no user data from the provider, the lowercased welcome address serves as
            // address and both usernames. Otherwise the provider's address is used.
            var personalData = GetPersonalDataFromOAuth(WelcomeViewModel.EmailAddress.ToLowerInvariant(),
                OAuthViewModel.UserDataResult);
            OAuthViewModel.AuthenticationTestInProgress = true;
            try
            {
                // Stored before testing so that TestAuthentication does not treat an earlier
                // Advanced visit as the source of host data.
                previousView = CurrentView;

                if (!await TestAuthentication(personalData, true,
                    OAuthViewModel.AuthorizeResult.Token))
                {
                    return;
                }

                // Uses the field hostData, set when OAuth was chosen from a recognised welcome
                // address or from the Gmail chooser entry.
                await CreateAccount(hostData, personalData,
                    OAuthViewModel.AuthorizeResult);
                CurrentView = WizardView.Finished;
                return;
            }
            finally
            {
                if (OAuthViewModel != null)
                {
                    OAuthViewModel.AuthenticationTestInProgress = false;
                }
            }
        }

        /// <summary>
        /// Runs on Next from the Standard page. Running tests make it return at once, so repeated
        /// clicks do not start parallel tests.
        /// </summary>
        private async Task HandleStepStandard()
        {
            if (AuthenticationTestInProgress || ConnectionTestInProgress)
            {
                return;
            }

            // An unrecognised server, or the user's manual choice, moves to the Advanced page. The
            // credentials already typed are carried over and any detected servers are pre-filled.
            if (!isKnownServer || StandardViewModel.IsSetupManuallySelected)
            {
                AdvancedViewModel = advancedViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant());

                AdvancedViewModel.SetDefaultUsernameAndPassword(StandardViewModel.Username,
                    StandardViewModel.Password, StandardViewModel.DisplayName);

                if (hostData != null)
                {
                    AdvancedViewModel.InitializeFromHostData(hostData);
                }
                CurrentView = WizardView.Advanced;
                return;
            }

            // On a recognised server only authentication is tested here, because the Welcome step
            // already ran the connection test against hostData.
            var personalData = StandardViewModel.GetEmailPersonalData();
            StandardViewModel.AuthenticationTestInProgress = true;
            try
            {
                // Marks Standard as the origin, so the authentication test uses the detected
                // hostData.
                previousView = CurrentView;


                if (!await TestAuthentication(personalData))
                {
                    return;
                }

                await CreateAccount(hostData, personalData);
                CurrentView = WizardView.Finished;
                return;
            }
            finally
            {
                if (StandardViewModel != null)
                {
                    StandardViewModel.AuthenticationTestInProgress = false;
                }
            }
        }

        /// <summary>
        /// Tests incoming and then outgoing authentication, stopping at the first failure. A
        /// non-null overridePassword, such as an OAuth token, replaces both passwords.
        /// </summary>
        private async Task<bool> TestAuthentication(EmailPersonalData personalData,
            bool isOAuth = false, String overridePassword = null)
        {
            // Setting true and then false raises two change notifications and leaves the flag
            // false, so anything bound to it sees a brief pulse at the start of every
            // authentication test.
            PerformActivate = true;
            PerformActivate = false;
            AuthenticationTestInProgress = true;

            try
            {
                // A fresh source belongs to this test only, so a Back press during this test
                // cancels just this test.
                tokenSource = new CancellationTokenSource();

                var incomingTestPassword = personalData.IncomingPassword;
                if (overridePassword != null)
                {
                    incomingTestPassword = overridePassword;
                }

                // The Connect page switches to its authentication stage only when the wizard
                // reached here straight from a connection test, as on the Advanced path.
                if (CurrentView == WizardView.Connect)
                {
                    ConnectViewModel.StartAuthenticateTest();
                }

                // When previousView is Advanced the form's current server settings are tested. In
                // every other case the detected hostData is used.
                var testHostData = hostData;
                if (previousView == WizardView.Advanced)
                {
                    testHostData = GetMailHostData(AdvancedViewModel);
                }

                incomingTestPassword = personalData.IncomingPassword;
                if (overridePassword != null)
                {
                    incomingTestPassword = overridePassword;
                }

                // The inbound tester depends on the account type of the host data being tested, so
                // an advanced form can switch protocols.
                var accountTypeInboundConnectionTester =
                    inboundConnectionTesterFactory(testHostData.AccountType);
                if (!await TestAuthenticateInternal(accountTypeInboundConnectionTester,
                    testHostData, personalData.IncomingUsername, incomingTestPassword,
                    isOAuth, "incoming"))
                {
                    return false;
                }

                // The outgoing side has its own password. An override still replaces it, so OAuth
                // uses the same token for both directions.
                var outgoingTestPassword = personalData.OutgoingPassword;
                if (overridePassword != null)
                {
                    outgoingTestPassword = overridePassword;
                }

                if (!await TestAuthenticateInternal(outboundConnectionTester,
                    testHostData, personalData.OutgoingUsername, outgoingTestPassword,
                    isOAuth, "outgoing"))
                {
                    return false;
                }

                return true;
            }
            finally
            {
                // Cleared in finally so that an exception from a tester cannot leave the wizard
                // marked busy.
                AuthenticationTestInProgress = false;
            }
        }

        /// <summary>
        /// Runs one direction of authentication and decides what the user sees on failure. It
        /// returns true only on success and, for the incoming direction, stores the reported
        /// capabilities.
        /// </summary>
        private async Task<bool> TestAuthenticateInternal(IConnectionTester tester,
            MailHostData testHostData, string userName, string password, bool isOAuth,
            String testDirection)
        {
            // The accepted thumbprints are copied into a list at call time. A certificate accepted
            // later applies only to the next test.
            var authenticateResult = await tester.TestAuthenticateAsync(testHostData,
                userName, password, GetCombinedCertificates().ToList(), isOAuth, tokenSource.Token);

            // A cancelled test returns to the page the test started from and shows no dialog.
            if (authenticateResult.IsCancelled)
            {
                HandleConnectViewBack();
                return false;
            }

            AuthenticationTestInProgress = false;
            if (!authenticateResult.IsSuccessful)
            {
                if (!authenticateResult.IsCancelled)
                {
                    // An untrusted certificate stops here: the certificate dialog is queued and no
                    // error is recorded, because the user may accept it and retry.
                    if (!HandleUntrustedCertificate(authenticateResult))
                    {
                        return false;
                    }

                    // With no advanced form yet, the user coming from the Standard or OAuth page
                    // is offered manual setup. This path also returns without recording an error.
                    if (AdvancedViewModel == null)
                    {
                        var confirmation = new DialogWithCheckConfirmation
                        {
                            Title = localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                            Content = string.Format(
                                localization.Localize(
                                    "OSM_CannotAuthenticateToServerTryManuallyMessage"),
                                testDirection, authenticateResult.Error),
                            CheckboxText = localization.Localize("OSM_LetMeSetupManually"),
                        };

                        // The dialog is queued on the dispatcher and the closed flag is checked
                        // when it runs, not when it is queued.
                        dispatcher.InvokeAsync(() =>
                        {
                            if (!isClosed)
                            {
                                ConfirmationGotoAdvancedInteraction.ShowDialog(confirmation,
                                    MessageDialogCallBack);
                            }
                        }).Forget(logger);
                        return false;
                    }

                    // With an advanced form present, the failure is shown with the help prompt.
                    // The direction string and the tester's error are inserted into the localized
                    // message.
                    var notification = new DialogWithCheckConfirmation
                    {
                        Title = localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                        Content = string.Format(
                            localization.Localize("OSM_CannotAuthenticateToServerMessage"),
                            testDirection, authenticateResult.Error),
                    };

                    HelpInteraction.ShowDialog(notification, HelpConfirmationCallBack);
                }

                // Leaves the Connect page if it is showing, and records the failing host for the
                // failure analytics event.
                HandleConnectViewBack();
                errorEncountered = true;
                lastErrorHost = testHostData.MailHost;

                // The failure is reported right away through the manually-closed event. With
                // errorEncountered now set, that event is the failed variant carrying
                // lastErrorHost.
                SendWizardManuallyClosedAnalyticsEvent();

                return false;
            }

            if (testDirection == "incoming")
            {
                capabilities = authenticateResult.Capabilities;
            }

            return true;
        }

        /// <summary>
        /// Any answer except Cancel or No sends the user back to Welcome to enter the address
        /// again.
        /// </summary>
        private void RetryConfirmationCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel &&
                confirmation.ConfirmResult != MessageBoxWithCheckResult.No)
            {
                GoToWellcomeView();
            }
            return;
        }
        private void HelpConfirmationCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel &&
                confirmation.ConfirmResult != MessageBoxWithCheckResult.No)
            {
                NeedHelp();
            }
            return;
        }

        /// <summary>
        /// Returns true when the failure has nothing to do with certificates, so callers continue
        /// with their normal error handling. For an untrusted certificate it records the
        /// thumbprint, queues the accept dialog and returns false.
        /// </summary>
        private bool HandleUntrustedCertificate(
            ConnectionTestResult result)
        {
            if (result.IsUntrustedCertificate)
            {
                certificateThumb = result.UntrustedCertificate.Thumbprint;
                var confirmation = new DialogWithCheckConfirmation
                {
                    CheckboxText = localization.Localize("GeneralDialog_DontAskAgain"),
                    Title = localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                    Content = string.Format(
                        localization.Localize("OSM_AllowUntrustedCertificateMessage"),
                        WelcomeViewModel.EmailAddress),
                };
                // The dialog is queued on the dispatcher, and the certificate callback later
                // retries whichever page is current at that time.
                dispatcher.InvokeAsync(() =>
                {
                    if (!isClosed)
                    {
                        ConfirmationCertificateInteraction.ShowDialog(confirmation,
                            CertificateDialogCallBack);
                    }
                });

                return false;
            }

            return true;
        }

        /// <summary>
        /// Permanent thumbprints come first, then session ones. Duplicates are kept, and the
        /// sequence is evaluated lazily over the live lists.
        /// </summary>
        private IEnumerable<String> GetCombinedCertificates()
        {
            foreach (var cert in excludedCertificatesPermanent)
            {
                yield return cert;
            }
            foreach (var cert in excludedCertificatesSession)
            {
                yield return cert;
            }
        }

        /// <summary>
        /// Only an OK result switches to manual setup. Any other answer leaves the wizard where it
        /// is.
        /// </summary>
        private void MessageDialogCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult == MessageBoxWithCheckResult.OK)
            {
                GoToAdvancedView();
            }
            return;
        }
        /// <summary>
        /// OK stores the thumbprint for good and Yes stores it for this session. Any answer except
        /// Cancel, No included, then re-runs the step for the current page.
        /// </summary>
        private void CertificateDialogCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult == MessageBoxWithCheckResult.OK)
            {
                excludedCertificatesPermanent.Add(certificateThumb);
            }
            else if (confirmation.ConfirmResult == MessageBoxWithCheckResult.Yes)
            {
                excludedCertificatesSession.Add(certificateThumb);
            }

            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel)
            {
                // The re-run is not awaited, so the dialog callback returns at once while the
                // retried tests continue in the background.
                HandleStep(new AccountWizardChangeStepRequest
                {
                    IsAdvancedSettingsRequest = false,
                    IsNext = true,
                    WizardStep = CurrentView,
                }).Forget(logger);
            }
        }

        /// <summary>
        /// Only the Connect page is undone. If the user already moved elsewhere, the view stays as
        /// it is.
        /// </summary>
        private void HandleConnectViewBack()
        {
            if (CurrentView == WizardView.Connect)
            {
                CurrentView = previousView;
            }
        }

        /// <summary>
        /// Other goes to the Standard page. Gmail looks up host settings through a sample gmail.com
        /// address and starts OAuth. Any other provider leaves the view unchanged.
        /// </summary>
        private void HandleStepChooser()
        {
            if (ChooserViewModel.SelectedProvider == MailProvider.Other)
            {
                SetCurrentViewToStandard();
            }

            if (ChooserViewModel.SelectedProvider == MailProvider.Gmail)
            {
                hostData = mailHostDataService.GetMailHostDataMatches("any@gmail.com").FirstOrDefault();
                SetCurrentViewToOAuth();
            }
        }

        /// <summary>
        /// Identifies the server from the welcome address and picks the next page. Exceptions are
        /// routed to HandleExceptions under the operation name IdentifyServer.
        /// </summary>
        private async Task HandleStepWelcome()
        {
            // Resetting both fields first stops detection results from an earlier address carrying
            // over when the user changes the address.
            hostData = null;
            isKnownServer = false;

            await exceptionHelper.HandleExceptionsWithActionAsync(async () =>
            {
                var matches =
                    mailHostDataService.GetMailHostDataMatches(
                        WelcomeViewModel.EmailAddress.ToLowerInvariant());

                // Only the first match is used, even when several host entries match the address.
                if (matches != null && matches.Any())
                {
                    isKnownServer = true;
                    hostData = matches.FirstOrDefault();
                    // A recognised server without OAuth goes straight to manual setup when the
                    // user asked for it, without a connection test.
                    if (!hostData.SupportsOAuth && WelcomeViewModel.IsSetupManuallySelected)
                    {
                        // Clearing the Standard page makes GoToAdvancedView pre-fill from the
                        // welcome address, since the current view is still Welcome.
                        StandardViewModel = null;
                        GoToAdvancedView();
                        return;
                    }

                    // isKnown true selects the Retry dialog on connection failures instead of the
                    // help dialog.
                    if (await TestConnection(hostData, true))
                    {
                        if (!hostData.SupportsOAuth)
                        {
                            SetCurrentViewToStandard();
                        }
                        else
                        {
                            SetCurrentViewToOAuth();
                        }
                    }
                    else
                    {
                        if (!isLastConnectionFailDueToUntrustedCertificate)
                        {
                            // When a recognised server cannot be reached, the wizard stops
                            // treating it as recognised, so a later Standard page sends the user
                            // to manual setup.
                            isKnownServer = false;

                            GoToChooserView();
                        }
                        else
                        {
                            // On an untrusted certificate the wizard returns to Welcome so that
                            // accepting the certificate re-runs this identification step.
                            CurrentView = WizardView.Welcome;
                        }
                    }
                }
                else if (WelcomeViewModel.IsSetupManuallySelected)
                {
                    GoToAdvancedView();
                }
                else
                {
                    GoToChooserView();
                }
            }, HandleExceptions, "IdentifyServer");
        }

        /// <summary>
        /// Builds a new advanced form each time and pre-fills it. Detected servers come from
        /// hostData, and credentials come from the Standard page or, on Welcome, the address with
        /// an empty password and name.
        /// </summary>
        private void GoToAdvancedView()
        {
            AdvancedViewModel = advancedViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant());
            if (hostData != null)
            {
                AdvancedViewModel.InitializeFromHostData(hostData);
            }

            // The pre-fill source follows the current page: from Standard the typed credentials
            // are copied, and from OAuth nothing is copied.
            if (CurrentView == WizardView.Standard && StandardViewModel != null)
            {
                AdvancedViewModel.SetDefaultUsernameAndPassword(StandardViewModel.Username,
                    StandardViewModel.Password, StandardViewModel.DisplayName);
            }
            else if (CurrentView == WizardView.Welcome && WelcomeViewModel != null)
            {
                AdvancedViewModel.SetDefaultUsernameAndPassword(WelcomeViewModel.EmailAddress,
                    string.Empty, string.Empty);
            }

            CurrentView = WizardView.Advanced;
        }

        /// <summary>
        /// Handles exceptions thrown while identifying the server: a generic error is shown and the
        /// wizard restarts at Welcome.
        /// </summary>
        private void HandleExceptions(Exception ex, string operation)
        {
            var notification = new Notification
            {
                Content = localization.Localize("OSM_GenericErrorMessage"),
                Title = localization.Localize("OSM_ErrorDialogCaption"),

            };
            if (!isClosed)
            {
                ErrorDialogInteraction.ShowDialog(notification);
            }

            CurrentView = WizardView.Welcome;
        }


        /// <summary>
        /// Tests plain connectivity to incoming and then outgoing servers with the Connect page
        /// showing. It returns false at the first failure.
        /// </summary>
        private async Task<bool> TestConnection(MailHostData testHostData, bool isKnown)
        {
            isLastConnectionFailDueToUntrustedCertificate = false;

            // The page active before the Connect page is remembered so that failure or
            // cancellation can return to it.
            previousView = CurrentView;
            tokenSource = new CancellationTokenSource();
            CurrentView = WizardView.Connect;

            ConnectViewModel.ShowAdvanced = false;
            var showAdvancedTokenSource = new CancellationTokenSource();
            // The first argument is false only when the test starts from the Advanced page. The
            // second token is cancelled whenever the test finishes or fails.
            ConnectViewModel.StartConnectionTest(!(previousView == WizardView.Advanced),
                showAdvancedTokenSource.Token);

            var accountTypeInboundConnectionTester =
                inboundConnectionTesterFactory(testHostData.AccountType);
            if (!await TestConnectionInternal(accountTypeInboundConnectionTester, "incoming",
                testHostData, isKnown, showAdvancedTokenSource))
            {
                return false;
            }

            if (!await TestConnectionInternal(outboundConnectionTester, "outgoing", testHostData,
                isKnown, showAdvancedTokenSource))
            {
                return false;
            }

            // Only a full success cancels the token here. Failures cancel it inside
            // TestConnectionInternal.
            showAdvancedTokenSource.Cancel();

            return true;
        }

        /// <summary>
        /// Runs one direction of the connection test. The finally block clears the busy flag on
        /// every exit, including exceptions.
        /// </summary>
        private async Task<bool> TestConnectionInternal(IConnectionTester tester,
            string testDirection, MailHostData testHostData, bool isKnown,
            CancellationTokenSource showAdvancedTokenSource)
        {
            try
            {
                ConnectionTestInProgress = true;

                var connectionTestResult =
                    await tester.TestConnectAsync(testHostData,
                        GetCombinedCertificates().ToList(), tokenSource.Token);

                ConnectionTestInProgress = false;

                // On failure the Connect page's token is cancelled first, before any dialog or
                // view change.
                if (!connectionTestResult.IsSuccessful)
                {
                    showAdvancedTokenSource.Cancel();

                    // A cancelled test shows nothing, but it still falls through to the shared
                    // bookkeeping below.
                    if (!connectionTestResult.IsCancelled)
                    {
                        // An untrusted certificate returns before HandleConnectViewBack, so the
                        // Connect page stays up and the caller picks the page to show.
                        if (!HandleUntrustedCertificate(connectionTestResult))
                        {
                            isLastConnectionFailDueToUntrustedCertificate = true;
                            return false;
                        }

                        var notification = new Notification
                        {
                            Title = localization.Localize("OSM_CannotConnectToServerCaption"),
                            Content = string.Format(
                                localization.Localize("OSM_CannotConnectToServerMessage"),
                                testDirection),
                        };

                        if (isKnown)
                        {
                            notification.Content =
                                localization.Localize("OSM_ConnectionToKnownServerFailedMessage");
                        }

                        // The shown dialog comes from ShowConnectionErrorDialog, which builds its
                        // own message from the direction and the known-server flag.
                        if (!isClosed)
                        {
                            ShowConnectionErrorDialog(testDirection,
                                connectionTestResult.Error, isKnown);
                        }
                    }

                    // Failures and cancellations both leave the Connect page and set
                    // errorEncountered with the failing host.
                    HandleConnectViewBack();
                    errorEncountered = true;
                    lastErrorHost = testHostData.MailHost;

                    return false;
                }

                // Only the incoming server reports capabilities worth keeping. A later incoming
                // authentication test overwrites them.
                if (testDirection == "incoming")
                {
                    capabilities = connectionTestResult.Capabilities;
                }

                return true;
            }
            finally
            {
                ConnectionTestInProgress = false;
            }
        }

        /// <summary>
        /// Maps the direction to a localized label, so a value other than incoming or outgoing
        /// leaves the label empty. Recognised servers get a generic message and the Retry dialog,
        /// and other servers get the help dialog.
        /// </summary>
        private void ShowConnectionErrorDialog(string testDirection, string error, bool isKnown)
        {
            var typeMsg = string.Empty;
            if (testDirection.Trim().ToLower() == "incoming")
            {
                typeMsg = localization.Localize("OSM_IncomingServerDirection");
            }
            else if (testDirection.Trim().ToLower() == "outgoing")
            {
                typeMsg = localization.Localize("OSM_OutgoingServerDirection");
            }

            var notification = new DialogWithCheckConfirmation
            {
                Title = localization.Localize("OSM_CannotConnectToServerCaption"),
                Content = string.Format(localization.Localize("OSM_CannotConnectToServerMessage"),
                    typeMsg),
            };

            if (isKnown)
            {
                notification.Content = localization.Localize("OSM_SomethingWentWrong");
            }
            
            // Both dialogs are queued on the dispatcher, so they appear after the caller has left
            // the Connect page.
            dispatcher.InvokeAsync(() =>
            {
                if (isKnown)
                {
                    RetryInteraction.ShowDialog(notification, RetryConfirmationCallBack);
                }
                else
                {
                    HelpInteraction.ShowDialog(notification, HelpConfirmationCallBack);
                }
            });
        }

        /// <summary>
        /// Creates the OAuth page for the lowercased address and detected hostData, shows it and
        /// starts authorization at once.
        /// </summary>
        private void SetCurrentViewToOAuth()
        {
            OAuthViewModel =
                oauthViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant(), hostData);
            CurrentView = WizardView.OAuth;
            OAuthViewModel.Authorize();
        }

        private void SetCurrentViewToStandard()
        {
            StandardViewModel = standardViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant());
            // The Standard page is told whether the server was recognised. HandleStepStandard uses
            // the same flag to decide whether to skip to Advanced.
            StandardViewModel.IsKnownServer = isKnownServer;
            CurrentView = WizardView.Standard;
        }

        /// <summary>
        /// Builds host data from the advanced form's fields. OAuth is always marked unsupported,
        /// and the mail host comes from the form's email address.
        /// </summary>
        private MailHostData GetMailHostData(AccountWizardAdvancedViewModel advancedViewModel)
        {
            return new MailHostData
            {
                AccountType = advancedViewModel.IncomingServer.IncomingMail.EnumValue,

                IncomingServerPort = advancedViewModel.IncomingServer.ServerPortValue,
                IncomingServerAddress = advancedViewModel.IncomingServer.ServerAddress,
                IncomingSecureConnection = advancedViewModel.IncomingServer.SecurityType.EnumValue,

                OutgoingServerPort = advancedViewModel.OutgoingServer.ServerPortValue,
                OutgoingServerAddress = advancedViewModel.OutgoingServer.ServerAddress,
                OutgoingSecureConnection = advancedViewModel.OutgoingServer.SecurityType.EnumValue,

                SupportsOAuth = false,
                MailHost = mailHostDataService.ExtractHostFromEmail(advancedViewModel.EmailAddress),
            };
        }

        /// <summary>
        /// Builds personal data for OAuth without passwords, because the token stands in for them
        /// during tests and is stored through the authorization result.
        /// </summary>
        private EmailPersonalData GetPersonalDataFromOAuth(string emailAddress,
            AuthUserData userDataResult)
        {
            if (userDataResult == null)
            {
                return new EmailPersonalData
                {
                    EmailAddress = emailAddress,
                    IncomingUsername = emailAddress,
                    OutgoingUsername = emailAddress,
                };
            }

            return new EmailPersonalData
            {
                DisplayName = userDataResult.DisplayName,
                EmailAddress = userDataResult.EmailAddress,
                IncomingUsername = userDataResult.EmailAddress,
                OutgoingUsername = userDataResult.EmailAddress,
            };
        }

        /// <summary>
        /// Creates, adds and activates the account and then moves to Finished. The hostData
        /// parameter hides the field of the same name, so callers choose between detected and
        /// form-built settings.
        /// </summary>
        private async Task CreateAccount(MailHostData hostData, EmailPersonalData mailData, OAuthResult authResult = null)
        {
            // A call made while another creation is running returns without effect, so a double
            // Next cannot add two accounts.
            if (createAccountInProgress)
            {
                return;
            }

            createAccountInProgress = true;
            try
            {
                // Any exception from creating, adding or activating skips the success flag and the
                // Finished page, and passes to the caller after finally resets the guard.
                var account = application.CreateAccount();
                // Both certificate lists are passed by reference, so the new account gets every
                // thumbprint accepted during the wizard.
                application.CreateMailAccountData(account,
                    new CreateMailAccountContext
                    {
                        MailAddress = mailData.EmailAddress,
                        DisplayName = mailData.DisplayName,
                        IncomingUsername = mailData.IncomingUsername,
                        IncomingPassword = mailData.IncomingPassword,
                        OutgoingUsername = mailData.OutgoingUsername,
                        OutgoingPassword = mailData.OutgoingPassword,
                        MailHostData = hostData,
                        OAuthResult = authResult,
                        ExcludedCertificatesPermanent = excludedCertificatesPermanent,
                        ExcludedCertificatesSession = excludedCertificatesSession,
                    });

                application.AddAccount(account);

                // The mail account is fetched only after activation finishes, and the folder sync
                // below depends on it.
                await application.ActivateAccountAsync(account);
                createdAccount = application.GetMailAccount(account);

                Successful = true;

                // The wizard shows Finished as soon as activation succeeds. The folder sync that
                // follows does not decide success.
                CurrentView = WizardView.Finished;
                
                try
                {
                    // The Finished page is built with Go to Inbox disabled, and it stays disabled
                    // until the folder tree sync ends.
                    FinishedViewModel =
                        finishedViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant());
                    FinishedViewModel.CanGoToInbox = false;

                    logger.Log(LogType.Trace, "AccountWizard - getting folders.");
                    await createdAccount.SyncFolderTreeAsync();
                    logger.Log(LogType.Trace, "AccountWizard - folders initialized.");                    
                }
                catch (Exception ex)
                {
                    // A failed folder sync is only logged. The account stays created and
                    // Successful stays true.
                    logger.LogException(ex);
                }

            }
            finally
            {
                createAccountInProgress = false;
                // Go to Inbox is re-enabled whether the sync succeeded or failed. A creation that
                // failed earlier leaves FinishedViewModel null here.
                if (FinishedViewModel != null)
                {
                    FinishedViewModel.CanGoToInbox = true;
                }
            }
        }

        /// <summary>
        /// Shows a localized error whose text key depends on the operation name, unless the wizard
        /// is closed.
        /// </summary>
        private void HandleException(Exception exception, string operation)
        {
            var notification = new Notification
            {
                Title = localization.Localize("OSM_ErrorDialogCaption"),
                Content = localization.Localize(GetErrorKey(operation, exception)),
            };

            if (!isClosed)
            {
                NotificationDialogInteraction.ShowDialog(notification);
            }
        }

        private string GetErrorKey(string operation, Exception exception)
        {
            // Only SyncFolders has its own message. Every other operation reuses the caption key
            // as its text.
            if (operation == "SyncFolders")
            {
                return "OSM_InitialSyncFoldersErrorMessage";
            }
            return "OSM_ErrorDialogCaption";
        }

        /// <summary>
        /// Returns an instant in UTC counted from now. For example, 3600 gives one hour after the
        /// current moment.
        /// </summary>
        private DateTime GetExpireDateTime(int seconds)
        {
            return DateTime.UtcNow.AddSeconds(seconds);
        }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.None;
        }

        /// <summary>
        /// Relies on the enum's declared order: only views declared after Welcome can go back, and
        /// Finished is excluded by name.
        /// </summary>
        private bool BackCanExecute(object param)
        {
            return CurrentView > WizardView.Welcome && CurrentView != WizardView.Finished;
        }

        /// <summary>
        /// The current page's Back runs first. After that, a running test is only cancelled, and
        /// otherwise the wizard moves one page back. A true parameter forces a full return to
        /// Welcome.
        /// </summary>
        private void BackExecuted(object param)
        {
            // Chooser and Finished have no page view model in GetViewModel, so no Back call
            // happens for them.
            GetViewModel(CurrentView)?.Back();

            // While a test is running, Back cancels the current token and clears both busy flags,
            // and the view is left as it is.
            if (AuthenticationTestInProgress || ConnectionTestInProgress)
            {
                ConnectionTestInProgress = false;
                AuthenticationTestInProgress = false;
                tokenSource?.Cancel();
                return;
            }

            switch (CurrentView)
            {
                case WizardView.Connect:
                    tokenSource?.Cancel();
                    break;
                // Standard returns to the chooser if one was shown and otherwise to Welcome. A
                // true parameter goes to Welcome in every case.
                case WizardView.Standard:
                    CurrentView = ChooserViewModel != null ? WizardView.Chooser : WizardView.Welcome;

                    if ((param != null) && ((bool) param))
                    {
                        CurrentView = WizardView.Welcome;
                    }

                    break;
                case WizardView.OAuth:
                    CurrentView = ChooserViewModel != null ? WizardView.Chooser : WizardView.Welcome;
                    break;
                case WizardView.Chooser:
                    CurrentView = WizardView.Welcome;
                    break;
                case WizardView.Advanced:
                    // An empty display name means the advanced form was not reached from Standard,
                    // so Back goes to Welcome. The form is dropped either way and rebuilt on
                    // re-entry.
                    if (string.IsNullOrEmpty(AdvancedViewModel.DisplayName))
                    {
                        CurrentView = WizardView.Welcome;
                    }
                    else
                    {
                        CurrentView =
                            WizardView.Standard;
                    }

                    AdvancedViewModel = null;

                    break;
                case WizardView.OneLastStep:
                    CurrentView = WizardView.Advanced;
                    break;
            }

            // Reaching Welcome discards the chooser and Standard pages. A true parameter also
            // clears the typed address and its validation state.
            if (CurrentView == WizardView.Welcome)
            {
                ChooserViewModel = null;
                StandardViewModel = null;

                if ((param != null) && ((bool) param))
                {
                    WelcomeViewModel.EmailAddress = string.Empty;
                    WelcomeViewModel.ResetValidation();
                }
            }
        }

        private IAccountViewModel GetCurrentViewModel()
        {
            return GetViewModel(CurrentView);
        }

        /// <summary>
        /// Maps a page to its view model. Chooser, Finished and any other value return null, and
        /// callers use null-conditional calls on the result.
        /// </summary>
        private IAccountViewModel GetViewModel(WizardView wizardView)
        {
            switch (wizardView)
            {
                case WizardView.Advanced:
                    return AdvancedViewModel;
                case WizardView.OAuth:
                    return OAuthViewModel;
                case WizardView.Standard:
                    return StandardViewModel;
                case WizardView.Welcome:
                    return WelcomeViewModel;
                case WizardView.Connect:
                    return ConnectViewModel;
                case WizardView.OneLastStep:
                    return OneLastStepViewModel;
            }

            return null;
        }

        /// <summary>
        /// Sends a completion event carrying the created account's address host. Any exception,
        /// including a missing account or an address that fails to parse, is swallowed and no event
        /// is sent.
        /// </summary>
        private void SendWizardCompletedAnalyticsEvent()
        {
            try
            {
                var address = new MailAddress(createdAccount?.MailAddress);

                // RunBySettings picks between the first-account and change-account event names.
                // The category and dimension are the same for both.
                if (RunBySettings == false)
                {
                    MSAnalytics.TrackEvent("Account Wizard Completed (First Account)",
                        "GalreRex Mail - Account Wizard",
                        new Dictionary<Dimension, string> { { Dimension.Dimension9, address.Host } });
                }
                else
                {
                    MSAnalytics.TrackEvent("Account Wizard Completed (Change Account)",
                        "GalreRex Mail - Account Wizard",
                        new Dictionary<Dimension, string> { { Dimension.Dimension9, address.Host } });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reports an ended wizard as failed or cancelled. Only the failed variant adds the last
        /// failing host, and any exception is swallowed.
        /// </summary>
        private void SendWizardManuallyClosedAnalyticsEvent()
        {
            try
            {
                string openEvent;

                var userProperties = new Dictionary<Dimension, string>();

                // errorEncountered stays set once any test fails, so a later close reports a
                // failure even if the user later got past it.
                if (errorEncountered)
                {
                    if (RunBySettings == false)
                    {
                        openEvent = "Account Wizard Failed (First Account)";
                    }
                    else
                    {
                        openEvent = "Account Wizard Failed (Change Account)";
                    }

                    userProperties.Add(Dimension.Dimension9, lastErrorHost);
                }
                else
                {
                    if (RunBySettings == false)
                    {
                        openEvent = "Account Wizard Cancelled (First Account)";
                    }
                    else
                    {
                        openEvent = "Account Wizard Cancelled (Change Account)";
                    }
                }

                MSAnalytics.TrackEvent(openEvent, "GalreRex Mail - Account Wizard",
                    userProperties);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a new chooser page for the lowercased address each time. Its presence later makes
        /// Back from Standard or OAuth return to the chooser.
        /// </summary>
        private void GoToChooserView()
        {
            ChooserViewModel = chooserViewModelFactory(WelcomeViewModel.EmailAddress.ToLowerInvariant());
            CurrentView = WizardView.Chooser;
        }

        protected void GoToWellcomeView()
        {
            CurrentView = WizardView.Welcome;
        }

        /// <summary>
        /// The async void wrapper lets the messenger's Action callback run HandleStep. Control
        /// returns to the messenger at the first await.
        /// </summary>
        private async void DoHandleStep(AccountWizardChangeStepRequest step) => await HandleStep(step);
    }
}
