/*
 * Wizard page view model that collects a display name and password for an account whose provider
 * is already chosen, and checks the mail connection and authentication before moving on.
 * PageShownAsync copies the email address, provider type, display name, stored incoming password
 * and manual-setup flag from the shared AccountWizardContext into bindable properties.
 * OnTransitioningToNextPageAsync writes the edited values back, builds mail credentials, and fills
 * calendar and contacts settings for the chosen provider. TryTransitionToPageAsync runs TryConnect
 * and then TryAuthenticate unless the target page is manual or Exchange setup. The tokenSource
 * field holds the cancellation source of whichever test is running, so going back can cancel it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Calendar.Common.DataTransfer;
using Prism.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    /// <summary>
    /// Disposable so that a cancellation source still held in tokenSource is released with the
    /// page.
    /// </summary>
    public class AutomaticSetupPage : AccountPageViewModel, IDisposable
    {
        /// <summary>
        /// Two ILocalizationService parameters arrive: the one named localization is passed to the
        /// base, and the other is kept in a field.
        /// </summary>
        public AutomaticSetupPage(IWizardPageRouter<AccountWizardPage> router, AccountWizardContext context, ILogger logger,
            ILocalizationService localizationService, IAccountWizardConnectionTester accountWizardConnectionTester, ILocalizationService localization, 
            IDispatcher dispatcher, IHelpService helpService, IExchangeAccountWizardContextService exchangeAccountWizardContextService,
            IGraphAccountWizardContextService graphAccountWizardContextService) : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.localizationService = localizationService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;
            this.exchangeAccountWizardContextService = exchangeAccountWizardContextService;
            this.graphAccountWizardContextService = graphAccountWizardContextService;

            // Both rules read page state when they run (ServerProviderType and
            // IsSetupManuallySelected), so their outcome depends on PageShownAsync having assigned
            // those first.
            ValidationRules[nameof(DisplayName)] = ValidateNonEmptyStringIfNotOnPremiseExchange;
            ValidationRules[nameof(Password)] = ValidateNonEmptyStringIfAutomaticSetupOnly;

            FollowInstructionsCommand = new DelegateCommand(FollowInstructions);
            // A command delegate is synchronous, so the task from RestartWizard is handed to
            // Forget with the logger instead of being awaited.
            NotYouCommand = new DelegateCommand(() => RestartWizard().Forget(logger));
            
            RunValidation = false;
        }

        public ICommand NotYouCommand { get; }
        public ICommand FollowInstructionsCommand { get; }

        /// <summary>
        /// UseShellExecute lets the operating system open the address with its default handler. Any
        /// exception is logged and swallowed, including the NotSupportedException that
        /// GetInstructionsUri throws for providers other than Icloud.
        /// </summary>
        private void FollowInstructions()
        {
            try
            {
                Process.Start(new ProcessStartInfo {FileName = GetInstructionsUri(), UseShellExecute = true});
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }

        /// <summary>
        /// Only the Icloud provider type has an instructions address; every other type throws
        /// NotSupportedException, which FollowInstructions catches.
        /// </summary>
        private string GetInstructionsUri()
        {
            if (ServerProviderType == ServerProviderType.Icloud)
            {
                return "https://support.apple.com/en-us/HT204397";
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Yields one FieldRequired result when the value is null, not a string, or empty; a
        /// whitespace-only string passes. Because this is an iterator, the check runs only when the
        /// caller enumerates the results.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            if (value is not string str || string.IsNullOrEmpty(str))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }
        
        /// <summary>
        /// A display name is optional for OnPremiseExchange, which yields an empty sequence; every
        /// other provider requires it.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyStringIfNotOnPremiseExchange(object value)
        {
            var results = Enumerable.Empty<ValidationResult>();
            if (ServerProviderType != ServerProviderType.OnPremiseExchange)
            {
                results = ValidateNonEmptyString(value);
            }

            return results;
        }
        
        /// <summary>
        /// A password is required only when the user did not pick manual setup.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyStringIfAutomaticSetupOnly(object value)
        {
            var results = Enumerable.Empty<ValidationResult>();
            if (!IsSetupManuallySelected)
            {
                results = ValidateNonEmptyString(value);
            }

            return results;
        }
        
        /// <summary>
        /// Set in PageShownAsync to whether the context already held mail settings.
        /// </summary>
        public bool IsKnownServer
        {
            get => isKnownServer;
            private set => SetProperty(ref isKnownServer, value);
        }

        public string EmailAddress
        {
            get => emailAddress;
            set => SetProperty(ref emailAddress, value);
        }

        public string DisplayName
        {
            get => displayName;
            set => ValidateAndSet(ref displayName, value);
        }

        public string Password
        {
            get => password;
            set => ValidateAndSet(ref password, value);
        }

        /// <summary>
        /// Copied from context.ManualSetup on page show. It is private and not raised as a property
        /// change, so only the password rule reads it.
        /// </summary>
        private bool IsSetupManuallySelected { get; set; }

        public ServerProviderType ServerProviderType
        {
            get => serverProviderType;
            private set => SetProperty(ref serverProviderType, value);
        }
        
        /// <summary>
        /// Returns false only when the calendar test was cancelled. The entered password is stored
        /// as the calendar password, and also as the mail password when it is non-empty.
        /// </summary>
        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            var canTransition = true;
            
            context.MailPersonalData.DisplayName = DisplayName;
            context.CalendarPersonalData.Password = Password;
            
            // Without mail settings, or when the server does not require the domain, the username
            // is the part before '@'. For user@host that gives user; when the domain is required
            // it gives the full address. An address with no '@' is used whole.
            var incomingUsername = context.MailSettings?.IncomingSettings.ServerSettings.ServerRequiresDomain 
                                   ?? false
                ? context.MailPersonalData.EmailAddress
                : context.MailPersonalData.EmailAddress.Split('@')[0];
            
            var outgoingUsername = context.MailSettings?.OutgoingSettings.ServerSettings.ServerRequiresDomain 
                                   ?? false
                ? context.MailPersonalData.EmailAddress
                : context.MailPersonalData.EmailAddress.Split('@')[0];

            // With an empty password, any credentials already in the context are left as they are.
            if (!string.IsNullOrEmpty(Password))
            {
                context.MailPersonalData.Credentials = new MailCredentialsPair(
                    new MailCredentials(incomingUsername, Password),
                    new MailCredentials(outgoingUsername, Password));
            }

            // Exchange and Graph providers get calendar and contacts settings from their services
            // without a live test. Other providers are tested only when calendar host data is
            // known.
            if (context.ServerProviderType is ServerProviderType.OnPremiseExchange or ServerProviderType.Microsoft365Exchange)
            {
                exchangeAccountWizardContextService.SetCalendarAndContactsSettings(context, context.IsOAuth);
            }
            else if (context.ServerProviderType is ServerProviderType.Microsoft365Graph)
            {
                graphAccountWizardContextService.SetCalendarAndContactsSettings(context, context.IsOAuth);
            }
            else if (context.CalendarHostData is not null)
            {
                // Stored in the field so that OnTransitioningToPreviousPage can cancel the test
                // while it is awaited.
                using (tokenSource = new CancellationTokenSource())
                {
                    var result = await accountWizardConnectionTester.TestCalendarAuthentication(context.CalendarHostData,
                        context.CalendarPersonalData.UserName, context.CalendarPersonalData.Password, tokenSource.Token);

                    // Cancellation takes precedence over the result: if the user went back during
                    // the test, the result is ignored and the transition is refused.
                    if (tokenSource.IsCancellationRequested)
                    {
                        canTransition = false;
                    }
                    else
                    {
                        if (result.IsSuccessful)
                        {
                            context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                            context.CalendarPersonalData.RequiresExplicitCredentials = false;
                        }
                        else
                        {
                            // A failed test clears the password. RequiresExplicitCredentials is
                            // set only for failures not reported as cancelled; a cancelled result
                            // leaves the flag as it was.
                            context.CalendarPersonalData.Password = null;

                            if (!result.IsCancelled)
                            {
                                context.CalendarPersonalData.RequiresExplicitCredentials = true;
                            }
                        }
                    }

                    // Clearing the field before the block ends means later back navigation or
                    // Dispose finds null instead of a disposed source. The using statement still
                    // disposes the instance it created.
                    tokenSource = null;
                }
            }

            return canTransition;
        }
        
        /// <summary>
        /// Cancels any running connection or authentication test before the base handles the
        /// backward move.
        /// </summary>
        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            tokenSource?.Cancel();
            base.OnTransitioningToPreviousPage(context);
        }
        
        /// <summary>
        /// Tests the context's mail settings inside a loading operation. Success returns true. An
        /// untrusted certificate returns whatever HandleCertificateErrorAsync decides, without
        /// looping. Any other failure lets HandleMailConnectionErrorAsync decide whether to test
        /// again. A cancelled test returns false and does not loop.
        /// </summary>
        private async Task<bool> TryConnect(AccountWizardContext context)
        {
            bool success = false;

            bool retry;
            do
            {
                using (tokenSource = new CancellationTokenSource())
                {
                    retry = false;
                    // ToList passes the tester a snapshot of the excluded certificates taken when
                    // this attempt starts.
                    var result = await LoadingOperationAsync(() =>
                        accountWizardConnectionTester.TestMailConnection(context.MailSettings, context.ExcludedCertificates.ToList(), tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (result.IsSuccessful)
                        {
                            success = true;
                        }
                        
                        if (!result.IsSuccessful)
                        {
                            if (result.IsUntrustedCertificate)
                            {
                                success = await HandleCertificateErrorAsync(context, result);
                            }
                            else
                            {
                                retry = await HandleMailConnectionErrorAsync(context, result);
                            }
                        }
                    }

                    tokenSource = null;
                }
            } while (retry);

            return success;
        }

        /// <summary>
        /// Asks the context's ConnectionSettingsProvider for settings that authenticate with the
        /// stored credentials. On success, or when the certificate handler accepts an untrusted
        /// certificate, the returned incoming and outgoing settings replace context.MailSettings. A
        /// cancelled attempt returns false and stores nothing.
        /// </summary>
        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            bool authenticated = false;

            bool retry;
            do
            {
                retry = false;
                using (tokenSource = new CancellationTokenSource())
                {
                    var mailAuthenticationResult = await LoadingOperationAsync(() =>
                        context.ConnectionSettingsProvider.GetAuthenticatableSettings(context.MailPersonalData.Credentials, context.ExcludedCertificates, tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (mailAuthenticationResult.ConnectionResult.IsSuccessful)
                        {
                            // The bitwise OR keeps auto-configuration flags set earlier. The same
                            // flag is set for an untrusted certificate before the user's answer is
                            // known.
                            context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundAuthenticableRecords;
                            authenticated = true;
                            
                            if (!string.IsNullOrEmpty(mailAuthenticationResult.ConnectionResult.DisplayName))
                            {
                                // A non-empty name reported by the server overwrites the context's
                                // display name, which includes the one written from this page's
                                // DisplayName.
                                context.MailPersonalData.DisplayName = mailAuthenticationResult.ConnectionResult.DisplayName;
                            }
                        }
                        else if (mailAuthenticationResult.ConnectionResult.IsUntrustedCertificate)
                        {
                            context.Analytics.AutoConfiguration |= AutoConfigurationAnalytics.FoundAuthenticableRecords;
                            authenticated = await HandleCertificateErrorAsync(context, mailAuthenticationResult.ConnectionResult);
                        }
                        else
                        {
                            await HandleMailAuthenticationErrorAsync(context, mailAuthenticationResult.ConnectionResult);
                        }
                    }
                    
                    if (authenticated)
                    {
                        // Both values come from the same result object, so the stored settings are
                        // the ones the server accepted.
                        context.MailSettings = new MailConnectionSettingsPair(mailAuthenticationResult.IncomingSettings, mailAuthenticationResult.OutgoingSettings);
                    }

                    tokenSource = null;
                }
            } while (retry);

            return authenticated;
        }

        /// <summary>
        /// Manual and Exchange setup pages skip both tests. For any other target, authentication is
        /// tried only after the connection test succeeds, and the page allows the transition only
        /// when both pass.
        /// </summary>
        protected override async Task<bool> TryTransitionToPageAsync(AccountWizardContext context, AccountWizardPage next)
        {
            var transitioning = true;
            if (next != AccountWizardPage.ManualSetup && next != AccountWizardPage.ExchangeSetup)
            {
                transitioning = await TryConnect(context);

                if (transitioning)
                {
                    transitioning = await TryAuthenticate(context);
                }
            }

            return transitioning;
        }

        /// <summary>
        /// Reloads every field from the context each time the page is shown. The password comes
        /// from the incoming credentials and is null when none are stored.
        /// </summary>
        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            IsKnownServer = context.MailSettings is not null;
            EmailAddress = context.MailPersonalData.EmailAddress;
            // Assigned before DisplayName because the DisplayName rule reads the provider type.
            ServerProviderType = context.ServerProviderType;
            DisplayName = context.MailPersonalData.DisplayName;
            Password = context.MailPersonalData.Credentials?.IncomingCredentials?.Password;
            IsSetupManuallySelected = context.ManualSetup;

            return base.PageShownAsync(context);
        }

        #region IDIsposable

        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private readonly IExchangeAccountWizardContextService exchangeAccountWizardContextService;
        private readonly IGraphAccountWizardContextService graphAccountWizardContextService;
        
        /// <summary>
        /// Non-null only while a test is running; each test method clears it before its using block
        /// ends.
        /// </summary>
        private CancellationTokenSource tokenSource;
        
        private bool disposedValue;
        private bool isKnownServer;
        private string emailAddress;
        private string displayName;
        private string password;
        private ServerProviderType serverProviderType;

        /// <summary>
        /// disposedValue makes repeated calls do nothing. Only the managed cancellation source is
        /// released, and only when called with disposing true.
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
