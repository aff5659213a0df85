/*
 * Runs a multi-step account setup wizard: it matches the entered email address against known host
 * data, tests the incoming and then the outgoing server (connection first, authentication second)
 * and finally creates and activates an account. Step changes arrive as
 * AccountWizardChangeStepRequest messages, which HandleStep sends to one handler per WizardView,
 * and CurrentView picks which child view model is shown. Factories build those child view models
 * from the lower-cased address, and the handlers share hostData, isKnownServer, previousView,
 * tokenSource and the certificate exclusion lists. Failures raise dialogs on the dispatcher, and
 * their callbacks go to the Advanced view, return to Welcome, open help or re-run the current
 * step. Analytics events record whether the wizard completed, failed or was cancelled.
 */
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using GalreRex.Calendar.Common.DataTransfer;
using GalreRex.Calendar.Core.ServiceInterfaces;
using GalreRex.Calendar.Wpf.Models;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Framework.Wpf.Prism.Enums;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Storage;
using GalreRex.Mail.Wpf.Models;
using GalreRex.Organizer.App.Messages;
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.Enums;
using GalreRex.Organizer.Shell.Setup;
using GalreRex.Organizer.Storage;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.OAuth2;
using GalreRex.Organizer.Wpf.Core;
using GalreRex.Organizer.Wpf.Extensions;
using GalreRex.Organizer.Wpf.Utils;

namespace GalreRex.Organizer.App.ViewModels.AccountSetup
{
    /// <summary>
    /// Each step handler assumes the child view models it reads were built by an earlier step. For
    /// example, HandleOneLastStep reads AdvancedViewModel, so it only works after a path that
    /// created the Advanced form.
    /// </summary>
    public class AccountWizardViewModel : AccountBaseViewModel<AccountWizardViewModel>, IAccountWizardViewModel
    {
        private readonly Func<string, AccountWizardAdvancedViewModel> advancedViewModelFactory;
        private readonly Func<string, AccountWizardAdvancedCalendarViewModel> advancedCalendarViewModelFactory;
        private readonly Func<string, AccountWizardChooserViewModel> chooserViewModelFactory;
        private readonly IExceptionHelper exceptionHelper;
        /// <summary>
        /// Gives an inbound tester for the account type of the host data under test. The outbound
        /// side uses one shared tester, because only inbound testing depends on the account type.
        /// </summary>
        private readonly Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory;
        private readonly ILocalization localization;
        private readonly Func<string, MailHostData, AccountWizardOAuthViewModel> oauthViewModelFactory;
        private readonly Func<string, AccountWizardOneLastStepViewModel> oneLastStepViewModelFactory;
        private readonly Func<string, AccountWizardFinishedViewModel> finishedViewModelFactory;
        private readonly IOutboundConnectionTester outboundConnectionTester;
        private readonly Func<string, AccountWizardStandardViewModel> standardViewModelFactory;
        private readonly Func<string, AccountWizardCalendarPasswordViewModel> calendarPasswordViewModelFactory;
        private readonly IMailApplication application;
        private readonly ICalendarApplication calendarApplication;
        /// <summary>
        /// Backing field for BackVisible, which the CurrentView setter recomputes on every view
        /// change.
        /// </summary>
        private bool backVisible;
        /// <summary>
        /// Set from the incoming test result, by both the connection test and the authentication
        /// test. Outgoing results never change it.
        /// </summary>
        private MailCapabilities capabilities;
        private readonly ICalendarConnectionTester calendarConnectionTester;
        /// <summary>
        /// Re-entry guard for CreateAccount, so a second request that arrives while an account is
        /// being created does nothing.
        /// </summary>
        private bool createAccountInProgress;
        /// <summary>
        /// Read by the completion analytics event to get the host of the new account.
        /// </summary>
        private IMailAccount createdAccount;
        /// <summary>
        /// Chooses between the Failed and Cancelled analytics events. Once set it stays set for the
        /// life of the wizard.
        /// </summary>
        private bool errorEncountered;
        /// <summary>
        /// Set by Cleanup. Dialog code checks it, including code queued on the dispatcher, so no
        /// dialog opens after the wizard has closed.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// The host data matched for the entered domain, or null when nothing matched.
        /// HandleStepWelcome resets it, and HandleStepChooser can set it.
        /// </summary>
        private AccountHostData hostData;
        /// <summary>
        /// True once a host data match has been found and its connection test has not failed for a
        /// reason other than the certificate. It sends unknown servers to the manual forms.
        /// </summary>
        private bool isKnownServer;
        /// <summary>
        /// Host of the last failed test, sent as a dimension with the Failed analytics event.
        /// </summary>
        private string lastErrorHost;
        private bool performActivate;
        private bool performClose;
        /// <summary>
        /// The view to restore when a test shown on the Connect view is cancelled or fails.
        /// TestAuthentication also uses it to decide whether to read server settings from the
        /// Advanced form.
        /// </summary>
        private WizardView previousView;
        /// <summary>
        /// Replaced at the start of each connection and authentication test, so Back and the
        /// Connect step cancel only the newest test.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Thumbprints the user accepted with Yes in the certificate prompt. They are sent with
        /// every test and passed into the mail account configuration.
        /// </summary>
        private List<string> excludedCertificatesPermanent;
        /// <summary>
        /// Thumbprints accepted with Ok for this wizard session only. They are sent with tests
        /// after the permanent list.
        /// </summary>
        private List<string> excludedCertificatesSession;
        /// <summary>
        /// Thumbprint from the most recent untrusted-certificate result. If a newer prompt appears
        /// before the first is answered, this value is overwritten.
        /// </summary>
        private string certificateThumb;
        /// <summary>
        /// Set when the last connection test stopped on an untrusted certificate. Callers then go
        /// back to the form instead of showing the Chooser, and wait for the prompt's callback.
        /// </summary>
        private bool isLastConnectionFailDueToUntrustedCertificate;
        /// <summary>
        /// The wizard starts on Welcome, where the Back button is hidden.
        /// </summary>
        private WizardView currentView = WizardView.Welcome;

        [ExcludeFromCodeCoverage]
        public AccountWizardViewModel(
            IMailApplication application,
            ICalendarApplication calendarApplication,
            IMessageBroker messageBroker,
            IDispatcher dispatcher,
            IAccountHostDataProvider accountSetupService,
            ICalendarConnectionTester calendarConnectionTester,
            Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory,
            IOutboundConnectionTester outboundConnectionTester,
            Func<AccountWizardWelcomeViewModel> welcomeViewModelFactory,
            Func<string, AccountWizardStandardViewModel> standardViewModelFactory,
            Func<string, AccountWizardCalendarPasswordViewModel> calendarPasswordViewModelFactory,
            Func<string, MailHostData, AccountWizardOAuthViewModel> oauthViewModelFactory,
            Func<string, AccountWizardAdvancedViewModel> advancedViewModelFactory,
            Func<string, AccountWizardAdvancedCalendarViewModel> advancedCalendarViewModelFactory,
            Func<string, AccountWizardChooserViewModel> chooserViewModelFactory,
            Func<string, AccountWizardOneLastStepViewModel> oneLastStepViewModelFactory,
            Func<string, AccountWizardFinishedViewModel> finishedViewModelFactory,
            AccountWizardConnectViewModel connectViewModel,
            IExceptionHelper exceptionHelper,
            ILogger logger,
            IValidator validator,
            ILocalization localization,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
            this.standardViewModelFactory = standardViewModelFactory;
            this.calendarPasswordViewModelFactory = calendarPasswordViewModelFactory;
            this.oauthViewModelFactory = oauthViewModelFactory;
            this.advancedViewModelFactory = advancedViewModelFactory;
            this.advancedCalendarViewModelFactory = advancedCalendarViewModelFactory;
            this.chooserViewModelFactory = chooserViewModelFactory;
            this.oneLastStepViewModelFactory = oneLastStepViewModelFactory;
            this.exceptionHelper = exceptionHelper;
            this.application = application;
            this.calendarApplication = calendarApplication;
            this.finishedViewModelFactory = finishedViewModelFactory;
            this.ConnectViewModel = connectViewModel;
            this.inboundConnectionTesterFactory = inboundConnectionTesterFactory;
            this.outboundConnectionTester = outboundConnectionTester;
            this.calendarConnectionTester = calendarConnectionTester;

            this.localization = localization;

            // Only the Welcome view model is created up front. The other step view models are
            // built by factories when their step is reached, so each gets the address as it is at
            // that moment.
            this.WelcomeViewModel = welcomeViewModelFactory();
            // BackCanExecute decides whether the button is enabled, and BackExecuted decides where
            // it goes.
            this.BackCommand = new RelayCommand<object>(this.BackExecuted, this.BackCanExecute);
            this.ClosingCommand = new RelayCommand(this.OnClosingExecuted);

            // Step navigation is driven by messages rather than by direct calls. Cleanup removes
            // this registration.
            this.MessengerInstance.Register<AccountWizardChangeStepRequest>(this, this.DoHandleStep);

            this.excludedCertificatesPermanent = new List<string>();
            this.excludedCertificatesSession = new List<string>();

            // Notification and error dialogs get separate interaction objects. The four
            // confirmation interactions each go with their own callback: go to Advanced, retry,
            // help, and certificate exception.
            this.NotificationDialogInteraction = new NotificationDialogInteraction();
            this.ErrorDialogInteraction = new NotificationDialogInteraction();
            this.ConfirmationGotoAdvancedInteraction = new ConfirmationDialogWithCheckInteraction();
            this.RetryInteraction = new ConfirmationDialogWithCheckInteraction();
            this.HelpInteraction = new ConfirmationDialogWithCheckInteraction();
            this.ConfirmationCertificateInteraction = new ConfirmationDialogWithCheckInteraction();
        }

        public INotificationDialogInteraction NotificationDialogInteraction { get; }

        public INotificationDialogInteraction ErrorDialogInteraction { get; }

        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> ConfirmationGotoAdvancedInteraction { get; }

        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> RetryInteraction { get; }

        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> HelpInteraction { get; }

        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> ConfirmationCertificateInteraction { get; }

        public RelayCommand ClosingCommand { get; }

        public AccountWizardWelcomeViewModel WelcomeViewModel { get; }

        public AccountWizardStandardViewModel StandardViewModel { get; private set; }

        public AccountWizardCalendarPasswordViewModel CalendarPasswordViewModel { get; private set; }

        public AccountWizardChooserViewModel ChooserViewModel { get; private set; }

        public AccountWizardOAuthViewModel OAuthViewModel { get; private set; }

        public AccountWizardAdvancedViewModel AdvancedViewModel { get; private set; }

        public AccountWizardAdvancedCalendarViewModel AdvancedCalendarViewModel { get; private set; }

        public AccountWizardFinishedViewModel FinishedViewModel { get; private set; }

        public AccountWizardConnectViewModel ConnectViewModel { get; }

        public AccountWizardOneLastStepViewModel OneLastStepViewModel { get; private set; }

        public RelayCommand CloseCommand { get; set; }

        public ICommand BackCommand { get; set; }

        public bool BackVisible
        {
            get
            {
                return this.backVisible;
            }

            set
            {
                this.backVisible = value;
                this.RaisePropertyChanged(() => this.BackVisible);
            }
        }

        /// <summary>
        /// Assigning the current value again raises nothing. Handlers that set the view which is
        /// already showing therefore cause no UI update.
        /// </summary>
        public WizardView CurrentView
        {
            get
            {
                return this.currentView;
            }

            set
            {
                if (value != this.currentView)
                {
                    this.currentView = value;
                    this.RaisePropertyChanged(() => this.CurrentView);

                    // Back is hidden on the first and last pages. Example: moving to Standard
                    // shows it, and moving to Finished hides it again.
                    this.BackVisible = this.currentView != WizardView.Welcome
                                       && this.currentView != WizardView.Finished;
                }
            }
        }

        /// <summary>
        /// Set to true when the Finished step is handled. OnClosingExecuted reads it to tell a
        /// completed wizard from one the user closed.
        /// </summary>
        public bool PerformClose
        {
            get
            {
                return this.performClose;
            }

            set
            {
                if (value != this.performClose)
                {
                    this.performClose = value;
                    this.RaisePropertyChanged(() => this.PerformClose);
                }
            }
        }

        public bool IsDisplayNameEntered { get; set; }

        public bool Successful { get; private set; }

        public bool RunBySettings { get; set; }

        /// <summary>
        /// TestAuthentication sets this to true and then straight back to false. Both values differ
        /// from the previous one, so two change notifications fire, which acts as a one-shot signal
        /// to the view.
        /// </summary>
        public bool PerformActivate
        {
            get
            {
                return this.performActivate;
            }

            set
            {
                if (value != this.performActivate)
                {
                    this.performActivate = value;
                    this.RaisePropertyChanged(() => this.PerformActivate);
                }
            }
        }

        /// <summary>
        /// Removes the message registration and marks the wizard closed, so dialogs still queued on
        /// the dispatcher check isClosed and are not shown.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            this.MessengerInstance.Unregister<AccountWizardChangeStepRequest>(this, this.DoHandleStep);

            this.isClosed = true;
        }

        /// <summary>
        /// A close that happens before the Finished step set PerformClose counts as manual, and is
        /// reported as cancelled or failed depending on errorEncountered.
        /// </summary>
        private void OnClosingExecuted()
        {
            if (!this.PerformClose)
            {
                this.SendWizardManuallyClosedAnalyticsEvent();
            }
        }

        /// <summary>
        /// The request's WizardStep names the view being left or confirmed. Views without a case,
        /// such as Unknown, are ignored.
        /// </summary>
        private async Task HandleStep(AccountWizardChangeStepRequest step)
        {
            switch (step.WizardStep)
            {
                case WizardView.Welcome:
                    await this.HandleStepWelcome();
                    break;
                case WizardView.Connect:
                    this.HandleStepConnect(step.IsAdvancedSettingsRequest);
                    break;
                case WizardView.Chooser:
                    this.HandleStepChooser();
                    break;
                case WizardView.Standard:
                    await this.HandleStepStandard();
                    break;
                case WizardView.CalendarClient:
                    // The Next request from the calendar client view always takes the short path
                    // that creates a mail-only account.
                    await this.HandleStepCalendarPassword(true);
                    break;
                case WizardView.OAuth:
                    await this.HandleStepOAuth();
                    break;
                case WizardView.Advanced:
                    await this.HandleStepAdvanced();
                    break;
                case WizardView.AdvancedCalendar:
                    // Uses the skip path, so no calendar authentication test runs at this point.
                    await this.HandleStepAdvancedCalendar(true);
                    break;
                case WizardView.OneLastStep:
                    await this.HandleOneLastStep();
                    break;
                case WizardView.Finished:
                    // Completion is recorded before PerformClose is set, and setting PerformClose
                    // makes OnClosingExecuted skip the manual-close event.
                    this.SendWizardCompletedAnalyticsEvent();
                    this.PerformClose = true;
                    break;
            }
        }

        /// <summary>
        /// Completes an account whose display name was missing. The typed name is merged into the
        /// Advanced form's data and the account is created from the typed server settings.
        /// </summary>
        private async Task HandleOneLastStep()
        {
            EmailPersonalData personalData = this.AdvancedViewModel.GetEmailPersonalData();
            personalData.DisplayName = this.OneLastStepViewModel.DisplayName;

            MailHostData testHostData = this.GetMailHostData(this.AdvancedViewModel);

            // The busy flag is cleared in finally, so an exception from CreateAccount does not
            // leave the view stuck in progress.
            this.OneLastStepViewModel.ConnectionTestInProgress = true;

            try
            {
                await this.CreateAccount(new AccountHostData(testHostData), new AccountPersonalData(personalData));
            }
            finally
            {
                this.OneLastStepViewModel.ConnectionTestInProgress = false;
            }
        }

        /// <summary>
        /// Cancels whatever test the latest token belongs to and moves to a fresh Standard form.
        /// </summary>
        private void HandleStepConnect(bool stepIsAdvancedSettingsRequest)
        {
            this.tokenSource?.Cancel();

            this.SetCurrentViewToStandard();
        }

        /// <summary>
        /// Tests the settings typed on the Advanced form. TestConnection records Advanced as
        /// previousView, so TestAuthentication reads the same typed settings instead of the matched
        /// host data.
        /// </summary>
        private async Task HandleStepAdvanced()
        {
            EmailPersonalData personalData = this.AdvancedViewModel.GetEmailPersonalData();
            MailHostData testHostData = this.GetMailHostData(this.AdvancedViewModel);
            // isKnown is false, so a failed connection shows the help dialog rather than the retry
            // dialog.
            bool connectionTestResult = await this.TestConnection(testHostData, false);

            if (connectionTestResult)
            {
                bool authenticationTestResult = await this.TestAuthentication(personalData, false);
                if (authenticationTestResult)
                {
                    await this.HandleStepAdvancedCalendar(true);
                }
            }
            else if (this.isLastConnectionFailDueToUntrustedCertificate)
            {
                this.CurrentView = WizardView.Advanced;
            }
        }

        /// <summary>
        /// The main step after we define server address (either manually or by using hostdata).
        /// </summary>
        private async Task HandleStepAdvancedCalendar(bool skipDialog)
        {
            EmailPersonalData personalData = this.AdvancedViewModel.GetEmailPersonalData();
            CalendarPersonalData calendarPersonalData = null;
            CalendarHostData selectedCalendarHostData = null;

            // When skipDialog is true the short-circuit skips the calendar test entirely.
            bool calendarAuthenticationTest = skipDialog || await this.TestCalendarAuthenticationAsync(calendarPersonalData);

            if (calendarAuthenticationTest)
            {
                // With no display name the wizard asks for one on OneLastStep, and
                // HandleOneLastStep then finishes account creation.
                if (string.IsNullOrEmpty(personalData.DisplayName))
                {
                    this.OneLastStepViewModel = this.oneLastStepViewModelFactory(this.AdvancedViewModel.EmailAddress);
                    this.CurrentView = WizardView.OneLastStep;
                }
                else
                {
                    // The typed server settings on the Advanced form, which were just tested, are
                    // used, not the matched host data.
                    MailHostData mailHostData = this.GetMailHostData(this.AdvancedViewModel);

                    if (skipDialog)
                    {
                        // The skip path creates a mail-only account, because AccountHostData gets
                        // no calendar host data.
                        await this.CreateAccount(new AccountHostData(mailHostData), new AccountPersonalData(personalData));
                    }
                    else
                    {
                        await this.CreateAccount(new AccountHostData(mailHostData, selectedCalendarHostData), new AccountPersonalData(personalData, calendarPersonalData));
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the OAuth view model's authorization attempt. On success it tests mail login
        /// with the token and creates an account that carries the OAuth result.
        /// </summary>
        private async Task HandleStepOAuth()
        {
            // A failed authorization keeps the OAuth view up, with its progress flag cleared, so
            // the user can try again.
            if (!this.OAuthViewModel.AuthorizeResult.Success)
            {
                this.OAuthViewModel.AuthorizingInProgress = false;
                Notification notification = new Notification
                                                {
                                                    Title = this.localization.Localize("OSM_AuthorizationFailedCaption"),
                                                    Content = this.localization.Localize(
                                                        "OSM_AuthorizationFailedMessage")
                };
                if (!this.isClosed)
                {
                    this.NotificationDialogInteraction.ShowDialog(notification);
                }

                return;
            }

            // Falls back to the lower-cased Welcome address when the provider returned no user
            // data.
            EmailPersonalData personalData = this.GetPersonalDataFromOAuth(
                this.WelcomeViewModel.EmailAddress.ToLowerInvariant(),
                this.OAuthViewModel.UserDataResult);

            this.OAuthViewModel.AuthenticationTestInProgress = true;
            try
            {
                // Recording OAuth here means TestAuthentication uses the matched host data, not an
                // Advanced form.
                this.previousView = this.CurrentView;
                // The access token is passed as overridePassword, so it replaces both the incoming
                // and the outgoing password.
                bool authenticationTestResult = await this.TestAuthentication(personalData, true, this.OAuthViewModel.AuthorizeResult.Token);

                if (!authenticationTestResult)
                {
                    return;
                }

                // The calendar data uses the email address as both name and user name, with no
                // password. GetAccountConfigurations only builds the mail entry, so this data does
                // not reach the created configuration.
                var calendarPersonalData = new CalendarPersonalData
                {
                    Name = personalData.EmailAddress,
                    UserName = personalData.EmailAddress,
                };

                await this.CreateAccount(new AccountHostData(this.hostData.MailHostData, this.hostData.CalendarHostData), new AccountPersonalData(personalData, calendarPersonalData), this.OAuthViewModel.AuthorizeResult);

                // CreateAccount already moves to Finished on success. This assignment also moves
                // there when CreateAccount returned early because another creation was already
                // running.
                this.CurrentView = WizardView.Finished;
            }
            finally
            {
                if (this.OAuthViewModel != null)
                {
                    this.OAuthViewModel.AuthenticationTestInProgress = false;
                }
            }
        }

        /// <summary>
        /// With skipDialogue true, a mail-only account is created from the matched host data and
        /// the Standard form's credentials, so hostData must be non-null.
        /// </summary>
        private async Task HandleStepCalendarPassword(bool skipDialogue)
        {
            EmailPersonalData mailPersonalData = this.StandardViewModel.GetEmailPersonalData();

            if (skipDialogue)
            {
                await this.CreateAccount(new AccountHostData(this.hostData.MailHostData), new AccountPersonalData(mailPersonalData));
                this.CurrentView = WizardView.Finished;
                return;
            }

            // Ignores Next while a test is still running.
            if (this.AuthenticationTestInProgress || this.ConnectionTestInProgress)
            {
                return;
            }

            // Unknown servers, or a user who asked for manual setup, go through the Advanced form
            // and then the advanced calendar form.
            if (!this.isKnownServer || this.CalendarPasswordViewModel.IsSetupManuallySelected)
            {
                this.InitializeAdvancedView();
                this.GoToAdvancedCalendarView();
                return;
            }

            CalendarPersonalData calendarPersonalData = this.CalendarPasswordViewModel.GetCalendarPersonalData();
            this.CalendarPasswordViewModel.AuthenticationTestInProgress = true;
            try
            {
                // Reads the field directly; at this point it holds the same value as CurrentView.
                this.previousView = this.currentView;
                bool calendarAuthenticationTestResult = await this.TestCalendarAuthenticationAsync(calendarPersonalData);
                if (!calendarAuthenticationTestResult)
                {
                    return;
                }

                await this.CreateAccount(new AccountHostData(this.hostData.MailHostData, this.hostData.CalendarHostData), new AccountPersonalData(mailPersonalData, calendarPersonalData));
                this.CurrentView = WizardView.Finished;
            }
            finally
            {
                if (this.CalendarPasswordViewModel != null)
                {
                    this.CalendarPasswordViewModel.AuthenticationTestInProgress = false;
                }
            }
        }

        /// <summary>
        /// Tests the calendar host from hostData with the given user name and password. No
        /// cancellation token is passed here, unlike the mail tests.
        /// </summary>
        private async Task<bool> TestCalendarAuthenticationAsync(CalendarPersonalData calendarPersonalData)
        {
            ConnectionTestResult testResult =
                await this.calendarConnectionTester.TestConnection(
                    this.hostData.CalendarHostData.CalendarHost,
                    calendarPersonalData.UserName,
                    calendarPersonalData.Password);
            // A cancelled test returns to the view shown before Connect, and no dialog or error
            // bookkeeping follows.
            if (testResult.IsCancelled)
            {
                this.HandleConnectViewBack();
                return false;
            }

            this.AuthenticationTestInProgress = false;
            if (!testResult.IsSuccessful)
            {
                if (!testResult.IsCancelled)
                {
                    // With no Advanced form yet, the failure dialog offers a manual setup
                    // checkbox, and MessageDialogCallBack opens the Advanced view on Yes. The
                    // dialog is queued on the dispatcher, so this method returns before it
                    // appears.
                    if (this.AdvancedViewModel == null)
                    {
                        DialogWithCheckConfirmation confirmation = new DialogWithCheckConfirmation
                        {
                            Title = this.localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                            Content = string.Format(this.localization.Localize("OSM_CannotAuthenticateToServerTryManuallyMessage"), "Calendar", testResult.Error),
                            CheckboxText = this.localization.Localize("OSM_LetMeSetupManually")
                        };

                        this.dispatcher.InvokeAsync(
                            () =>
                            {
                                if (!this.isClosed)
                                {
                                    this.ConfirmationGotoAdvancedInteraction.ShowDialog(confirmation, this.MessageDialogCallBack);
                                }
                            });

                        // Returning here skips the view restore, the error bookkeeping and the
                        // analytics event below.
                        return false;
                    }

                    DialogWithCheckConfirmation dialog = new DialogWithCheckConfirmation
                    {
                        Title = this.localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                        Content = string.Format(this.localization.Localize("OSM_CannotAuthenticateToServerMessage"), "Calendar", testResult.Error),
                    };

                    // Once the Advanced form exists, manual setup is already in use, so the dialog
                    // offers help instead.
                    this.HelpInteraction.ShowDialog(dialog, this.HelpConfirmationCallBack);
                }

                this.HandleConnectViewBack();
                this.errorEncountered = true;
                this.lastErrorHost = this.hostData.MailHostData.MailHost;
                // The manual-closed event checks errorEncountered, which was set just before, so
                // it is recorded as Failed with lastErrorHost as its host dimension.
                this.SendWizardManuallyClosedAnalyticsEvent();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs when the Standard credentials form is confirmed. A known server is tested and the
        /// account is created; otherwise the user is sent to the Advanced form.
        /// </summary>
        private async Task HandleStepStandard()
        {
            if (this.AuthenticationTestInProgress || this.ConnectionTestInProgress)
            {
                return;
            }

            // After the Chooser's Other option, hostData is still null from HandleStepWelcome's
            // reset, so isKnownServer is false and this branch runs.
            if (!this.isKnownServer || this.StandardViewModel.IsSetupManuallySelected)
            {
                this.AdvancedViewModel = this.advancedViewModelFactory(this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
                // Copies the credentials already typed, so the user does not enter them again on
                // the Advanced form.
                this.AdvancedViewModel.SetDefaultUsernameAndPassword(
                    this.StandardViewModel.Username,
                    this.StandardViewModel.Password,
                    this.StandardViewModel.DisplayName);

                // Prefills the server fields when a host match exists even though it is not being
                // used, for example when manual setup was selected.
                if (this.hostData != null)
                {
                    this.AdvancedViewModel.InitializeFromHostData(this.hostData.MailHostData);
                }

                this.CurrentView = WizardView.Advanced;
                return;
            }

            EmailPersonalData personalData = this.StandardViewModel.GetEmailPersonalData();
            this.StandardViewModel.AuthenticationTestInProgress = true;

            try
            {
                // Recording Standard makes TestAuthentication use hostData.MailHostData.
                this.previousView = this.CurrentView;
                bool authenticationTestResult = await this.TestAuthentication(personalData, false);
                if (!authenticationTestResult)
                {
                    return;
                }

                await this.CreateAccount(new AccountHostData(this.hostData.MailHostData), new AccountPersonalData(personalData));
                this.CurrentView = WizardView.Finished;
            }
            finally
            {
                if (this.StandardViewModel != null)
                {
                    this.StandardViewModel.AuthenticationTestInProgress = false;
                }
            }
        }

        /// <summary>
        /// Tests login on the incoming server and then the outgoing server. It returns true only if
        /// both pass, and skips the outgoing test when the incoming one fails.
        /// </summary>
        private async Task<bool> TestAuthentication(EmailPersonalData personalData, bool isOAuth, string overridePassword = null)
        {
            this.PerformActivate = true;
            this.PerformActivate = false;

            this.AuthenticationTestInProgress = true;
            try
            {
                // The new source is what BackExecuted and HandleStepConnect cancel while this test
                // is running.
                this.tokenSource = new CancellationTokenSource();

                string password = personalData.IncomingPassword;
                if (overridePassword != null)
                {
                    password = overridePassword;
                }

                // Only when the Connect view is showing does the progress display switch to the
                // authentication phase.
                if (this.CurrentView == WizardView.Connect)
                {
                    this.ConnectViewModel.StartAuthenticateTest();
                }

                // Server settings come from the Advanced form when the test started there, and
                // from the matched host data otherwise.
                MailHostData testHostData = this.hostData?.MailHostData;
                if (this.previousView == WizardView.Advanced)
                {
                    testHostData = this.GetMailHostData(this.AdvancedViewModel);
                }

                password = personalData.IncomingPassword;
                if (overridePassword != null)
                {
                    password = overridePassword;
                }

                // The account type of the host data picks the inbound tester, for example a
                // different tester per incoming protocol.
                IInboundConnectionTester inboundConnectionTester = this.inboundConnectionTesterFactory(testHostData.AccountType);

                var incomingTestResult = await this.TestAuthenticateInternal(inboundConnectionTester, testHostData, personalData.IncomingUsername, password, isOAuth, "incoming");
                if (!incomingTestResult)
                {
                    return false;
                }

                // The outgoing login can use different credentials from the incoming one unless an
                // override, such as an OAuth token, replaces both.
                password = personalData.OutgoingPassword;
                if (overridePassword != null)
                {
                    password = overridePassword;
                }

                return await this.TestAuthenticateInternal(this.outboundConnectionTester, testHostData, personalData.OutgoingUsername, password, isOAuth, "outgoing");
            }
            finally
            {
                this.AuthenticationTestInProgress = false;
            }
        }

        /// <summary>
        /// Runs one authentication test and turns its result into navigation, dialogs and error
        /// state. testDirection is put into the message text, and "incoming" also stores the
        /// capabilities.
        /// </summary>
        private async Task<bool> TestAuthenticateInternal(IConnectionTester tester, MailHostData testHostData, string userName, string password, bool isOAuth, string testDirection)
        {
            // The exclusion lists are copied with ToList when the test starts, so thumbprints
            // added later only take effect when the test runs again.
            var testResult = await tester.TestAuthenticateAsync(testHostData, userName, password, this.GetCombinedCertificates().ToList(), isOAuth, this.tokenSource.Token);

            // Cancellation comes from Back or the Connect step. It restores the view before
            // Connect and shows nothing.
            if (testResult.IsCancelled)
            {
                this.HandleConnectViewBack();
                return false;
            }

            this.AuthenticationTestInProgress = false;
            if (!testResult.IsSuccessful)
            {
                if (!testResult.IsCancelled)
                {
                    // An untrusted certificate queues the certificate prompt and stops here
                    // without recording an error. The prompt's callback re-runs the current step.
                    if (!this.HandleUntrustedCertificate(testResult))
                    {
                        return false;
                    }

                    if (this.AdvancedViewModel == null)
                    {
                        DialogWithCheckConfirmation confirmation = new DialogWithCheckConfirmation
                                                                       {
                                                                           Title = this.localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                                                                           Content = string.Format(this.localization.Localize("OSM_CannotAuthenticateToServerTryManuallyMessage"), testDirection, testResult.Error),
                                                                           CheckboxText = this.localization.Localize("OSM_LetMeSetupManually")
                                                                       };

                        this.dispatcher.InvokeAsync(
                            () =>
                            {
                                if (!this.isClosed)
                                {
                                    this.ConfirmationGotoAdvancedInteraction.ShowDialog(confirmation, this.MessageDialogCallBack);
                                }
                            }).Forget(this.logger);

                        // As with the calendar test, returning here skips the view restore, the
                        // error bookkeeping and the analytics event.
                        return false;
                    }

                    DialogWithCheckConfirmation dialog = new DialogWithCheckConfirmation
                                                             {
                                                                 Title = this.localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                                                                 Content = string.Format(this.localization.Localize("OSM_CannotAuthenticateToServerMessage"), testDirection, testResult.Error),
                                                             };

                    this.HelpInteraction.ShowDialog(dialog, this.HelpConfirmationCallBack);
                }

                this.HandleConnectViewBack();
                this.errorEncountered = true;
                this.lastErrorHost = testHostData.MailHost;
                // A Failed analytics event is sent as soon as authentication fails, before the
                // wizard is closed.
                this.SendWizardManuallyClosedAnalyticsEvent();
                return false;
            }

            // Only the incoming server's capabilities are kept.
            if (testDirection == "incoming")
            {
                this.capabilities = testResult.Capabilities;
            }

            return true;
        }

        /// <summary>
        /// Used after a failed connection to a known server. Any answer except No or Cancel returns
        /// to Welcome so the user can start again.
        /// </summary>
        private void RetryConfirmationCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.No && confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel)
            {
                this.GoToWellcomeView();
            }
        }

        /// <summary>
        /// Used for failures on unknown or manually entered servers. Any answer except No or Cancel
        /// opens help.
        /// </summary>
        private void HelpConfirmationCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.No && confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel)
            {
                this.NeedHelp();
            }
        }

        /// <summary>
        /// Checks if a connection test failed because of an untrusted(not valid) certificate.
        /// If an untrusted certificate is found it asks the user what to do (add exception or not).
        /// </summary>
        /// <param name="result">The test result.</param>
        /// <returns>Flag denoting whether an untrusted certificate was found.</returns>
        private bool HandleUntrustedCertificate(ConnectionTestResult result)
        {
            if (result.IsUntrustedCertificate)
            {
                this.certificateThumb = result.UntrustedCertificate.Thumbprint;
                DialogWithCheckConfirmation confirmation = new DialogWithCheckConfirmation
                {
                    CheckboxText = this.localization.Localize("GeneralDialog_DontAskAgain"),
                    Title = this.localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                    Content = string.Format(this.localization.Localize("OSM_AllowUntrustedCertificateMessage"), this.WelcomeViewModel.EmailAddress),
                };

                this.dispatcher.InvokeAsync(
                    () =>
                    {
                        // The prompt shows later on the dispatcher, so the wizard may have closed
                        // by then, which is why isClosed is checked inside the queued action.
                        if (!this.isClosed)
                        {
                            this.ConfirmationCertificateInteraction.ShowDialog(confirmation, this.CertificateDialogCallBack);
                        }
                    });

                return false;
            }

            return true;
        }

        /// <summary>
        /// Combines the certificate lists into one for easier enumeration.
        /// </summary>
        /// <returns>An enumerator over all thumbprints.</returns>
        private IEnumerable<string> GetCombinedCertificates()
        {
            foreach (string thumb in this.excludedCertificatesPermanent)
            {
                yield return thumb;
            }

            foreach (string thumb in this.excludedCertificatesSession)
            {
                yield return thumb;
            }
        }

        /// <summary>
        /// Only an explicit Yes opens the Advanced form. Any other answer leaves the wizard where
        /// it is.
        /// </summary>
        private void MessageDialogCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult == MessageBoxWithCheckResult.Yes)
            {
                this.GoToAdvancedView();
            }
        }

        /// <summary>
        /// Yes keeps the thumbprint in the permanent list and Ok keeps it in the session list. Any
        /// answer other than No or Cancel re-runs the handler for CurrentView, so the
        /// failed test repeats with the updated exclusion list.
        /// </summary>
        private void CertificateDialogCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult == MessageBoxWithCheckResult.Yes)
            {
                this.excludedCertificatesPermanent.Add(this.certificateThumb);
            }
            else if (confirmation.ConfirmResult == MessageBoxWithCheckResult.Ok)
            {
                this.excludedCertificatesSession.Add(this.certificateThumb);
            }

            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.No && confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel)
            {
                // Example: a certificate failure during the Welcome connection test put the view
                // back to Welcome, so the Welcome handler runs again, matches the domain again and
                // repeats the test with the new thumbprint excluded.
                this.HandleStep(new AccountWizardChangeStepRequest { IsAdvancedSettingsRequest = false, IsNext = true, WizardStep = this.CurrentView }).Forget(this.logger);
            }
        }

        /// <summary>
        /// Does nothing unless the Connect view is showing, so calling it after a test that was not
        /// shown on Connect keeps the current view.
        /// </summary>
        private void HandleConnectViewBack()
        {
            if (this.CurrentView == WizardView.Connect)
            {
                this.CurrentView = this.previousView;
            }
        }

        /// <summary>
        /// Other sends the user to the Standard form. Google looks up the host data for gmail.com
        /// and starts OAuth. Any other selection leaves the view unchanged.
        /// </summary>
        private void HandleStepChooser()
        {
            if (this.ChooserViewModel.SelectedProvider == AccountProvider.Other)
            {
                this.SetCurrentViewToStandard();
            }

            if (this.ChooserViewModel.SelectedProvider == AccountProvider.Google)
            {
                this.hostData = this.accountHostDataProvider.GetHostDataMatch("gmail.com");
                this.SetCurrentViewToOAuth();
            }
        }

        /// <summary>
        /// Resets the state from any earlier attempt, then matches the domain of the entered
        /// address against known host data and chooses the next view from the match and the
        /// connection test.
        /// </summary>
        private async Task HandleStepWelcome()
        {
            this.hostData = null;
            this.isKnownServer = false;
            this.AdvancedViewModel = null;
            // The address parse and the lookup run inside the helper, with HandleExceptions as the
            // handler and "IdentifyServer" as the operation name.
            await this.exceptionHelper.HandleExceptionsWithActionAsync(
                async () =>
                    {
                        // MailAddress throws FormatException for a malformed address. The host is
                        // the part after @, lower-cased along with the rest.
                        MailAddress mailAddress = new MailAddress(this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
                        AccountHostData data = this.accountHostDataProvider.GetHostDataMatch(mailAddress.Host);

                        // A match is found when the result carries mail host data. A result with
                        // null MailHostData means the domain is unknown.
                        if (data.MailHostData != null)
                        {
                            this.isKnownServer = true;
                            this.hostData = data;

                            // Manual setup skips the tests only for servers without OAuth. For
                            // OAuth servers the checkbox is ignored here.
                            if (!this.hostData.SupportsOAuth && this.WelcomeViewModel.IsSetupManuallySelected)
                            {
                                this.StandardViewModel = null;
                                this.GoToAdvancedView();
                                return;
                            }

                            // isKnown true makes a failure show the retry dialog with the generic
                            // wrong-setup text.
                            bool connectionTestResult = await this.TestConnection(this.hostData.MailHostData, true);
                            if (connectionTestResult)
                            {
                                if (!this.hostData.SupportsOAuth)
                                {
                                    this.SetCurrentViewToStandard();
                                }
                                else
                                {
                                    this.SetCurrentViewToOAuth();
                                }
                            }
                            else
                            {
                                // An ordinary failure drops the match and offers the provider
                                // Chooser. A certificate failure keeps the match and returns to
                                // Welcome, where the certificate prompt can re-run this step.
                                if (!this.isLastConnectionFailDueToUntrustedCertificate)
                                {
                                    this.isKnownServer = false;
                                    this.GoToChooserView();
                                }
                                else
                                {
                                    this.CurrentView = WizardView.Welcome;
                                }
                            }
                        }
                        else if (this.WelcomeViewModel.IsSetupManuallySelected)
                        {
                            this.GoToAdvancedView();
                        }
                        else
                        {
                            this.GoToChooserView();
                        }
                    },
                this.HandleExceptions,
                "IdentifyServer");
        }

        /// <summary>
        /// Builds a new advanced calendar form and prefills it from the calendar host data and from
        /// the credentials already typed. CurrentView is read before it is changed, because the
        /// prefill source depends on the view being left.
        /// </summary>
        private void GoToAdvancedCalendarView()
        {
            this.AdvancedCalendarViewModel = this.advancedCalendarViewModelFactory(
                this.WelcomeViewModel.EmailAddress.ToLowerInvariant());

            if (this.hostData?.CalendarHostData != null)
            {
                this.AdvancedCalendarViewModel.InitializeFromHostData(this.hostData.CalendarHostData);
            }

            // Coming from the calendar client view, its user name and password are copied along
            // with the display name from the Standard form.
            if (this.CurrentView == WizardView.CalendarClient && this.CalendarPasswordViewModel != null)
            {
                this.AdvancedCalendarViewModel.SetDefaultUsernameAndPassword(
                    this.CalendarPasswordViewModel.Username,
                    this.CalendarPasswordViewModel.Password,
                    this.StandardViewModel.DisplayName);
            }
            else if (this.CurrentView == WizardView.Welcome && this.WelcomeViewModel != null)
            {
                this.AdvancedCalendarViewModel.SetDefaultUsernameAndPassword(
                    this.WelcomeViewModel.EmailAddress,
                    string.Empty,
                    string.Empty);
            }

            this.CurrentView = WizardView.AdvancedCalendar;
        }

        /// <summary>
        /// Builds a new Advanced form, prefills the server fields from matched host data and seeds
        /// the credentials from the view being left. It does not change CurrentView.
        /// </summary>
        private void InitializeAdvancedView()
        {
            this.AdvancedViewModel = this.advancedViewModelFactory(
                this.WelcomeViewModel.EmailAddress.ToLowerInvariant());

            if (this.hostData?.MailHostData != null)
            {
                this.AdvancedViewModel.InitializeFromHostData(this.hostData.MailHostData);
            }

            // From Standard or CalendarClient, the Standard form's fields are copied when that
            // form exists. From Welcome, only the address is known, so the password and display
            // name start empty.
            if (this.CurrentView == WizardView.Standard || this.CurrentView == WizardView.CalendarClient)
            {
                if (this.StandardViewModel != null)
                {
                    this.AdvancedViewModel.SetDefaultUsernameAndPassword(
                        this.StandardViewModel.Username,
                        this.StandardViewModel.Password,
                        this.StandardViewModel.DisplayName);
                }
            }
            else if (this.CurrentView == WizardView.Welcome && this.WelcomeViewModel != null)
            {
                this.AdvancedViewModel.SetDefaultUsernameAndPassword(
                    this.WelcomeViewModel.EmailAddress,
                    string.Empty,
                    string.Empty);
            }
        }

        private void GoToAdvancedView()
        {
            this.InitializeAdvancedView();
            this.CurrentView = WizardView.Advanced;
        }

        /// <summary>
        /// Shows the generic error dialog unless the wizard is closed, and always returns to
        /// Welcome, even when closed.
        /// </summary>
        private void HandleExceptions(Exception ex, string operation)
        {
            Notification notification = new Notification
                                            {
                                                Content = this.localization.Localize("OSM_GenericErrorMessage"),
                                                Title = this.localization.Localize("OSM_ErrorDialogCaption"),
                                            };
            if (!this.isClosed)
            {
                this.ErrorDialogInteraction.ShowDialog(notification);
            }

            this.CurrentView = WizardView.Welcome;
        }

        /// <summary>
        /// Shows the Connect view and tests the incoming server and then the outgoing one,
        /// returning true only if both connect. previousView is recorded first, so
        /// HandleConnectViewBack and TestAuthentication know where the test started.
        /// </summary>
        private async Task<bool> TestConnection(MailHostData testMailHostData, bool isKnown)
        {
            // The flag is cleared at the start, so callers read only this run's outcome.
            this.isLastConnectionFailDueToUntrustedCertificate = false;
            this.previousView = this.CurrentView;
            this.tokenSource = new CancellationTokenSource();

            this.CurrentView = WizardView.Connect;
            this.ConnectViewModel.ShowAdvanced = false;
            // The Connect view gets this token, and it is cancelled as soon as the tests finish or
            // one fails. The first argument is false only when the test started from the Advanced
            // form.
            var showAdvancedTokenSource = new CancellationTokenSource();
            this.ConnectViewModel.StartConnectionTest(this.previousView != WizardView.Advanced, showAdvancedTokenSource.Token);

            var inboundConnectionTester = this.inboundConnectionTesterFactory(testMailHostData.AccountType);
            var inboundConnected = await this.TestConnectionInternal(inboundConnectionTester, "incoming", testMailHostData, isKnown, showAdvancedTokenSource);
            if (!inboundConnected)
            {
                return false;
            }

            var outboundConnected = await this.TestConnectionInternal(this.outboundConnectionTester, "outgoing", testMailHostData, isKnown, showAdvancedTokenSource);
            if (!outboundConnected)
            {
                return false;
            }

            showAdvancedTokenSource.Cancel();
            return true;
        }

        /// <summary>
        /// Runs one connection test, turning a failure into the certificate prompt or an error
        /// dialog plus error state. On success it keeps the incoming capabilities.
        /// </summary>
        private async Task<bool> TestConnectionInternal(IConnectionTester tester, string testDirection, MailHostData testMailHostData, bool isKnown, CancellationTokenSource showAdvancedTokenSource)
        {
            try
            {
                this.ConnectionTestInProgress = true;
                // The certificate exclusions are copied with ToList when the test starts, and the
                // shared tokenSource lets Back cancel the test.
                ConnectionTestResult testResult = await tester.TestConnectAsync(testMailHostData, this.GetCombinedCertificates().ToList(), this.tokenSource.Token);

                this.ConnectionTestInProgress = false;
                if (!testResult.IsSuccessful)
                {
                    // Any failure, cancellation included, stops the Connect view's option to
                    // switch to advanced settings.
                    showAdvancedTokenSource.Cancel();

                    if (!testResult.IsCancelled)
                    {
                        if (!this.HandleUntrustedCertificate(testResult))
                        {
                            // Returns without restoring the view or recording an error. Callers
                            // read the flag and put the user back on their form.
                            this.isLastConnectionFailDueToUntrustedCertificate = true;
                            return false;
                        }

                        Notification notification = new Notification
                        {
                            Title = this.localization.Localize("OSM_CannotConnectToServerCaption"),
                            Content = string.Format(this.localization.Localize("OSM_CannotConnectToServerMessage"), testDirection)
                        };

                        if (isKnown)
                        {
                            notification.Content = this.localization.Localize("OSM_ConnectionToKnownServerFailedMessage");
                        }

                        if (!this.isClosed)
                        {
                            // isKnown decides which dialog ShowConnectionErrorDialog queues, the
                            // retry dialog or the help dialog.
                            this.ShowConnectionErrorDialog(testDirection, testResult.Error, isKnown);
                        }
                    }

                    // Unlike an authentication failure, a connection failure sends no analytics
                    // event here.
                    this.HandleConnectViewBack();
                    this.errorEncountered = true;
                    this.lastErrorHost = testMailHostData.MailHost;
                    return false;
                }

                if (testDirection == "incoming")
                {
                    this.capabilities = testResult.Capabilities;
                }

                return true;
            }
            finally
            {
                this.ConnectionTestInProgress = false;
            }
        }

        /// <summary>
        /// Builds and queues the connection failure dialog. Known servers get generic text and a
        /// retry that returns to Welcome. Other servers get a direction-specific message with a
        /// help option.
        /// </summary>
        private void ShowConnectionErrorDialog(string testDirection, string error, bool isKnown)
        {
            string direction = string.Empty;

            // The direction is matched after Trim and ToLower. Example: "Incoming " maps to the
            // incoming-server text. Any other value leaves the direction empty.
            switch (testDirection.Trim().ToLower())
            {
                case "incoming":
                    direction = this.localization.Localize("OSM_IncomingServerDirection");
                    break;
                case "outgoing":
                    direction = this.localization.Localize("OSM_OutgoingServerDirection");
                    break;
            }

            DialogWithCheckConfirmation notification = new DialogWithCheckConfirmation
                                                           {
                                                               Title = this.localization.Localize("OSM_CannotConnectToServerCaption"),
                                                               Content = string.Format(this.localization.Localize("OSM_CannotConnectToServerMessage"), direction),
                                                           };

            if (isKnown)
            {
                notification.Content = this.localization.Localize("OSM_SomethingWentWrong");
            }

            // The queued action does not check isClosed. The caller checks it before calling.
            this.dispatcher.InvokeAsync(() =>
            {
                if (isKnown)
                {
                    this.RetryInteraction.ShowDialog(notification, this.RetryConfirmationCallBack);
                }
                else
                {
                    this.HelpInteraction.ShowDialog(notification, this.HelpConfirmationCallBack);
                }
            });
        }

        /// <summary>
        /// Needs hostData set, because the OAuth view model is built for the matched mail host.
        /// Authorization starts only after the view has switched to OAuth.
        /// </summary>
        private void SetCurrentViewToOAuth()
        {
            this.OAuthViewModel = this.oauthViewModelFactory(
                this.WelcomeViewModel.EmailAddress.ToLowerInvariant(),
                this.hostData.MailHostData);

            this.CurrentView = WizardView.OAuth;
            this.OAuthViewModel.Authorize();
        }

        /// <summary>
        /// A new Standard form is made on each visit, so earlier input is not kept, and it learns
        /// whether the server was matched.
        /// </summary>
        private void SetCurrentViewToStandard()
        {
            this.StandardViewModel = this.standardViewModelFactory(this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
            this.StandardViewModel.IsKnownServer = this.isKnownServer;
            this.CurrentView = WizardView.Standard;
        }

        private void SetCurrentViewToCalendarPassword()
        {
            this.CalendarPasswordViewModel = this.calendarPasswordViewModelFactory(this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
            this.StandardViewModel.IsKnownServer = this.isKnownServer;
            this.CurrentView = WizardView.CalendarClient;
        }

        /// <summary>
        /// Turns the Advanced form into host data for tests and account creation. OAuth is always
        /// off, and MailHost is the part of the form's address after @. An invalid address makes
        /// MailAddress throw FormatException.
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
                           MailHost = new MailAddress(advancedViewModel.EmailAddress).Host
                       };
        }

        /// <summary>
        /// Builds calendar host data from the advanced calendar form's server address, with OAuth
        /// off.
        /// </summary>
        private CalendarHostData GetCalendarHostData(AccountWizardAdvancedCalendarViewModel advancedViewModel)
        {
            return new CalendarHostData
                       {
                           CalendarHost = advancedViewModel.ServerAddress,
                           SupportsOAuth = false
                       };
        }

        /// <summary>
        /// No passwords are set. For OAuth the token is passed separately as the password override.
        /// Without user data there is no display name either.
        /// </summary>
        private EmailPersonalData GetPersonalDataFromOAuth(string emailAddress, AuthUserData userDataResult)
        {
            if (userDataResult == null)
            {
                return new EmailPersonalData
                           {
                               EmailAddress = emailAddress,
                               IncomingUsername = emailAddress,
                               OutgoingUsername = emailAddress
                           };
            }

            // The provider's address replaces the typed one and is used as both login names.
            return new EmailPersonalData
                       {
                           DisplayName = userDataResult.DisplayName,
                           EmailAddress = userDataResult.EmailAddress,
                           IncomingUsername = userDataResult.EmailAddress,
                           OutgoingUsername = userDataResult.EmailAddress
                       };
        }

        /// <summary>
        /// Creates and registers the account, activates it and moves to Finished, then syncs the
        /// folder tree while the Finished view's inbox button is disabled. If another creation is
        /// already running, it returns at once.
        /// </summary>
        private async Task CreateAccount(AccountHostData hostData, AccountPersonalData personalData, OAuthResult authResult = null)
        {
            if (this.createAccountInProgress)
            {
                return;
            }

            this.createAccountInProgress = true;
            try
            {
                // Creates a blank account first, then registers it together with the
                // configurations built from the host and personal data.
                Account account = application.CreateAccount();
                var configurations = this.GetAccountConfigurations(hostData, personalData, authResult);
                application.CreateAccount(account, configurations);

                this.createdAccount = this.application.GetAccount<IMailAccount>(account);
                await application.ActivateAccountAsync(account);

                // Success is recorded before the folder sync. A sync failure is only logged and
                // does not undo the created account.
                this.Successful = true;
                this.CurrentView = WizardView.Finished;
                try
                {
                    this.FinishedViewModel = this.finishedViewModelFactory(
                        this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
                    // Going to the inbox stays disabled until the sync ends. The finally block
                    // enables it again whether or not the sync succeeded.
                    this.FinishedViewModel.CanGoToInbox = false;

                    this.logger.Log(LogType.Info, "AccountWizard - getting folders.");

                    IMailAccount mailAccount = this.application.GetAccount<IMailAccount>(account);
                    if (mailAccount != null)
                    {
                        this.logger.Log(LogType.Info, $"AccountWizard - syncing account {mailAccount.AccountType}...");
                        await mailAccount.SyncFolderTreeAsync();
                        this.logger.Log(LogType.Info, $"AccountWizard - synced account {mailAccount.AccountType}.");
                    }

                    this.logger.Log(LogType.Info, "AccountWizard - folders initialized.");
                }
                catch (Exception ex)
                {
                    this.logger.LogException(ex);
                }
            }
            finally
            {
                // Clearing the guard in finally allows a retry after an exception from creation or
                // activation.
                this.createAccountInProgress = false;
                if (this.FinishedViewModel != null)
                {
                    this.FinishedViewModel.CanGoToInbox = true;
                }
            }
        }

        /// <summary>
        /// Builds the per-type configuration map. Only a Mail entry is ever added, and only when
        /// both mail host data and mail personal data exist; otherwise the map is empty. Calendar
        /// data is not read.
        /// </summary>
        private Dictionary<AccountType, IAccountConfigurationContext> GetAccountConfigurations(AccountHostData hostData, AccountPersonalData personalData, OAuthResult authResult)
        {
            var result = new Dictionary<AccountType, IAccountConfigurationContext>();
            var context = new CreateAccountContext { OAuthResult = authResult };

            if (hostData.MailHostData != null && personalData.MailPersonalData != null)
            {
                var mailConfiguration = new CreateMailAccountContext(context)
                {
                    MailHostData = hostData.MailHostData,
                    MailAddress = personalData.MailPersonalData.EmailAddress,
                    DisplayName = personalData.MailPersonalData.DisplayName,
                    IncomingUsername = personalData.MailPersonalData.IncomingUsername,
                    IncomingPassword = personalData.MailPersonalData.IncomingPassword,
                    OutgoingUsername = personalData.MailPersonalData.OutgoingUsername,
                    OutgoingPassword = personalData.MailPersonalData.OutgoingPassword,
                    ExcludedCertificatesPermanent = this.excludedCertificatesPermanent,
                    ExcludedCertificatesSession = this.excludedCertificatesSession,
                };

                result.Add(AccountType.Mail, mailConfiguration);
            }

            return result;
        }

        /// <summary>
        /// Shows a notification whose text key depends on the operation name, unless the wizard is
        /// closed.
        /// </summary>
        private void HandleException(Exception exception, string operation)
        {
            Notification notification = new Notification
                                            {
                                                Title = this.localization.Localize("OSM_ErrorDialogCaption"),
                                                Content = this.localization.Localize(this.GetErrorKey(operation, exception))
                                            };

            if (!this.isClosed)
            {
                this.NotificationDialogInteraction.ShowDialog(notification);
            }
        }

        /// <summary>
        /// "SyncFolders" maps to the initial sync error text. Any other operation gets the error
        /// caption key as its text.
        /// </summary>
        private string GetErrorKey(string operation, Exception exception)
        {
            switch (operation)
            {
                case "SyncFolders":
                    return "OSM_InitialSyncFoldersErrorMessage";
                default:
                    return "OSM_ErrorDialogCaption";
            }
        }

        /// <summary>
        /// Example: 3600 gives a UTC time one hour after the call.
        /// </summary>
        private DateTime GetExpireDateTime(int seconds)
        {
            return DateTime.UtcNow.AddSeconds(seconds);
        }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.Unknown;
        }

        /// <summary>
        /// Depends on the declared order of WizardView. Back is enabled for any view declared after
        /// Welcome except Finished.
        /// </summary>
        private bool BackCanExecute(object param)
        {
            return this.CurrentView > WizardView.Welcome && this.CurrentView != WizardView.Finished;
        }

        /// <summary>
        /// First lets the current child view model handle Back. Then it either cancels a running
        /// test or moves to the previous page according to the current view. A true parameter means
        /// a full restart on Welcome with the address cleared.
        /// </summary>
        private void BackExecuted(object param)
        {
            IAccountViewModel currentViewModel = this.GetViewModel(this.CurrentView);
            currentViewModel?.Back();

            // if test is in progress cancel it and go back to previous view
            if (this.AuthenticationTestInProgress || this.ConnectionTestInProgress)
            {
                this.ConnectionTestInProgress = false;
                this.AuthenticationTestInProgress = false;
                this.tokenSource?.Cancel();
                return;
            }

            switch (this.CurrentView)
            {
                case WizardView.Connect:
                    this.tokenSource?.Cancel();
                    break;
                case WizardView.Standard:
                    // Standard goes back to the Chooser when one was created on this attempt, and
                    // to Welcome otherwise.
                    this.CurrentView = this.ChooserViewModel != null ? WizardView.Chooser : WizardView.Welcome;

                    if (param != null && (bool)param)
                    {
                        this.CurrentView = WizardView.Welcome;
                    }

                    break;
                case WizardView.OAuth:
                    this.CurrentView = this.ChooserViewModel != null ? WizardView.Chooser : WizardView.Welcome;
                    break;
                case WizardView.Chooser:
                    this.CurrentView = WizardView.Welcome;
                    break;
                case WizardView.Advanced:
                    // An Advanced form with no display name was opened from Welcome, and one with
                    // a name came from Standard. The form is dropped, so the next visit builds a
                    // new one.
                    if (string.IsNullOrEmpty(this.AdvancedViewModel.DisplayName))
                    {
                        this.CurrentView = WizardView.Welcome;
                    }
                    else
                    {
                        this.CurrentView = WizardView.Standard;
                    }

                    this.AdvancedViewModel = null;
                    break;
                case WizardView.AdvancedCalendar:
                    this.CurrentView = WizardView.Advanced;
                    break;
                case WizardView.OneLastStep:
                    this.CurrentView = WizardView.Advanced;
                    break;
                case WizardView.CalendarClient:
                    this.CurrentView = WizardView.Standard;
                    break;
            }

            // Returning to Welcome drops the Chooser and Standard forms, so the next attempt
            // builds them again from the address.
            if (this.CurrentView == WizardView.Welcome)
            {
                this.ChooserViewModel = null;
                this.StandardViewModel = null;

                if (param != null && (bool)param)
                {
                    this.WelcomeViewModel.EmailAddress = string.Empty;
                    this.WelcomeViewModel.ResetValidation();
                }
            }
        }

        private IAccountViewModel GetCurrentViewModel()
        {
            return this.GetViewModel(this.CurrentView);
        }

        /// <summary>
        /// Chooser, Finished and any other view without a case give null, so Back has no child view
        /// model to notify there.
        /// </summary>
        private IAccountViewModel GetViewModel(WizardView wizardView)
        {
            switch (wizardView)
            {
                case WizardView.Advanced:
                    return this.AdvancedViewModel;
                case WizardView.AdvancedCalendar:
                    return this.AdvancedCalendarViewModel;
                case WizardView.OAuth:
                    return this.OAuthViewModel;
                case WizardView.Standard:
                    return this.StandardViewModel;
                case WizardView.Welcome:
                    return this.WelcomeViewModel;
                case WizardView.Connect:
                    return this.ConnectViewModel;
                case WizardView.OneLastStep:
                    return this.OneLastStepViewModel;
                case WizardView.CalendarClient:
                    return this.CalendarPasswordViewModel;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The host of the created account goes into the event, which is split by whether the
        /// wizard was opened from settings. Any exception is swallowed, including
        /// ArgumentNullException from MailAddress when no account was created.
        /// </summary>
        private void SendWizardCompletedAnalyticsEvent()
        {
            try
            {
                MailAddress accountAddress = new MailAddress(this.createdAccount?.MailAddress);
                if (!this.RunBySettings)
                {
                    MSAnalytics.TrackEvent(
                        "Account Wizard Completed (First Account)",
                        "GalreRex Mail - Account Wizard",
                        new Dictionary<Dimension, string> { { Dimension.Dimension9, accountAddress.Host } });
                }
                else
                {
                    MSAnalytics.TrackEvent(
                        "Account Wizard Completed (Change Account)",
                        "GalreRex Mail - Account Wizard",
                        new Dictionary<Dimension, string> { { Dimension.Dimension9, accountAddress.Host } });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends Failed, with the last failing host as a dimension, when an error occurred, and
        /// Cancelled with no dimensions otherwise. Each is split by whether settings opened the
        /// wizard, and exceptions are swallowed.
        /// </summary>
        private void SendWizardManuallyClosedAnalyticsEvent()
        {
            try
            {
                string analyticEvent;
                Dictionary<Dimension, string> dimensions = new Dictionary<Dimension, string>();

                if (this.errorEncountered)
                {
                    analyticEvent = this.RunBySettings
                                        ? "Account Wizard Failed (Change Account)"
                                        : "Account Wizard Failed (First Account)";

                    dimensions.Add(Dimension.Dimension9, this.lastErrorHost);
                }
                else
                {
                    analyticEvent = this.RunBySettings
                                        ? "Account Wizard Cancelled (Change Account)"
                                        : "Account Wizard Cancelled (First Account)";
                }

                MSAnalytics.TrackEvent(analyticEvent, "GalreRex Mail - Account Wizard", dimensions);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A new Chooser is made on each visit. BackExecuted reads whether one exists to decide
        /// where Back from Standard or OAuth leads.
        /// </summary>
        private void GoToChooserView()
        {
            this.ChooserViewModel = this.chooserViewModelFactory(this.WelcomeViewModel.EmailAddress.ToLowerInvariant());
            this.CurrentView = WizardView.Chooser;
        }

        protected void GoToWellcomeView()
        {
            this.CurrentView = WizardView.Welcome;
        }

        /// <summary>
        /// The messenger needs a void handler, so this async void method awaits HandleStep. Any
        /// exception from a step is not returned to the sender of the message.
        /// </summary>
        private async void DoHandleStep(AccountWizardChangeStepRequest step)
        {
            await this.HandleStep(step);
        }
    }
}
