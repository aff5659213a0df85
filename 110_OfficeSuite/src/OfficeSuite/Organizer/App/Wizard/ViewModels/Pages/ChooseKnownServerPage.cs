/*
 * View models for four pages of an account setup wizard, each reading and writing the shared
 * AccountWizardContext that carries choices from page to page. ChooseKnownServerPage records the
 * provider the user picked and looks up stored host data for that provider's domain, or switches
 * to manual setup for a custom choice. DisplayNameOnlyPage asks only for a display name, and
 * ManualSetupPage fills incoming and outgoing server fields from the context's mail settings.
 * OAuthSetupPage runs an authorize-then-test loop as soon as it is shown, then moves forward or
 * back by itself. Each page hooks the same base steps: PageShownAsync on arrival,
 * OnTransitioningToNextPageAsync with a bool result before moving forward, and
 * OnTransitioningToPreviousPage when going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.AutoConfiguration.Data;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    /// <summary>
    /// Page where the user picks a known mail provider; the choice both selects and advances, and
    /// the forward transition fills the context with whatever host data exists for that provider.
    /// </summary>
    public class ChooseKnownServerPage : AccountPageViewModel
    {
        /// <summary>
        /// Resolves full host data from an email address and contacts host data from a bare domain;
        /// both lookups may return null.
        /// </summary>
        protected readonly IAccountHostDataProvider accountHostDataProvider;
        private readonly IServerProviderTypeService serverProviderTypeService;
        /// <summary>
        /// Builds the connection settings provider placed in the context; it is called only when
        /// host data for the provider's domain is found.
        /// </summary>
        private readonly Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory;

        public ChooseKnownServerPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService,
            IAccountHostDataProvider accountHostDataProvider,
            IServerProviderTypeService serverProviderTypeService,
            Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.accountHostDataProvider = accountHostDataProvider;
            this.serverProviderTypeService = serverProviderTypeService;
            this.accountWizardConnectionProviderFactory = accountWizardConnectionProviderFactory;
            // The command parameter is a nullable provider type. The task from OnProviderSelected
            // is not awaited but handed to Forget together with the logger, so the command returns
            // at once.
            ProviderSelectedCommand = new DelegateCommand<ServerProviderType?>(x => OnProviderSelected(x).Forget(logger));
        }

        public System.Windows.Input.ICommand ProviderSelectedCommand { get; }

        /// <summary>
        /// Holds the last choice until the forward transition copies it into the context.
        /// </summary>
        private ServerProviderType ServerProviderType { get; set; }

        /// <summary>
        /// A null argument makes Value throw InvalidOperationException before Next is reached, so
        /// nothing is stored and the wizard does not advance.
        /// </summary>
        public Task OnProviderSelected(ServerProviderType? accountProvider)
        {
            ServerProviderType = accountProvider.Value;
            return Next();
        }

        /// <summary>
        /// Mail, calendar and contacts settings are cleared first, so a user who goes back and
        /// picks another provider does not carry over settings from the earlier choice.
        /// </summary>
        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            context.ServerProviderType = ServerProviderType;
            context.MailSettings = null;
            context.CalendarHostData = null;
            context.ContactsHostData = null;
            context.IsServerManuallySelected = true;

            // A custom provider only turns on ManualSetup; no lookup runs and all three settings
            // stay null.
            if (ServerProviderType == ServerProviderType.Custom)
            {
                context.ManualSetup = true;
            }
            else
            {
                // A null domain skips every lookup, leaving the settings cleared above as null.
                var domain = serverProviderTypeService.GetDomainByServerProviderType(ServerProviderType);

                if (domain != null)
                {
                    var email = "hostdata@" + domain;
                    var hostData = accountHostDataProvider.GetHostDataMatch(email);
                    if (hostData != null)
                    {
                        // On a match, mail settings and calendar host data come from the same
                        // record, and a connection settings provider is built for the built
                        // address.
                        context.MailSettings = hostData.MailHostData.ToPair();
                        context.CalendarHostData = hostData.CalendarHostData;
                        context.ConnectionSettingsProvider = accountWizardConnectionProviderFactory(new EmailAddress(email), hostData.MailHostData?.ToPair());
                    }
                    // Contacts host data is looked up by domain whether or not the mail lookup
                    // matched.
                    context.ContactsHostData = accountHostDataProvider.GetContactsHostDataMatch(domain);
                }
                // Only Google and Outlook set IsOAuth; for other providers the flag is left as it
                // already was in the context.
                if (ServerProviderType == ServerProviderType.Google ||
                    ServerProviderType == ServerProviderType.Outlook)
                {
                    context.IsOAuth = true;
                }
            }

            // Always true, so this page never blocks the move forward.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Undoes the IsServerManuallySelected flag that the forward transition set.
        /// </summary>
        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            context.IsServerManuallySelected = false;
            base.OnTransitioningToPreviousPage(context);
        }
    }
    
    /// <summary>
    /// Page that asks only for a display name and writes it into the personal mail data.
    /// </summary>
    public class DisplayNameOnlyPage : AccountPageViewModel
    {
        private string displayName;
        private readonly ILocalizationService localizationService;

        public DisplayNameOnlyPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.localizationService = localization;
            // The rule is keyed by property name, so ValidateAndSet for DisplayName runs it.
            // Validation starts switched off through RunValidation, the same flag ManualSetupPage
            // turns on in NextExecuted.
            ValidationRules[nameof(DisplayName)] = ValidateNonEmptyString;
            RunValidation = false;
        }

        public ServerProviderType ServerProviderType { get; private set; }

        public string DisplayName
        {
            get => displayName;
            // Setting the value passes it through ValidateAndSet under the DisplayName key, which
            // applies the rule registered in the constructor.
            set => ValidateAndSet(ref displayName, value, nameof(DisplayName));
        }

        /// <summary>
        /// Yields one required-field error when the value is not a string, is null or is empty. A
        /// whitespace-only name such as "  " passes, because IsNullOrEmpty does not trim.
        /// </summary>
        private System.Collections.Generic.IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> ValidateNonEmptyString(object value)
        {
            if (!(value is string str) || string.IsNullOrEmpty(str))
            {
                yield return localizationService.CreateValidationError(nameof(Properties.Resources.FieldRequired));
            }
        }
        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            // Copies the name into the context's personal mail data and always allows the move
            // forward.
            context.MailPersonalData.DisplayName = DisplayName;

            return Task.FromResult(true);
        }

        protected override Task PageShownAsync(AccountWizardContext context)
        {
            // The provider type is copied from the context each time the page appears. Callers can
            // read it but not set it.
            ServerProviderType = context.ServerProviderType;

            return base.PageShownAsync(context);
        }
    }

    /// <summary>
    /// Page for entering incoming and outgoing server settings by hand, built from two child view
    /// models that carry their own validation.
    /// </summary>
    public class ManualSetupPage : AccountPageViewModel, IDisposable
    {
        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        /// <summary>
        /// Holds the cancellation source of a running test, if any. Going back cancels it and
        /// Dispose disposes it.
        /// </summary>
        private System.Threading.CancellationTokenSource tokenSource;

        public ManualSetupPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localizationService,
            IAccountWizardConnectionTester accountWizardConnectionTester,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.localizationService = localizationService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;

            // Both child view models are created once per page and reused every time the page is
            // shown; PageShownAsync overwrites or resets their fields.
            IncomingServer = new Partial.IncomingMailServerViewModel(localizationService);
            OutgoingServer = new Partial.OutgoingMailServerViewModel(localizationService);

            RunValidation = false;
        }

        /// <summary>
        /// Yields both child server view models so that validating the page also validates their
        /// fields.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<OfficeSuite.Organizer.Wpf.Validation.ValidatableBase> ValidatableChildren
        {
            get
            {
                yield return IncomingServer;
                yield return OutgoingServer;
            }
        }

        public Partial.IncomingMailServerViewModel IncomingServer { get; }

        public Partial.OutgoingMailServerViewModel OutgoingServer { get; }

        /// <summary>
        /// True when either child reports Dirty.
        /// </summary>
        public bool HasChanges => IncomingServer.Dirty || OutgoingServer.Dirty;

        /// <summary>
        /// RunValidation is turned on before the base Next logic runs, so validation is in effect
        /// from the first Next press onward. Nothing in this class turns it off again.
        /// </summary>
        protected override Task NextExecuted()
        {
            RunValidation = true;
            return base.NextExecuted();
        }

        protected override Task PageShownAsync(AccountWizardContext context)
        {
            // Fields are filled from the context only when both incoming and outgoing settings
            // exist; otherwise both server views are reset, the user name is taken from the
            // address and only the passwords are kept.
            if (context.MailSettings?.IncomingSettings != null && context.MailSettings?.OutgoingSettings != null)
            {
                // First throws InvalidOperationException if no mail type matches the stored server
                // type. The security types use FirstOrDefault instead, so an unmatched option just
                // leaves SecurityType null.
                IncomingServer.IncomingMail = IncomingServer.MailTypes.First(x => x.EnumValue == context.MailSettings.IncomingSettings.ServerSettings.ServerType);
                IncomingServer.SecurityType = IncomingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == context.MailSettings.IncomingSettings.ServerSettings.SocketOptions);
                IncomingServer.ServerAddress = context.MailSettings.IncomingSettings.ServerSettings.ServerAddress;
                IncomingServer.ServerPort = context.MailSettings.IncomingSettings.ServerSettings.ServerPort;
                // When the context has no credentials, the null-conditional access leaves both
                // user name and password null.
                IncomingServer.Username = context.MailPersonalData.Credentials?.IncomingCredentials.Username;
                IncomingServer.Password = context.MailPersonalData.Credentials?.IncomingCredentials.Password;
                OutgoingServer.SecurityType = OutgoingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == context.MailSettings.OutgoingSettings.ServerSettings.SocketOptions);
                OutgoingServer.ServerAddress = context.MailSettings.OutgoingSettings.ServerSettings.ServerAddress;
                OutgoingServer.ServerPort = context.MailSettings.OutgoingSettings.ServerSettings.ServerPort;
                OutgoingServer.Username = context.MailPersonalData.Credentials?.OutgoingCredentials.Username;
                OutgoingServer.Password = context.MailPersonalData.Credentials?.OutgoingCredentials.Password;
                // These three values are kept only from the settings branch; the reset branch
                // below leaves them as they were.
                saveSent = context.MailSettings.IncomingSettings.SaveSent;
                supportsOAuth = context.MailSettings.IncomingSettings.SupportsOAuth;
                excludeFolders = context.MailSettings.IncomingSettings.ExcludeFolders;
            }
            else
            {
                var userName = context.MailPersonalData.EmailAddress.Split('@')[0];
                IncomingServer.ResetData();
                IncomingServer.Username = userName;
                IncomingServer.Password = context.MailPersonalData.Credentials?.IncomingCredentials.Password;
                OutgoingServer.ResetData();
                OutgoingServer.Username = userName;
                OutgoingServer.Password = context.MailPersonalData.Credentials?.OutgoingCredentials.Password;
            }

            return base.PageShownAsync(context);
        }

        private async Task<bool> TryConnect(AccountWizardContext context)
        {
            bool successful = false;
            bool retry;
            do
            {
                using (tokenSource = new System.Threading.CancellationTokenSource())
                {
                    retry = false;
                    var connectionTestResult = await LoadingOperationAsync(() => accountWizardConnectionTester.TestMailConnection(context.MailSettings, context.ExcludedCertificates.ToList(), tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (connectionTestResult.IsSuccessful)
                        {
                            successful = true;
                        }

                        if (!connectionTestResult.IsSuccessful)
                        {
                            if (connectionTestResult.IsUntrustedCertificate)
                            {
                                successful = await HandleCertificateErrorAsync(context, connectionTestResult);
                            }
                            else
                            {
                                retry = await HandleMailConnectionErrorAsync(context, connectionTestResult);
                            }
                        }
                    }
                }
                tokenSource = null;
            } while (retry);

            return successful;
        }

        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            bool successful = false;
            bool retry;
            do
            {
                using (tokenSource = new System.Threading.CancellationTokenSource())
                {
                    retry = false;
                    var connectionTestResult = await LoadingOperationAsync(() => accountWizardConnectionTester.TestMailAuthentication(context.MailSettings, context.MailPersonalData.Credentials, context.ExcludedCertificates.ToList(), tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (connectionTestResult.IsSuccessful)
                        {
                            successful = true;
                        }

                        if (!connectionTestResult.IsSuccessful)
                        {
                            if (connectionTestResult.IsUntrustedCertificate)
                            {
                                successful = await HandleCertificateErrorAsync(context, connectionTestResult);
                            }
                            else
                            {
                                await HandleMailAuthenticationErrorAsync(context, connectionTestResult);
                            }
                        }
                    }
                }
                tokenSource = null;
            } while (retry);

            return successful;
        }

        /// <summary>
        /// Cancels any test still running before the base back logic runs.
        /// </summary>
        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            tokenSource?.Cancel();

            base.OnTransitioningToPreviousPage(context);
        }

        #region IDisposable Support
        private bool disposedValue;
        private bool saveSent;
        private bool supportsOAuth;
        private System.Collections.Generic.IEnumerable<string> excludeFolders = Enumerable.Empty<string>();

        /// <summary>
        /// The disposedValue guard makes repeated Dispose calls do nothing after the first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    tokenSource?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

    public partial class OAuthSetupPage : AccountPageViewModel, IDisposable
    {
        /// <summary>
        /// Resource keys captured with nameof, so they stay in step with the generated resource
        /// property names.
        /// </summary>
        private const string responseTitleLocalizationId = nameof(Properties.Resources.OSM_OAuthResponseTitle);
        private const string responseBodyGreetingLocalizationId = nameof(Properties.Resources.GoogleLoginSuccessResponseBodyGreeting);
        private const string responseBodyLocalizationId = nameof(Properties.Resources.OSM_AddOAuthProviderResponseBody);
        private const string errorBodyLocalizationId = nameof(Properties.Resources.OSM_OAuthProviderErrorBody);

        public InteractionRequest<Notification> ActivateInteraction { get; } = new InteractionRequest<Notification>();

        private readonly OfficeSuite.OAuth2.IOAuthService oauthService;
        private readonly ILocalizationService localization;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        /// <summary>
        /// Shared by the three authenticate helpers. Each helper sets it for its own test and sets
        /// it back to null afterward, and going back cancels whichever test is current.
        /// </summary>
        private System.Threading.CancellationTokenSource tokenSource;

        public OAuthSetupPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            OfficeSuite.OAuth2.IOAuthService oauthService,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService,
            IAccountWizardConnectionTester accountWizardConnectionTester)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.oauthService = oauthService;
            this.localization = localization;
            this.accountWizardConnectionTester = accountWizardConnectionTester;
        }

        #region Properties
        private OfficeSuite.OAuth2.OAuthResult authorizeResult;
        /// <summary>
        /// Raises PropertyChanged only when the new value differs under !=; the same pattern is
        /// used for UserDataResult and AuthorizeResult.
        /// </summary>
        public OfficeSuite.OAuth2.OAuthResult AuthorizeResult
        {
            get => authorizeResult;
            set
            {
                if (value != authorizeResult)
                {
                    authorizeResult = value;
                    RaisePropertyChanged(nameof(AuthorizeResult));
                }
            }
        }

        private OfficeSuite.OAuth2.AuthUserData userDataResult;
        public OfficeSuite.OAuth2.AuthUserData UserDataResult
        {
            get => userDataResult;
            set
            {
                if (value != userDataResult)
                {
                    userDataResult = value;
                    RaisePropertyChanged(nameof(UserDataResult));
                }
            }
        }

        private string authorizeUrl;
        public string AuthorizeUrl
        {
            get => authorizeUrl;
            set
            {
                if (value != authorizeUrl)
                {
                    authorizeUrl = value;
                    RaisePropertyChanged(nameof(AuthorizeUrl));
                }
            }
        }

        private OfficeSuite.Organizer.Common.Enums.ServerProviderType serverProviderType;
        public OfficeSuite.Organizer.Common.Enums.ServerProviderType ServerProviderType
        {
            get => serverProviderType;
            // The setter is private; the value is only copied from the context in PageShownAsync.
            private set => SetProperty(ref serverProviderType, value, nameof(ServerProviderType));
        }
        #endregion

        /// <summary>
        /// Set while the authorize loop in PageShownAsync runs. It stops a second loop from
        /// starting if the page is shown again meanwhile, and blocks the forward transition until
        /// the loop ends.
        /// </summary>
        private bool authorizingInProgress = false;

        /// <summary>
        /// Incoming and outgoing credentials are the same pair: the authorized user's address with
        /// the OAuth token standing in as the password. The test runs with an empty
        /// excluded-certificate list.
        /// </summary>
        protected async Task<bool> TryAuthenticateMail(MailConnectionSettingsPair mailConnectionSettings)
        {
            bool authenticated = false;
            var credentials = new MailCredentialsPair(
                                    new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token),
                                    new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token));
            using (tokenSource = new System.Threading.CancellationTokenSource())
            {
                try
                {
                    var connectionTestResult = await accountWizardConnectionTester.TestMailAuthentication(mailConnectionSettings, credentials, new List<string>(), tokenSource.Token);
                    // A cancellation that arrives just after the test finishes is still raised as
                    // OperationCanceledException, so the caller sees a cancel rather than a
                    // result.
                    tokenSource.Token.ThrowIfCancellationRequested();
                    authenticated = connectionTestResult.IsSuccessful;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation goes up to PageShownAsync, which ends the loop. Any other
                    // exception is logged and the method returns false.
                    throw;
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }
            // The using block has already disposed the source. Clearing it keeps
            // OnTransitioningToPreviousPage from calling Cancel on a disposed source, which would
            // throw ObjectDisposedException.
            tokenSource = null;
            return authenticated;
        }
        /// <summary>
        /// Null host data returns false without a test. Unlike the mail check, no extra
        /// cancellation check follows the await.
        /// </summary>
        protected async Task<bool> TryAuthenticateCalendar(OfficeSuite.Calendar.Common.DataTransfer.CalendarHostData calendarHostData)
        {
            bool authenticated = false;
            if (calendarHostData != null)
            {
                using (tokenSource = new System.Threading.CancellationTokenSource())
                {
                    try
                    {
                        var connectionTestResult = await accountWizardConnectionTester.TestCalendarAuthentication(calendarHostData, UserDataResult.EmailAddress, AuthorizeResult.Token, tokenSource.Token);
                        authenticated = connectionTestResult.IsSuccessful;
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        logger.LogException(ex);
                    }
                }
                tokenSource = null;
            }
            return authenticated;
        }
        /// <summary>
        /// Same shape as the calendar check: null host data returns false, cancellation is rethrown
        /// and any other failure is logged.
        /// </summary>
        protected async Task<bool> TryAuthenticateContacts(OfficeSuite.Contacts.Common.DataTransfer.ContactsHostData contactsHostData)
        {
            bool authenticated = false;
            if (contactsHostData != null)
            {
                using (tokenSource = new System.Threading.CancellationTokenSource())
                {
                    try
                    {
                        var connectionTestResult = await accountWizardConnectionTester.TestContactsAuthentication(contactsHostData, UserDataResult.EmailAddress, AuthorizeResult.Token, tokenSource.Token);
                        authenticated = connectionTestResult.IsSuccessful;
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        logger.LogException(ex);
                    }
                }
                tokenSource = null;
            }
            return authenticated;
        }

        /// <summary>
        /// Shows the authentication error dialog. NeedHelp opens help and counts as no retry; only
        /// Retry returns true.
        /// </summary>
        private async Task<bool> ShowRetryErrorMessage()
        {
            var result = await ConnectionErrorInteraction.RaiseAsync(
                        new Notification(localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                        localization.Localize("OSM_Wizard_Errors_OAuth_AuthorizationError"))); 
            if (result == Organizer.App.Wizard.Dialogs.WizardHelpDialogResult.NeedHelp) HelpService.ShowHelp();
            return result == Organizer.App.Wizard.Dialogs.WizardHelpDialogResult.Retry;
        }

        /// <summary>
        /// Runs the whole OAuth flow on arrival. For example: authorization succeeds, mail
        /// succeeds, calendar fails → CalendarHostData is cleared, success stays true and the page
        /// calls Next. If authorization fails and the user picks Retry, the loop runs again; any
        /// other answer leads to Back.
        /// </summary>
        protected override async Task PageShownAsync(AccountWizardContext context)
        {
            ServerProviderType = context.ServerProviderType;

            // Guards against re-entry while a loop is already authorizing.
            if (!authorizingInProgress)
            {
                bool success = false;
                bool cancelled = false;
                bool retry;

                do
                {
                    retry = false;
                    try
                    {
                        // Set at the start of each pass and cleared in finally, so the flag is
                        // false by the time Next or Back runs.
                        authorizingInProgress = true;
                        if (await LoadingOperationAsync(() => TryAuthorizeAsync(context)))
                        {
                            // Only a successful mail test counts as success. Calendar and contacts
                            // are extras whose failure just drops their host data.
                            if (await TryAuthenticateMail(context.MailSettings))
                            {
                                success = true;
                                if (await TryAuthenticateCalendar(context.CalendarHostData))
                                {
                                    context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                                }
                                else
                                {
                                    // A failed calendar check does not stop the wizard; the
                                    // calendar host data is removed from the context instead.
                                    context.CalendarHostData = null;
                                }
                                if (!await TryAuthenticateContacts(context.ContactsHostData))
                                {
                                    context.ContactsHostData = null;
                                }
                            }
                            else
                            {
                                retry = await ShowRetryErrorMessage();
                            }
                        }
                        else
                        {
                            retry = await ShowRetryErrorMessage();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // The helper's using block has disposed the source by the time the
                        // exception gets here, so the field is cleared. The loop ends without
                        // calling Next or Back.
                        tokenSource = null;
                        success = false;
                        cancelled = true;
                        break;
                    }
                    finally
                    {
                        authorizingInProgress = false;
                    }
                } while (retry);

                // A cancel comes from a back transition that is already under way, so only a
                // non-cancelled failure calls Back.
                if (success)
                {
                    await Next();
                }
                else if (!cancelled)
                    Back();
            }
            // The base step runs after the flow ends, and also when the guard skipped the flow.
            await base.PageShownAsync(context);
        }

        /// <summary>
        /// The move forward is allowed only once no authorization is running and the stored result
        /// reports success. The authorized user's address then becomes the mail, calendar and
        /// contacts user name, with the token as both mail passwords.
        /// </summary>
        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            bool next = !authorizingInProgress && authorizeResult.Success;
            if (next)
            {
                context.IsOAuth = true;
                context.OAuthResult = AuthorizeResult;
                context.MailPersonalData.DisplayName = UserDataResult.DisplayName;
                context.MailPersonalData.EmailAddress = UserDataResult.EmailAddress;
                context.MailPersonalData.Credentials = new MailCredentialsPair(
                                new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token),
                                new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token));
                context.CalendarPersonalData.UserName = UserDataResult.EmailAddress;
                context.ContactsUsername = UserDataResult.EmailAddress;
            }
            return Task.FromResult(next);
        }

        /// <summary>
        /// Cancels a running test, clears the OAuth state and resets the in-progress flag, so
        /// arriving at the page again starts a fresh authorization.
        /// </summary>
        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            tokenSource?.Cancel();
            context.IsOAuth = false;
            context.OAuthResult = null;
            authorizingInProgress = false;
            base.OnTransitioningToPreviousPage(context);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The disposedValue guard makes repeated Dispose calls do nothing; disposing releases the
        /// current cancellation source, if any.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    tokenSource?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
