/*
 * Lets the user enter incoming and outgoing mail server details through two child view models. It
 * fills them from the context when shown, and on Next rebuilds the context's settings and
 * credentials from the form. A connection test and then an authentication test run in turn, each
 * in a loop that uses the shared tokenSource field. OnTransitioningToPreviousPage cancels that
 * source, so leaving backwards abandons a test in progress and makes it return false. Dispose
 * releases a source that is still assigned. Validation starts only once Next is first pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class ManualSetupPage : AccountPageViewModel, IDisposable
    {
        /// <summary>
        /// Filled from the first localization parameter, the same one the child view models get;
        /// the base class receives the second.
        /// </summary>
        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        /// <summary>
        /// Non-null only while a test is running; shared by both test loops,
        /// OnTransitioningToPreviousPage and Dispose.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private bool disposedValue;
        /// <summary>
        /// Set to true on every show and written into both incoming and outgoing settings.
        /// </summary>
        private bool saveSent;
        /// <summary>
        /// Carried over from loaded incoming settings so rebuilding them on Next keeps the value;
        /// false if none were loaded.
        /// </summary>
        private bool supportsOAuth;
        /// <summary>
        /// Also carried over from loaded incoming settings; stays empty when the context had none.
        /// </summary>
        private IEnumerable<string> excludeFolders = Enumerable.Empty<string>();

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

            IncomingServer = new IncomingMailServerViewModel(localizationService);
            OutgoingServer = new OutgoingMailServerViewModel(localizationService);

            RunValidation = false;
        }

        /// <summary>
        /// Yields both server view models so the base validation covers their fields as well as
        /// this page's.
        /// </summary>
        public override IEnumerable<ValidatableBase> ValidatableChildren
        {
            get
            {
                yield return IncomingServer;
                yield return OutgoingServer;
            }
        }

        public IncomingMailServerViewModel IncomingServer { get; }

        public OutgoingMailServerViewModel OutgoingServer { get; }

        /// <summary>
        /// True when either child reports itself dirty.
        /// </summary>
        public bool HasChanges => IncomingServer.Dirty || OutgoingServer.Dirty;

        protected override Task NextExecuted()
        {
            // Turned on before the base call, so the rules of the page and its children apply from
            // the first Next.
            RunValidation = true;
            return base.NextExecuted();
        }

        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            // Raised around the programmatic fill and lowered once it is done, so the flags cover
            // only these assignments and not the user's edits.
            IncomingServer.UpdatingInternally = true;
            OutgoingServer.UpdatingInternally = true;

            // Both incoming and outgoing settings are required; with either missing, the form is
            // reset instead.
            if (context.MailSettings?.IncomingSettings != null && context.MailSettings?.OutgoingSettings != null)
            {
                // First throws if no mail type matches the stored server type, while
                // FirstOrDefault leaves the security type null when none matches.
                IncomingServer.IncomingMail = IncomingServer.MailTypes.First(x => (ServerType)x.EnumValue == context.MailSettings.IncomingSettings.ServerSettings.ServerType);
                IncomingServer.SecurityType = IncomingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == context.MailSettings.IncomingSettings.ServerSettings.SocketOptions);
                IncomingServer.ServerAddress = context.MailSettings.IncomingSettings.ServerSettings.ServerAddress;
                IncomingServer.ServerPort = context.MailSettings.IncomingSettings.ServerSettings.ServerPort;
                // Only Credentials is null-checked: null credentials give a null user name, but a
                // null IncomingCredentials would throw.
                IncomingServer.Username = context.MailPersonalData.Credentials?.IncomingCredentials.Username;
                IncomingServer.Password = context.MailPersonalData.Credentials?.IncomingCredentials.Password;

                OutgoingServer.SecurityType = OutgoingServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == context.MailSettings.OutgoingSettings.ServerSettings.SocketOptions);
                OutgoingServer.ServerAddress = context.MailSettings.OutgoingSettings.ServerSettings.ServerAddress;
                OutgoingServer.ServerPort = context.MailSettings.OutgoingSettings.ServerSettings.ServerPort;
                OutgoingServer.Username = context.MailPersonalData.Credentials?.OutgoingCredentials.Username;
                OutgoingServer.Password = context.MailPersonalData.Credentials?.OutgoingCredentials.Password;

                supportsOAuth = context.MailSettings.IncomingSettings.SupportsOAuth;

                excludeFolders = context.MailSettings.IncomingSettings.ExcludeFolders;
            }
            else
            {
                // After a reset, the stored password is put back, so a password entered earlier is
                // kept.
                IncomingServer.ResetData();
                IncomingServer.Password = context.MailPersonalData.Credentials?.IncomingCredentials.Password;

                OutgoingServer.ResetData();
                OutgoingServer.Password = context.MailPersonalData.Credentials?.OutgoingCredentials.Password;
            }

            saveSent = true;

            IncomingServer.UpdatingInternally = false;
            OutgoingServer.UpdatingInternally = false;

            return base.PageShownAsync(context);
        }

        /// <summary>
        /// The servers and credentials of the form become the context's mail settings; the page is left only when
        /// the connection and then the sign-in test pass.
        /// </summary>
        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            // Incoming uses the chosen server type, and outgoing is always SMTP. Both halves share
            // saveSent, supportsOAuth and the excluded folders, and each takes its own
            // RequiresAuthentication.
            context.MailSettings = new MailConnectionSettingsPair(
                new MailConnectionSettings(
                    new MailServerSettings((ServerType)IncomingServer.IncomingMail.EnumValue, IncomingServer.ServerAddress, IncomingServer.ServerPortValue, IncomingServer.SecurityType.EnumValue),
                    saveSent, supportsOAuth, excludeFolders, IncomingServer.RequiresAuthentication),
                new MailConnectionSettings(
                    new MailServerSettings(ServerType.Smtp, OutgoingServer.ServerAddress, OutgoingServer.ServerPortValue, OutgoingServer.SecurityType.EnumValue),
                    saveSent, supportsOAuth, excludeFolders, OutgoingServer.RequiresAuthentication));
            // Each direction gets its own user name and password, unlike the single pair on the
            // Exchange page.
            context.MailPersonalData.Credentials = new MailCredentialsPair(
                new MailCredentials(IncomingServer.Username, IncomingServer.Password),
                new MailCredentials(OutgoingServer.Username, OutgoingServer.Password));

            // The && short-circuits, so authentication is tried only after the connection test
            // succeeds.
            return await TryConnect(context) && await TryAuthenticate(context);
        }

        /// <summary>
        /// Repeats the connection test while the connection-error handler returns true. An
        /// untrusted certificate instead takes the certificate handler's result as success, and
        /// that path never retries.
        /// </summary>
        private async Task<bool> TryConnect(AccountWizardContext context)
        {
            var successful = false;
            var retry = false;

            do
            {
                using (tokenSource = new CancellationTokenSource())
                {
                    retry = false;

                    var connectionStatus = await LoadingOperationAsync(() =>
                        accountWizardConnectionTester.TestMailConnection(
                            context.MailSettings,
                            context.ExcludedCertificates.ToList(),
                            tokenSource.Token));

                    // A cancelled source, for example after going back, discards the status and
                    // returns false.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (connectionStatus.IsSuccessful)
                        {
                            successful = true;
                        }

                        // Reached only on failure, because the previous check already handled
                        // success.
                        if (!connectionStatus.IsSuccessful)
                        {
                            if (connectionStatus.IsUntrustedCertificate)
                            {
                                successful = await HandleCertificateErrorAsync(context, connectionStatus);
                            }
                            else
                            {
                                retry = await HandleMailConnectionErrorAsync(context, connectionStatus);
                            }
                        }
                    }
                }

                // calls simulating a dispose outside of `using`
                // to avoid the catastrophic consequencies of .Dispose() within the using statement
                tokenSource = null;
            }
            while (retry);

            return successful;
        }

        /// <summary>
        /// Tests sign-in with both credentials. Success copies a non-empty server display name into
        /// the context, and an untrusted certificate defers to its handler. Any other failure is
        /// reported and leaves false. Nothing in the body sets retry to true, so one pass is made.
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
                            context.MailSettings,
                            context.MailPersonalData.Credentials,
                            context.ExcludedCertificates.ToList(),
                            tokenSource.Token));

                    // As in TryConnect, a cancelled test ignores the status and yields false.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (connectionStatus.IsSuccessful)
                        {
                            successful = true;

                            if (!string.IsNullOrEmpty(connectionStatus.DisplayName))
                            {
                                context.MailPersonalData.DisplayName = connectionStatus.DisplayName;
                            }
                        }
                        else if (connectionStatus.IsUntrustedCertificate)
                        {
                            successful = await HandleCertificateErrorAsync(context, connectionStatus);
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

            return successful;
        }

        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            // Cancels a test that is running; its loop then sees the cancellation after the await
            // and ends with false.
            tokenSource?.Cancel();

            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// Standard dispose pattern: disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only a source still assigned, which means one whose test is in progress, is
                    // disposed here.
                    tokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
