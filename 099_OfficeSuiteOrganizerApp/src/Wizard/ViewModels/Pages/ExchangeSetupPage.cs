/*
 * Collects an Exchange server URL, user name and password on one wizard page, writes them into the
 * shared AccountWizardContext on Next, and lets the page be left only if a sign-in test passes.
 * When the page is shown, the fields are filled from the context's email address, stored incoming
 * password and incoming server address. On transition, the same user name and password become both
 * the incoming and the outgoing credentials. The context service then derives the mail, calendar
 * and contacts settings from the URL, a connection step runs, and an authentication loop gives the
 * final answer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    internal class ExchangeSetupPage : AccountPageViewModel
    {
        private readonly ILocalizationService localizationService;
        private readonly IExchangeAccountWizardContextService exchangeAccountWizardContextService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        /// <summary>
        /// Holds the source for the authentication test in progress; a new one is created for each
        /// attempt and the field is set back to null after it.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private string url;
        private string username;
        private string password;

        public ExchangeSetupPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localizationService,
            IDispatcher dispatcher,
            IHelpService helpService,
            IExchangeAccountWizardContextService exchangeAccountWizardContextService,
            IAccountWizardConnectionTester accountWizardConnectionTester)
            : base(router, context, logger, localizationService, dispatcher, helpService)
        {
            this.localizationService = localizationService;
            this.exchangeAccountWizardContextService = exchangeAccountWizardContextService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;

            // The URL must be non-empty and an absolute URI; the user name and password only need
            // to be non-empty.
            ValidationRules[nameof(Url)] = ValidateUri;
            ValidationRules[nameof(Username)] = ValidateNonEmptyString;
            ValidationRules[nameof(Password)] = ValidateNonEmptyString;

            // Starts off and is switched on only by NextExecuted, so these rules come into force
            // from the first Next onward.
            RunValidation = false;
        }

        public string Url
        {
            get => url;
            set => ValidateAndSet(ref url, value);
        }

        public string Username
        {
            get => username;
            set => ValidateAndSet(ref username, value);
        }

        public string Password
        {
            get => password;
            set => ValidateAndSet(ref password, value);
        }

        /// <summary>
        /// Fixed at false, so the context and both settings calls below always take the
        /// password-based path on this page.
        /// </summary>
        public bool IsOAuth => false;

        protected override Task NextExecuted()
        {
            RunValidation = true;
            return base.NextExecuted();
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            // A value that is not a string becomes null through the cast and so counts as empty.
            if (string.IsNullOrEmpty(value as string))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        private IEnumerable<ValidationResult> ValidateUri(object value)
        {
            var valueAsString = value as string;

            if (string.IsNullOrEmpty(valueAsString))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
                // Stops here so an empty value reports only "required" and never also "URL not
                // valid"; at most one message is produced.
                yield break;
            }

            // A bare host name with no scheme is not an absolute URI and fails here; the same host
            // with a scheme in front passes.
            if (!global::System.Uri.TryCreate(valueAsString, UriKind.Absolute, out _))
            {
                yield return new ValidationResult(OfficeStrings.OSM_UrlNotValid);
            }
        }

        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            Username = context.MailPersonalData.EmailAddress;
            // If Credentials or IncomingCredentials is null, the password becomes null rather than
            // throwing.
            Password = context.MailPersonalData.Credentials?.IncomingCredentials?.Password;

            // Without incoming settings the URL is reset to empty, so no value from an earlier
            // visit is left in the field.
            if (context.MailSettings?.IncomingSettings != null)
            {
                Url = context.MailSettings.IncomingSettings.ServerSettings.ServerAddress;
            }
            else
            {
                Url = string.Empty;
            }

            return base.PageShownAsync(context);
        }

        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            // Written first so the settings calls below and later pages see the same flag.
            context.IsOAuth = IsOAuth;

            context.MailPersonalData.Credentials = new MailCredentialsPair(
                new MailCredentials(Username, Password),
                new MailCredentials(Username, Password));

            // Mail settings must be set before authenticating, because TryAuthenticate reads
            // context.MailSettings.IncomingSettings.
            exchangeAccountWizardContextService.SetMailSettings(context, IsOAuth, Url);
            exchangeAccountWizardContextService.SetCalendarAndContactsSettings(context, IsOAuth);

            var canTransition = false;

            // TryConnect always yields true here, so authentication alone decides whether the page
            // can be left.
            if (await TryConnect(context))
            {
                canTransition = await TryAuthenticate(context);
            }

            return canTransition;
        }

        private Task<bool> TryConnect(AccountWizardContext context)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Repeats the test only while the server-not-found handler asks for a retry. The result is
        /// true on success, or when the certificate handler returns true. An unsupported server
        /// version or any other failure leaves it false and ends the loop.
        /// </summary>
        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            var successful = false;
            var retry = false;

            do
            {
                using (tokenSource = new CancellationTokenSource())
                {
                    retry = false;

                    var connectionStatus = await LoadingOperationAsync(() =>
                        accountWizardConnectionTester.TestMailAuthentication(
                            context.MailSettings.IncomingSettings,
                            context.MailPersonalData.Credentials.IncomingCredentials,
                            context.ExcludedCertificates.ToList(),
                            tokenSource.Token));

                    // If the source was cancelled, the returned status is ignored, and the method
                    // returns false without a retry.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (connectionStatus.IsSuccessful)
                        {
                            successful = true;

                            if (!string.IsNullOrEmpty(connectionStatus.DisplayName))
                            {
                                // An empty display name from the server keeps whatever name the
                                // context already had.
                                context.MailPersonalData.DisplayName = connectionStatus.DisplayName;
                            }
                        }
                        else if (connectionStatus.IsUntrustedCertificate)
                        {
                            successful = await HandleCertificateErrorAsync(context, connectionStatus);
                        }
                        else if (connectionStatus.IsUnsupportedServerVersion)
                        {
                            await HandleUnsupportedServerErrorAsync(context);
                        }
                        else if (connectionStatus.IsServerNotFound)
                        {
                            // The handler's answer decides whether another pass is made with a
                            // fresh token source.
                            retry = await HandleMailConnectionErrorAsync(context, connectionStatus);
                        }
                        else
                        {
                            await HandleMailAuthenticationErrorAsync(context, connectionStatus);
                        }
                    }
                }

                // calls simulating a dispose outside of `using`
                // to avoid the catastrophic consequencies of .Dispose() within the using statement
                tokenSource = null;
            }
            while (retry);

            // False unless a pass ended in success or an accepted certificate.
            return successful;
        }
    }
}
