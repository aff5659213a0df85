/*
 * Edits the Graph server address of a mail account and runs an on-demand authentication test
 * against it. LoadAsync copies the account's incoming server address into Uri. The test command
 * fetches an OAuth access token, uses it as the password for a Graph authentication test, and
 * reports the outcome in a dialog; it runs the test again when the user accepts an untrusted
 * certificate. The testConnectionCts field is shared by the running test, the cancel command and
 * DeactivateAsync, and is non-null only while a token fetch or a test attempt is in flight.
 * UpdateSourceAsync reconnects the account and starts a background sync.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ILogger = OfficeSuite.Framework.ILogger;
using Notification = QuareFen.Wpf.InteractionRequest.Notification;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    public class GraphSettingsViewModel : ValidationSettingsViewModelBase
    {
        private readonly Account account;
        private readonly IDispatcher dispatcher;
        private readonly IApplication application;
        private readonly IAccountSettingsContext accountSettingsContext;
        private readonly ILocalizationService localization;
        private readonly ILogger logger;
        /// <summary>
        /// Creates a disposable scope for each test run. The Graph connection tester is taken from
        /// that scope, and the scope is disposed when the test method exits.
        /// </summary>
        private readonly Func<Account, IAccountSettingsScope> accountSettingsScopeFactory;
        private readonly IHelpService helpService;

        private string uri;
        /// <summary>
        /// Holds the source of the current test only while a token fetch or an attempt runs, and is
        /// null otherwise. The cancel command and DeactivateAsync cancel through it, so a null
        /// value makes both do nothing.
        /// </summary>
        private CancellationTokenSource testConnectionCts;
        private bool isConnectionTestInProgress;

        public GraphSettingsViewModel(Account account, IDispatcher dispatcher, IApplication application, IAccountSettingsContext accountSettingsContext, ILocalizationService localization, ILogger logger, Func<Account, IAccountSettingsScope> accountSettingsScopeFactory, IHelpService helpService)
        {
            this.account = account;
            this.dispatcher = dispatcher;
            this.application = application;
            this.accountSettingsContext = accountSettingsContext;
            this.localization = localization;
            this.logger = logger;
            this.accountSettingsScopeFactory = accountSettingsScopeFactory;
            this.helpService = helpService;

            TestConnectionCommand = new DelegateCommand(OnTestConnectionCommandExecuted);
            CancelTestConnectionCommand = new DelegateCommand(() => testConnectionCts?.Cancel());
        }

        public string Uri
        {
            get => uri;
            // Set only by LoadAsync; the test reads it as the Graph server address.
            private set => SetProperty(ref uri, value);
        }

        public ICommand TestConnectionCommand { get; }

        public ICommand CancelTestConnectionCommand { get; }

        public bool IsConnectionTestInProgress
        {
            get => isConnectionTestInProgress;
            set => SetProperty(ref isConnectionTestInProgress, value);
        }

        private void OnTestConnectionCommandExecuted()
        {
            // The handler does not await the test. The task is passed to Forget with the logger,
            // and the returned ConnectionTestResult is discarded.
            TestConnectionAsync().Forget(logger);
        }

        /// <summary>
        /// Returns the result of the last attempt, or null when that attempt was canceled or threw.
        /// The token is fetched once, before the loop, so a retry after accepting a certificate
        /// reuses the same access token.
        /// </summary>
        private async Task<ConnectionTestResult> TestConnectionAsync()
        {
            // Assigning the field inside the using makes the source reachable by the cancel
            // command. The local copy taken below keeps a reference so the field can be restored
            // on each retry after the finally block clears it.
            using (testConnectionCts = new CancellationTokenSource())
            using (var accountSettingsScope = accountSettingsScopeFactory(account))
            using (var cancellationTokenTaskSource = new CancellationTokenTaskSource(testConnectionCts.Token))
            {
                var cancellationToken = testConnectionCts.Token;
                var currentTestCts = testConnectionCts;
                string errorMessage = null;
                ConnectionTestResult authenticationTestResult = null;
                bool repeatConnectionTest = false;

                var mailAccount = application.GetAccount<IMailAccount>(account);
                var username = mailAccount.IncomingUsername;
                string password;
                try
                {
                    // If fetching the token fails or is canceled, the field is cleared before
                    // rethrowing so no stale source remains. The exception reaches Forget, no
                    // dialog is shown, and IsConnectionTestInProgress never became true.
                    password = await mailAccount.GetOAuthAccessTokenAsync(cancellationToken);
                }
                catch
                {
                    testConnectionCts = null;
                    throw;
                }

                // Runs once, plus once more each time the user accepts an untrusted certificate.
                // The accepted certificate is then in the allowed list passed to the next attempt.
                do
                {
                    repeatConnectionTest = false;
                    authenticationTestResult = null;
                    // Restores the source that the previous attempt's finally block cleared, so
                    // the cancel command works during a retry.
                    testConnectionCts = currentTestCts;
                    IsConnectionTestInProgress = true;

                    try
                    {
                        var connectionTester = accountSettingsScope.GetConnectionTester(ServerType.Graph);
                        var connectionSettings = new MailConnectionSettings(
                            new MailServerSettings(ServerType.Graph, Uri, 0, MailSecureSocketOptions.Auto),
                            false,
                            true,
                            Enumerable.Empty<string>(),
                            true);

                        var authenticationTestResultTask = connectionTester.TestAuthenticateAsync(connectionSettings, username, password, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), cancellationToken);
                        // If the cancel task wins, ThrowIfCancellationRequested raises
                        // OperationCanceledException, which is caught below without a dialog.
                        // Otherwise the tester's task has finished, and awaiting it yields its
                        // result or rethrows its exception.
                        await Task.WhenAny(authenticationTestResultTask, cancellationTokenTaskSource.Task);
                        cancellationToken.ThrowIfCancellationRequested();
                        authenticationTestResult = await authenticationTestResultTask;
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message;
                    }
                    finally
                    {
                        // Cleared before any dialog is shown, so canceling while a result dialog
                        // is open does nothing.
                        testConnectionCts = null;
                        IsConnectionTestInProgress = false;
                    }

                    try
                    {
                        // A result is classified in order: success, untrusted certificate,
                        // authentication error, then any other failure as an unreachable URL. Each
                        // continue jumps to the loop condition, which is true only after the
                        // certificate dialog returned true.
                        if (authenticationTestResult is not null)
                        {
                            if (authenticationTestResult.IsSuccessful)
                            {
                                await accountSettingsContext.RaiseNotificationDialogInteraction(new Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, OfficeStrings.OSM_TestConnectionSuccessfull));

                                continue;
                            }

                            if (authenticationTestResult.IsUntrustedCertificate)
                            {
                                // The user's answer becomes the loop condition: Yes retries the
                                // test, and any other answer ends the loop.
                                repeatConnectionTest = await ShowUntrustedCertificateWarningDialog(account, authenticationTestResult.UntrustedCertificate, cancellationToken);

                                continue;
                            }

                            if (authenticationTestResult.IsAuthenticationError)
                            {
                                await ShowErrorMessage(OfficeStrings.OSM_AuthenticationWithUserPassFailed, cancellationToken);

                                continue;
                            }

                            await ShowErrorMessage(OfficeStrings.OSM_UnableToConnectToURLErrorMessage, cancellationToken);

                            continue;
                        }

                        // Reached only when no result was obtained. A cancel leaves errorMessage
                        // null and ends silently, while an exception from the tester shows its
                        // message.
                        if (errorMessage is not null)
                        {
                            await accountSettingsContext.RaiseNotificationDialogInteraction(new Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, errorMessage));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
                while (repeatConnectionTest);

                return authenticationTestResult;
            }
        }

        /// <summary>
        /// Shows the message with a help option and opens help only when the user picks Help.
        /// </summary>
        private async Task ShowErrorMessage(string errorMessage, CancellationToken cancellationToken)
        {
            var notification = new Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, errorMessage);

            var helpDialogResult = await accountSettingsContext.RaiseHelpInteractionRequest(notification);

            if (helpDialogResult == HelpDialogResult.Help)
            {
                helpService.ShowHelp();
            }
        }

        /// <summary>
        /// Asks the user, on the dispatcher, whether to accept the certificate. Yes with the
        /// checkbox ticked adds it to the permanent allowed list, and Yes without the checkbox adds
        /// it for the session only; both return true, and any other answer returns false. Unwrap
        /// flattens the nested task that InvokeAsync returns for the async lambda into the inner
        /// bool task.
        /// </summary>
        private async Task<bool> ShowUntrustedCertificateWarningDialog(Account account, CertificateInfo certificateInfo, CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);

            var confirmation = new Notification(OfficeStrings.OSM_AllowUntrustedCertificateTitle, string.Format(OfficeStrings.OSM_AllowUntrustedCertificateMessage, mailAccount.MailAddress));

            return await dispatcher.InvokeAsync(async () =>
            {
                bool acceptUntrustedCertificate = false;

                var result = await accountSettingsContext.RaiseAcceptInvalidCertificateConfirmationRequest(confirmation);

                if (result.MessageBoxResult == MessageBoxResult.Yes)
                {
                    if (result.CheckboxChecked)
                    {
                        mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificatePermanent(certificateInfo);
                    }
                    else
                    {
                        mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificateSession(certificateInfo);
                    }

                    acceptUntrustedCertificate = true;
                }

                return acceptUntrustedCertificate;
            }).Unwrap();
        }

        public override Task DeactivateAsync(CancellationToken cancellationToken)
        {
            // Cancels a running test, if any, before the base deactivation runs.
            testConnectionCts?.Cancel();

            return base.DeactivateAsync(cancellationToken);
        }

        public override Task LoadAsync(CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);

            // Only the incoming server address is loaded; no other account value is shown here.
            Uri = mailAccount.IncomingServerAddress;

            return Task.CompletedTask;
        }

        public override Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            return base.ValidateAsync(cancellationToken);
        }

        /// <summary>
        /// Uri is not written back to the account here. The account is taken offline and then back
        /// online, in that order. The sync is started without awaiting and with
        /// CancellationToken.None, so it is not bound to the caller's token.
        /// </summary>
        public override async Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            var organizerAccount = application.GetAccount(account);
            var mailAccount = application.GetAccount<IMailAccount>(account);

            await organizerAccount.GoOfflineAsync(OfflineReason.UserRequested, cancellationToken);
            await organizerAccount.GoOnlineAsync(cancellationToken);

            mailAccount.SynchronizeAsync(CancellationToken.None).Forget(logger);
        }
    }
}
