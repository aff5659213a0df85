/*
 * First page of the account wizard. It takes an email address and validates it as required, well
 * formed and not already configured. On Next it fills the shared context with host data, a
 * connection-settings provider and default settings. Unless manual setup or OAuth applies, it then
 * runs auto-configuration, with dialogs for untrusted certificates and connection failures,
 * repeating while the user picks Retry. While auto-configuration runs, a timer offers manual setup
 * after five seconds. ManualSetupCommand cancels the running connection test through a token
 * source that exists only during GetConfigurationAsync, then moves on with IsManualSetup set.
 */
using QuareFen;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.DataTransfer;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class WelcomePage : AccountPageViewModel, IDisposable
    {
        private readonly AccountWizardContext context;
        private readonly IAutoConfiguration autoConfiguration;
        private readonly IExceptionHelper exceptionHelper;
        private readonly ILocalizationService localizationService;
        private readonly IApplication application;
        /// <summary>
        /// Non-null only while GetConfigurationAsync is running; ExecuteManualSetup cancels the
        /// test through it.
        /// </summary>
        private CancellationTokenSource connectionTesterTokenSource;
        protected readonly IAccountHostDataProvider accountHostDataProvider;
        private readonly Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory;
        private readonly IServerProviderTypeService serverProviderTypeService;
        /// <summary>
        /// A new source replaces this one each time the timer starts, and cancelling it stops a
        /// pending five-second wait.
        /// </summary>
        private CancellationTokenSource allowManualSetupCts = new CancellationTokenSource();
        private bool disposedValue;

        public WelcomePage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            IAutoConfiguration autoConfiguration,
            IExceptionHelper exceptionHelper,
            ILocalizationService localizationService,
            IApplication application,
            IAccountHostDataProvider accountHostDataProvider,
            Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory,
            IServerProviderTypeService serverProviderTypeService,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.context = context;
            this.autoConfiguration = autoConfiguration;
            this.exceptionHelper = exceptionHelper;
            this.localizationService = localizationService;
            this.application = application;
            this.accountHostDataProvider = accountHostDataProvider;
            this.accountWizardConnectionProviderFactory = accountWizardConnectionProviderFactory;
            this.serverProviderTypeService = serverProviderTypeService;

            // The manual setup task is handed to Forget instead of being awaited, because the
            // command action is synchronous.
            ManualSetupCommand = new DelegateCommand(() => ExecuteManualSetup().Forget(ErrorHandler.DoNothing));

            // Don't run validation when loading the page
            // because it uses the security types from the partial page view models for connectivity testing and
            // they need to be initialized first to run correct validation
            RunValidation = false;

            // The rule is keyed by the property name, so EmailAddress changes are checked by
            // ValidateEmail.
            ValidationRules[nameof(EmailAddress)] = ValidateEmail;
        }

        public ICommand ManualSetupCommand { get; }

        /// <summary>
        /// Checks if this email address is already added before.
        /// </summary>
        private bool IsEmailNew(string emailAddress)
        {
            // True only when application is set and no existing address matches, ignoring case. If
            // application is null, null == false evaluates to false, so the address counts as
            // already added.
            return application?.GetAllEmailAddresses().Any(ma => ma.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase)) == false;
        }

        private IEnumerable<ValidationResult> ValidateEmail(object value)
        {
            // A null or empty value gives FieldRequired. The format is checked before duplicates,
            // so at most one error is produced; for example, a malformed address never reaches the
            // duplicate lookup.
            if (value is string emailAddress && !string.IsNullOrEmpty(emailAddress))
            {
                if (!MailValidation.IsValidEmailAddress(emailAddress))
                {
                    yield return localizationService.CreateValidationError("InvalidEmail");
                }
                else if (!IsEmailNew(emailAddress))
                {
                    yield return localizationService.CreateValidationError("OSM_MailAlreadyAdded");
                }
            }
            else
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        private string emailAddress;
        public string EmailAddress
        {
            get => emailAddress;
            set => ValidateAndSet(ref emailAddress, value);
        }

        private bool allowManualSetup;
        public bool AllowManualSetup
        {
            get => allowManualSetup;
            private set => SetProperty(ref allowManualSetup, value);
        }

        private async Task EnableManualSetupAfterTimeout()
        {
            try
            {
                // The earlier wait is cancelled first, so only the most recent start can turn
                // manual setup on.
                allowManualSetupCts.Cancel();
                allowManualSetupCts = new CancellationTokenSource();
                AllowManualSetup = false;
                await Task.Delay(5000, allowManualSetupCts.Token);
                // After five seconds, manual setup is offered only if auto-configuration is still
                // running and this wait was not cancelled.
                if (AutoConfigurationInProgress)
                {
                    if (!allowManualSetupCts.Token.IsCancellationRequested)
                    {
                        AllowManualSetup = true;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //canceled => do nothing
            }
        }

        private bool autoConfigurationInProgress;
        public bool AutoConfigurationInProgress
        {
            get => autoConfigurationInProgress;
            set
            {
                // Acts only on an actual change. True starts the timer; false cancels any pending
                // wait and hides manual setup at once.
                if (SetProperty(ref autoConfigurationInProgress, value))
                {
                    if (autoConfigurationInProgress)
                    {
                        EnableManualSetupAfterTimeout().Forget(logger);
                    }
                    else
                    {
                        allowManualSetupCts.Cancel();
                        AllowManualSetup = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user selected Advanced setup(true) or OK(false) to continue.
        /// </summary>
        public bool IsManualSetup { get; set; }

        private Task ExecuteManualSetup()
        {
            // use the manual setup flow, no need for settings
            IsManualSetup = true;
            //cancel the connection tester if still running
            connectionTesterTokenSource?.Cancel();
            return Next();
        }

        protected override Task NextExecuted()
        {
            // Next always takes the auto-configuration path, even after an earlier manual-setup
            // attempt set the flag.
            IsManualSetup = false;
            return base.NextExecuted();
        }

        /// <summary>
        /// Returns a cancelled result when the provider is cancelled. When
        /// GetConnectableSettingsAsync returns null, the caller does nothing further.
        /// </summary>
        private async Task<AccountWizardMailConfiguration> GetConfigurationAsync(AccountWizardContext context)
        {
            // This default is returned only on the cancellation path, where its result is replaced
            // by a cancelled one. Other exceptions propagate to the caller.
            AccountWizardMailConfiguration configuration = new AccountWizardMailConfiguration()
            {
                ConnectionResult = ConnectionTestResult.CreateFailed("", null)
            };

            // Any earlier source is disposed before the new one is created for this run.
            connectionTesterTokenSource?.Dispose();
            connectionTesterTokenSource = new CancellationTokenSource();

            try
            {
                // Setting this to true starts the manual-setup timer.
                AutoConfigurationInProgress = true;
                configuration = await context.ConnectionSettingsProvider.GetConnectableSettingsAsync(connectionTesterTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                logger.Log(LogType.Event, "AccountWizardViewModel: AutoConfiguration cancelled.");
                configuration.ConnectionResult = ConnectionTestResult.CreateCancelled();
            }
            finally
            {
                // Clearing the flag cancels the manual-setup timer. Nulling the source afterwards
                // makes a later ExecuteManualSetup cancel nothing.
                AutoConfigurationInProgress = false;
                connectionTesterTokenSource?.Dispose();
                connectionTesterTokenSource = null;
            }

            return configuration;
        }

        /// <summary>
        /// Returns whether the wizard may advance. The result is false when auto-configuration was
        /// cancelled, returned no configuration, or hit a failure the user did not resolve.
        /// </summary>
        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            bool canTransition = true;

            // reset mail settings
            context.MailPersonalData.DisplayName = null;
            context.MailPersonalData.Credentials = null;
            context.CalendarPersonalData.Password = null;
            context.CalendarPersonalData.RequiresExplicitCredentials = false;
            context.CalendarPersonalData.CalendarAuthenticationSuccessful = false;
            context.MailPersonalData.EmailAddress = EmailAddress;

            var hostData = accountHostDataProvider.GetHostDataMatch(EmailAddress);
            context.ContactsHostData = accountHostDataProvider.GetContactsHostDataMatch(EmailAddress);
            // If the host data has no mail entry, the factory receives a null settings pair.
            context.ConnectionSettingsProvider = accountWizardConnectionProviderFactory(
                    new EmailAddress(EmailAddress), hostData.MailHostData?.ToPair());
            // Starts as "a host data match exists"; a successful test later sets it from the
            // result.
            context.IsKnownServer = hostData.MailHostData != null;
            context.MailSettings = new MailConnectionSettingsPair(
                context.ConnectionSettingsProvider.DefaultIncomingSettings,
                context.ConnectionSettingsProvider.DefaultOutgoingSettings);
            context.CalendarHostData = hostData.CalendarHostData;
            context.IsOAuth = hostData.SupportsOAuth;
            context.MailPersonalData.EmailAddress = EmailAddress;
            context.CalendarPersonalData.UserName = EmailAddress;
            context.ContactsUsername = EmailAddress;
            context.ManualSetup = IsManualSetup;
            context.ServerProviderType = serverProviderTypeService.GetServerProviderType(EmailAddress);

            // Manual setup and OAuth skip testing and move on at once with the default settings
            // above.
            if (!IsManualSetup && !context.IsOAuth)
            {
                try
                {
                    // Stays false unless a branch below sets it, so a cancelled run or a null
                    // configuration keeps the user on this page.
                    canTransition = false;
                    var excludedCertificates = context.ExcludedCertificates.ToList();
                    context.Analytics.AutoConfiguration = AutoConfigurationAnalytics.Started;
                    bool reconnect = false;
                    // The loop repeats only when the user picks Retry after a failure on a known
                    // server.
                    do
                    {
                        reconnect = false;
                        var mailConfiguration = await GetConfigurationAsync(context);

                        if (mailConfiguration != null)
                        {
                            ConnectionTestResult result = mailConfiguration.ConnectionResult;
                            if (!result.IsCanceled)
                            {
                                if (result.IsUntrustedCertificate)
                                {
                                    context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundConnectableRecords;
                                    // Answering Yes lets the wizard advance with the certificate
                                    // excluded. context.MailSettings keeps the defaults set above,
                                    // because this configuration's settings are stored only in the
                                    // success branch.
                                    canTransition = await HandleCertificateErrorAsync(context, result);
                                }
                                else if (!result.IsSuccessful)
                                {
                                    // On a known server the dialog offers Retry, manual setup or
                                    // cancel, and cancel leaves canTransition false. On an unknown
                                    // server the failure does not block the transition.
                                    if (context.IsKnownServer)
                                    {
                                        canTransition = false;
                                        var handlingDialogResult = await HandleMailAutoConfigurationConnectionErrorAsync(context, result);
                                        if (handlingDialogResult == Dialogs.WizardManualSetupRetryDialogResult.Retry)
                                        {
                                            reconnect = true;
                                        }
                                        else if (handlingDialogResult == Dialogs.WizardManualSetupRetryDialogResult.ManualSetup)
                                        {
                                            context.ManualSetup = true;
                                            canTransition = true;
                                        }
                                    }
                                    else
                                    {
                                        canTransition = true;
                                    }
                                }
                                else
                                {
                                    context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundConnectableRecords;
                                    canTransition = true;
                                    context.MailSettings = new MailConnectionSettingsPair(mailConfiguration.IncomingSettings, mailConfiguration.OutgoingSettings);
                                    // Always true here, because this branch runs only on success.
                                    context.IsKnownServer = result.IsSuccessful;
                                }
                            }
                            else
                            {
                                // A cancelled run records the cancellation and leaves
                                // canTransition false.
                                context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.Cancelled;
                            }
                        }
                    } while (reconnect);
                }
                catch (Exception e)
                {
                    // Any exception is flagged in analytics and logged, and canTransition keeps
                    // its last value, which is false unless a branch already set it.
                    context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FailedToExecute;
                    logger.LogException(e);
                }
            }

            return canTransition;
        }

        /// <summary>
        /// This is the first page, so Back is never enabled.
        /// </summary>
        protected override bool CanGoBack() => false;

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing. Only the connection-test
            // source is disposed here.
            if (!disposedValue)
            {
                if (disposing)
                {
                    connectionTesterTokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
