/*
 * Runs the first page of the account wizard: it takes an email address, checks that it is well
 * formed and not already among the application's addresses, and on Next fills the shared
 * AccountWizardContext from host data and from a connection-settings provider built by the
 * injected factory. OnTransitioningToNextPageAsync must assign context.ConnectionSettingsProvider
 * before it calls GetConfigurationAsync, because that method reads the provider to discover
 * connectable settings. Discovery is skipped for hosts whose data overrides auto-configuration,
 * for manual setup and for OAuth accounts. The autoConfigurationTokenSource field is shared by
 * GetConfigurationAsync, the CancelAutoConfiguration command and Dispose, so the command can stop
 * a discovery run that is being awaited.
 */
using OfficeSuite.Framework;
using QuareFen.Localization.Resources;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using QuareFen.Threading.Tasks;
using EmailAddress = OfficeSuite.Mail.AutoConfiguration.EmailAddress;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

public class WelcomePage : AccountPageViewModel, IDisposable
{
    private readonly AccountWizardContext context;
    private readonly IAutoConfiguration autoConfiguration;
    private readonly IExceptionHelper exceptionHelper;
    private readonly ILocalizationService localizationService;
    private readonly IApplication application;
    /// <summary>
    /// Set only while GetConfigurationAsync runs and null before and after, so the cancel command
    /// does nothing when no discovery is active.
    /// </summary>
    private CancellationTokenSource? autoConfigurationTokenSource;
    protected readonly IAccountHostDataProvider accountHostDataProvider;
    private readonly Func<EmailAddress, MailConnectionSettingsPair?, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory;
    private readonly IServerProviderTypeService serverProviderTypeService;
    private bool disposedValue;

    public WelcomePage(IWizardPageRouter<AccountWizardPage> router,
        AccountWizardContext context,
        ILogger logger,
        IAutoConfiguration autoConfiguration,
        IExceptionHelper exceptionHelper,
        ILocalizationService localizationService,
        IApplication application,
        IAccountHostDataProvider accountHostDataProvider,
        Func<EmailAddress, MailConnectionSettingsPair?, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory,
        IServerProviderTypeService serverProviderTypeService,
        ILocalizationService localization,
        OfficeSuite.Organizer.Common.Interfaces.IDispatcher dispatcher,
        IHelpService helpService) : base(router, context, logger, localization, dispatcher, helpService)
    {
        this.context = context;
        this.autoConfiguration = autoConfiguration;
        this.exceptionHelper = exceptionHelper;
        this.localizationService = localizationService;
        this.application = application;

        this.accountHostDataProvider = accountHostDataProvider;
        this.accountWizardConnectionProviderFactory = accountWizardConnectionProviderFactory;
        this.serverProviderTypeService = serverProviderTypeService;

        RunValidation = false;

        ValidationRules[nameof(EmailAddress)] = ValidateEmail;

        // Cancels the discovery run in progress, if any; GetConfigurationAsync then returns a
        // configuration whose result is marked cancelled.
        CancelAutoConfiguration = new DelegateCommand(() =>
        {
            autoConfigurationTokenSource?.Cancel();
        });
    }

    public ICommand CancelAutoConfiguration { get; }

    private bool IsEmailNew(string emailAddress)
    {
        bool? result = application?.GetAllEmailAddresses().Any(ma => ma.Equals(emailAddress, StringComparison.InvariantCultureIgnoreCase));

        // Only a lookup that ran and found no match gives true; a null result counts as not new.
        return result == false;
    }

    /// <summary>
    /// Yields at most one result: a null, empty or non-string value asks for an address, a
    /// malformed one is reported as invalid, and only a well-formed address is checked against
    /// existing accounts.
    /// </summary>
    private IEnumerable<ValidationResult> ValidateEmail(object value)
    {
        if (value is string emailAddress && !string.IsNullOrEmpty(emailAddress))
        {
            if (!MailValidation.IsValidEmailAddress(emailAddress))
            {
                yield return new ValidationResult(SharedStrings.InvalidEmail);
            }
            else if (!IsEmailNew(emailAddress))
            {
                yield return new ValidationResult(OfficeStrings.OSM_MailAlreadyAdded);
            }
        }
        else
        {
            yield return new ValidationResult(OfficeStrings.OSM_Wizard_EnterValidEmailAddress);
        }
    }

    private string? emailAddress;

    public string? EmailAddress
    {
        get => emailAddress;
        set => ValidateAndSet(ref emailAddress, value);
    }

    private bool manualSetup;

    public bool ManualSetup
    {
        get => manualSetup;
        set => SetProperty(ref manualSetup, value);
    }

    bool autoConfigurationInProgress;

    public bool AutoConfigurationInProgress
    {
        get => autoConfigurationInProgress;
        set => SetProperty(ref autoConfigurationInProgress, value);
    }

    protected override Task NextExecuted()
    {
        return base.NextExecuted();
    }

    /// <summary>
    /// Returns a failed result with an empty message unless discovery finishes without
    /// cancellation, in which case the provider's own configuration is returned.
    /// </summary>
    private async Task<AccountWizardMailConfiguration> GetConfigurationAsync(AccountWizardContext context)
    {
#pragma warning disable CS0612 // Type or member is obsolete
        AccountWizardMailConfiguration accountWizardMailConfiguration = new()
        {
            ConnectionResult = ConnectionTestResult.CreateFailed("")
        };
#pragma warning restore CS0612 // Type or member is obsolete

        // Replaces any earlier source so each run gets a fresh, uncancelled token.
        autoConfigurationTokenSource?.Dispose();
        autoConfigurationTokenSource = new();

        try
        {
            AutoConfigurationInProgress = true;
            // Started before the wait below and given the same token, so the provider can observe
            // the cancellation too.
            var autoConfigTask = context.ConnectionSettingsProvider.GetConnectableSettingsAsync(autoConfigurationTokenSource.Token);
            using (var cancelTokenSource = new CancellationTokenTaskSource(autoConfigurationTokenSource.Token))
            {
                // The wait ends when either discovery completes or the token is cancelled by the
                // command.
                await Task.WhenAny(autoConfigTask, cancelTokenSource.Task);
            }
            // Marks the default result as cancelled before the throw below, so the caught
            // cancellation still returns a configuration that reports Cancelled.
            if (autoConfigurationTokenSource.IsCancellationRequested)
            {
                accountWizardMailConfiguration.ConnectionResult = ConnectionTestResult.CreateCancelled();
            }
            autoConfigurationTokenSource.Token.ThrowIfCancellationRequested();

            // Discovery has completed by this point; awaiting it yields its configuration or
            // rethrows its exception, and exceptions other than OperationCanceledException reach
            // the caller after the finally block runs.
            accountWizardMailConfiguration = await autoConfigTask;
        }
        catch (OperationCanceledException)
        {
            // Also reached when the provider's task itself throws OperationCanceledException
            // without a cancel request, leaving the failed default with its empty message.
            logger.LogInfo("AccountWizardViewModel: AutoConfiguration cancelled.");
        }
        finally
        {
            // Cleared on every exit so the cancel command has nothing to cancel once the run ends.
            AutoConfigurationInProgress = false;
            autoConfigurationTokenSource?.Dispose();
            autoConfigurationTokenSource = null;
        }

        return accountWizardMailConfiguration;
    }

    /// <summary>
    /// Returns whether the wizard may move on; it is true unless the discovery loop below ends
    /// without a positive outcome.
    /// </summary>
    protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
    {
        bool result = true;

        // Reset the following fields as they are only used in specific wizard scenarios x (likely performed by the user)
        context.MailPersonalData.DisplayName = null;
        context.MailPersonalData.Credentials = null;
        context.CalendarPersonalData.Password = null;
        context.CalendarPersonalData.RequiresExplicitCredentials = false;
        context.CalendarPersonalData.CalendarAuthenticationSuccessful = false;

        context.MailPersonalData.EmailAddress = EmailAddress;

        // The null-forgiving operator here and below assumes EmailAddress holds the validated
        // address.
        AccountHostData hdp = accountHostDataProvider.GetHostDataMatch(EmailAddress!);

        context.ContactsHostData = accountHostDataProvider.GetContactsHostDataMatch(EmailAddress!);

        // Without a mail host entry the factory receives null for the settings pair.
        context.ConnectionSettingsProvider = accountWizardConnectionProviderFactory(new EmailAddress(EmailAddress!), hdp.MailHostData?.ToPair());

        // Provisional; a successful discovery below sets it again from the connection result.
        context.IsKnownServer = hdp.MailHostData is not null; //this may be driven by assistant instead of host provider

        // Provider defaults, kept unless discovery succeeds and replaces them.
        context.MailSettings = new MailConnectionSettingsPair(
            context.ConnectionSettingsProvider.DefaultIncomingSettings,
            context.ConnectionSettingsProvider.DefaultOutgoingSettings);

        context.CalendarHostData = hdp.CalendarHostData;
        context.IsOAuth = hdp.SupportsOAuth;
        context.MailPersonalData.EmailAddress = EmailAddress!;
        context.CalendarPersonalData.UserName = EmailAddress!;
        context.ContactsUsername = EmailAddress!;
        context.ManualSetup = ManualSetup;
        context.ServerProviderType = serverProviderTypeService.GetServerProviderType(EmailAddress!);

        // Static-list hosts skip discovery entirely and keep the defaults from the provider; only
        // an Exchange entry changes the provider type.
        if (hdp.MailHostData?.Priority == MailHostsDataPriority.OverridesAutoConfiguration)
        {
            if (hdp.MailHostData.AccountType == MailAccountType.Exchange)
            {
                context.ServerProviderType = ServerProviderType.OnPremiseExchange;
            }
        }
        else if (!ManualSetup && context.IsOAuth == false)
        {
            try
            {
                // From here a branch below must set result to true; a cancel, a null configuration
                // or a dialog answer other than Retry or ManualSetup leaves it false.
                result = false;

                // Plain assignment resets the analytics flags for this attempt; later outcomes are
                // OR-ed in.
                context.Analytics.AutoConfiguration = AutoConfigurationAnalytics.Started;

                bool retryConfiguration;
                do
                {
                    retryConfiguration = false;

                    var accountWizardMailConfiguration = await GetConfigurationAsync(context);

                    if (accountWizardMailConfiguration is null)
                    {
                        // continue jumps to the while test, where retryConfiguration is still
                        // false, so the loop ends with result false.
                        continue;
                    }

#pragma warning disable CS0612 // Type or member is obsolete
                    if (accountWizardMailConfiguration.ConnectionResult.IsCanceled)
                    {

                        context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.Cancelled;
                    }
                    else if (accountWizardMailConfiguration.ConnectionResult.IsUntrustedCertificate)
                    {
                        context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundConnectableRecords;
                        // The certificate handler alone decides whether the wizard proceeds.
                        result = await HandleCertificateErrorAsync(context, accountWizardMailConfiguration.ConnectionResult);
                    }
                    else if (!accountWizardMailConfiguration.ConnectionResult.IsSuccessful)
                    {
                        // Only known servers get the retry or manual-setup dialog; for unknown
                        // ones the failure is accepted and result becomes true with the provider
                        // defaults still in context.MailSettings.
                        if (context.IsKnownServer)
                        {
                            result = false;
                            var r = await HandleMailAutoConfigurationConnectionErrorAsync(context, accountWizardMailConfiguration.ConnectionResult);

                            if (r == WizardManualSetupRetryDialogResult.Retry)
                            {
                                retryConfiguration = true;
                            }
                            else if (r == WizardManualSetupRetryDialogResult.ManualSetup)
                            {
                                context.ManualSetup = true;
                                result = true;
                            }

                            // Recorded only for the final answer, so a run of several retries adds
                            // the flag once.
                            if (r != WizardManualSetupRetryDialogResult.Retry)
                            {
                                context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FailedToFindRecords;
                            }
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundConnectableRecords;
                        result = true;
                        context.MailSettings = new(accountWizardMailConfiguration.IncomingSettings, accountWizardMailConfiguration.OutgoingSettings);
                        // Always true in this branch, since the connection result was successful.
                        context.IsKnownServer = accountWizardMailConfiguration.ConnectionResult.IsSuccessful;
                        if (accountWizardMailConfiguration.IncomingSettings.ServerSettings.ServerType == ServerType.Exchange)
                        {
                            bool isOAuth = accountWizardMailConfiguration.IncomingSettings.SupportsOAuth;
                            // Exchange with OAuth support counts as Exchange Online, and without
                            // it as on-premise Exchange.
                            context.ServerProviderType = isOAuth ? ServerProviderType.ExchangeOnline : ServerProviderType.OnPremiseExchange;
                            context.IsOAuth = accountWizardMailConfiguration.IncomingSettings.SupportsOAuth;
                        }
                    }
#pragma warning restore CS0612 // Type or member is obsolete
                } while (retryConfiguration == true);
            }
            catch (Exception ex)
            {
                // Any failure during discovery or the dialogs lands here; result keeps the value
                // it had when the exception was thrown, which is false unless the success branch
                // had already set it.
                context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FailedToExecute;
                logger.LogError(ex);
            }
        }

        return result;
    }

    /// <summary>
    /// First page of the wizard, so going back is never offered.
    /// </summary>
    protected override bool CanGoBack() => false;

    protected virtual void Dispose(bool disposing)
    {
        // Makes a second call do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                // Releases the source only while a discovery run is active, since it is null
                // otherwise; the run is not cancelled first.
                autoConfigurationTokenSource?.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }
}
