/*
 * Drives the automatic account setup page: it shows the address found earlier, asks for a display
 * name and password, and lets the user switch to manual setup. PageShownAsync loads the fields
 * from the shared AccountWizardContext. OnTransitioningToNextPageAsync writes them back, builds
 * mail credentials and, in automatic mode, tests the calendar login. TryTransitionToPageAsync
 * tests the mail connection and authentication unless the next page is ManualSetup. The
 * tokenSource field holds the cancellation source of the test that is running, so going back or
 * disposing can cancel it.
 */
using MiraLor;
using MiraLor.Extensions;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;
using QuareFen;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class AutomaticSetupPage : AccountPageViewModel, IDisposable
    {
        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private CancellationTokenSource tokenSource;
        private bool disposedValue;
        private bool isKnownServer;
        private string emailAddress;
        private string displayName;
        private string password;
        private bool isSetupManuallySelected;
        private ServerProviderType serverProviderType;

        public AutomaticSetupPage(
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
            // localizationService builds this page's validation errors, while localization goes to
            // the base class.
            this.localizationService = localizationService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;
            // A display name is always required; Password is required only in automatic mode.
            ValidationRules[nameof(DisplayName)] = ValidateNonEmptyString;
            ValidationRules[nameof(Password)] = ValidateNonEmptyStringIfAutomaticSetupOnly;

            FollowInstructionsCommand = new DelegateCommand(FollowInstructions);

            // Restarts the wizard without awaiting it, passing the logger to Forget.
            NotYouCommand = new DelegateCommand(() => { RestartWizard().Forget(logger); });

            RunValidation = false;
        }

        public ICommand NotYouCommand { get; }

        public ICommand FollowInstructionsCommand { get; }

        private void FollowInstructions()
        {
            try
            {
                // Any failure is logged and swallowed, including the NotSupportedException that
                // GetInstructionsUri raises for a provider it does not list.
                Process.Start(GetInstructionsUri());
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        private string GetInstructionsUri()
        {
            // Only Yahoo, Aol and Apple have an instructions address; any other ServerProviderType
            // throws.
            switch (ServerProviderType)
            {
                case ServerProviderType.Yahoo:
                    return "https://help.yahoo.com/kb/SLN15241.html?guccounter=2";
                case ServerProviderType.Aol:
                    return "https://help.aol.com/articles/Create-and-manage-app-password";
                case ServerProviderType.Apple:
                    return "https://support.apple.com/en-us/HT204397";
                default:
                    throw new NotSupportedException();
            }
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            // A non-string value, null or an empty string yields FieldRequired; whitespace-only
            // text passes.
            if (!(value is string stringValue) || string.IsNullOrEmpty(stringValue))
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyStringIfAutomaticSetupOnly(object value)
        {
            string stringValue = value as string;
            // With manual setup selected any value passes; otherwise null or empty yields
            // FieldRequired.
            if (!IsSetupManuallySelected && (stringValue == null || string.IsNullOrEmpty(stringValue)))
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        public bool IsKnownServer
        {
            get { return isKnownServer; }
            private set { this.SetProperty(ref isKnownServer, value); }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set { this.SetProperty(ref emailAddress, value); }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { ValidateAndSet(ref displayName, value); }
        }

        public string Password
        {
            get { return password; }
            set { ValidateAndSet(ref password, value); }
        }

        public bool IsSetupManuallySelected
        {
            get { return isSetupManuallySelected; }
            set
            {
                // Password is validated again because its rule reads this flag, so selecting
                // manual setup clears a FieldRequired error on an empty password.
                this.SetProperty(ref isSetupManuallySelected, value);
                Validate(nameof(Password));
            }
        }

        public ServerProviderType ServerProviderType
        {
            get { return serverProviderType; }
            private set { this.SetProperty(ref serverProviderType, value); }
        }

        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            bool canTransition = true;

            // The page's values are copied into the context first, so they are kept even if the
            // calendar test below blocks the transition.
            context.ManualSetup = IsSetupManuallySelected;

            context.MailPersonalData.DisplayName = DisplayName;
            // The same password also becomes the calendar password, which the calendar test below
            // uses.
            context.CalendarPersonalData.Password = Password;

            // The login is the full address when the server settings require the domain, otherwise
            // the part before '@': for name@host the login is name. When MailSettings is null the
            // comparison is false and the local part is used, and an address without '@' is used
            // whole.
            string incomingLogin = context.MailSettings?.IncomingSettings.ServerSettings.ServerRequiresDomain == true ? context.MailPersonalData.EmailAddress : context.MailPersonalData.EmailAddress.Split('@')[0];
            string outgoingLogin = context.MailSettings?.OutgoingSettings.ServerSettings.ServerRequiresDomain == true ? context.MailPersonalData.EmailAddress : context.MailPersonalData.EmailAddress.Split('@')[0];

            // An empty password leaves any credentials already in the context unchanged.
            if (!string.IsNullOrEmpty(Password))
            {
                context.MailPersonalData.Credentials = new MailCredentialsPair(
                    new MailCredentials(incomingLogin, Password),
                    new MailCredentials(outgoingLogin, Password));
            }

            // The calendar login is tested only in automatic mode and only when calendar host data
            // exists.
            if (!IsSetupManuallySelected && context.CalendarHostData != null)
            {
                using (tokenSource = new CancellationTokenSource())
                {
                    var result = await accountWizardConnectionTester.TestCalendarAuthentication(context.CalendarHostData, context.CalendarPersonalData.UserName, context.CalendarPersonalData.Password, tokenSource.Token);
                    // After a cancel from going back or from Dispose, the result is ignored and
                    // the transition is blocked.
                    if (tokenSource.IsCancellationRequested)
                    {
                        canTransition = false;
                    }
                    else if (result.IsSuccessful)
                    {
                        context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                    }
                    else
                    {
                        // A failed calendar login drops the password. RequiresExplicitCredentials
                        // is set only when the failure was not a cancellation, and the transition
                        // still goes ahead.
                        context.CalendarPersonalData.Password = null;
                        if (!result.IsCancelled)
                            context.CalendarPersonalData.RequiresExplicitCredentials = true;
                    }
                }
                // Cleared so that a later Cancel from going back does not reach an already
                // disposed source.
                tokenSource = null;
            }
            return canTransition;
        }

        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            // Cancels a running connection or authentication test so that the awaiting method
            // ignores its result.
            tokenSource?.Cancel();
            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// Tests the mail connection with a new cancellation source on each pass, looping while
        /// HandleMailConnectionErrorAsync returns true. It succeeds when the test succeeds, or when
        /// HandleCertificateErrorAsync returns true for an untrusted certificate. A cancelled test
        /// gives false and no retry.
        /// </summary>
        private async Task<bool> TryConnect(AccountWizardContext context)
        {
            bool successful = false;
            bool retry = false;
            do
            {
                using (tokenSource = new CancellationTokenSource())
                {
                    retry = false;

                    // ExcludedCertificates is copied into a list at each attempt.
                    var result = await LoadingOperationAsync(() => accountWizardConnectionTester.TestMailConnection(context.MailSettings, context.ExcludedCertificates.ToList(), tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (result.IsSuccessful)
                        {
                            successful = true;
                        }
                        else if (result.IsUntrustedCertificate)
                        {
                            successful = await HandleCertificateErrorAsync(context, result);
                        }
                        else
                        {
                            retry = await HandleMailConnectionErrorAsync(context, result);
                        }
                    }
                }

                tokenSource = null;
            } while (retry);
            return successful;
        }

        /// <summary>
        /// Asks the context's ConnectionSettingsProvider for settings that authenticate with the
        /// stored credentials. On success, or when an untrusted certificate is accepted, the
        /// returned incoming and outgoing settings replace context.MailSettings. Other failures go
        /// to HandleMailAuthenticationErrorAsync and the method returns false; a cancelled request
        /// also returns false.
        /// </summary>
        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            bool authenticated = false;
            bool retry = false;
            do
            {
                retry = false;
                using (tokenSource = new CancellationTokenSource())
                {
                    var authenticationResult = await LoadingOperationAsync(() => context.ConnectionSettingsProvider.GetAuthenticatableSettings(context.MailPersonalData.Credentials, context.ExcludedCertificates, tokenSource.Token));
                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (authenticationResult.ConnectionResult.IsSuccessful)
                        {
                            authenticated = true;
                        }
                        else if (authenticationResult.ConnectionResult.IsUntrustedCertificate)
                        {
                            authenticated = await HandleCertificateErrorAsync(context, authenticationResult.ConnectionResult);
                        }
                        else
                        {
                            await HandleMailAuthenticationErrorAsync(context, authenticationResult.ConnectionResult);
                        }
                    }
                    if (authenticated)
                    {
                        context.MailSettings = new MailConnectionSettingsPair(authenticationResult.IncomingSettings, authenticationResult.OutgoingSettings);
                    }
                }
                tokenSource = null;
            }
            while (retry);
            return authenticated;
        }

        protected override async Task<bool> TryTransitionToPageAsync(AccountWizardContext context, AccountWizardPage next)
        {
            bool successfulConnection = true;
            if (next != AccountWizardPage.ManualSetup)
            {
                // The && short-circuits, so authentication is tried only after the connection test
                // succeeds, and choosing manual setup skips both.
                successfulConnection = await TryConnect(context) && await TryAuthenticate(context);
            }
            return successfulConnection;
        }

        protected override Task PageShownAsync(AccountWizardContext context)
        {
            // True when earlier steps already found mail server settings.
            IsKnownServer = context.MailSettings != null;
            EmailAddress = context.MailPersonalData.EmailAddress;
            ServerProviderType = context.ServerProviderType;
            DisplayName = context.MailPersonalData.DisplayName;
            // Restored from the incoming credentials built on an earlier pass, or null when no
            // credentials exist yet.
            Password = context.MailPersonalData.Credentials?.IncomingCredentials?.Password;
            // Set last because its setter validates Password again against the restored flag,
            // while the Password setter above could only check against the old one.
            IsSetupManuallySelected = context.ManualSetup;
            return base.PageShownAsync(context);
        }

        /// <summary>
        /// Disposes any cancellation source still held by a running test; the flag makes repeated
        /// calls do nothing.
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
    }
}
