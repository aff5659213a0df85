/*
 * Edits an Exchange account's server address, user name and password, validates them, tests the
 * connection and writes the values back to the mail account. LoadAsync must run first: it wraps
 * the account's current values in change trackers, registers one writer per tracker with the
 * shared SourceUpdater, and adds validation rules. The user name and password rules are added only
 * for non-OAuth accounts. TestConnectionAsync runs from the test command, or from ValidateAsync
 * when a relevant field changed, and it repeats while the user accepts an untrusted certificate.
 * It shares testConnectionCts with the cancel command and DeactivateAsync. UpdateSourceAsync takes
 * the account offline and runs the writers, then brings the account online and starts a sync
 * unless the migration service reports that a reconnect is needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Configuration;
using QuareFen.Core.Contracts;
using QuareFen.Presentation.Settings;
using QuareFen.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.GraphMigration;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    public class ExchangeSettingsViewModel : ValidationSettingsViewModelBase
    {
        /// <summary>
        /// Pairs each tracked field with the method that copies it to the mail account; LoadAsync
        /// fills it and UpdateSourceAsync runs it.
        /// </summary>
        private readonly SourceUpdater sourceUpdater = new SourceUpdater();

        public ExchangeSettingsViewModel(
            Account account, 
            IDispatcher dispatcher,
            IApplication application,
            IAccountSettingsContext accountSettingsContext,
            ILocalizationService localization,
            OfficeSuite.Framework.ILogger logger,
            Func<Account, OfficeSuite.Organizer.Wpf.Interfaces.IAccountSettingsScope> accountSettingsScopeFactory,
            IHelpService helpService,
            IGraphMigrationService graphMigrationService)
        {
            this.account = account;
            this.dispatcher = dispatcher;
            this.application = application;
            this.accountSettingsContext = accountSettingsContext;
            this.localization = localization;
            this.logger = logger;
            this.accountSettingsScopeFactory = accountSettingsScopeFactory;
            this.helpService = helpService;
            this.graphMigrationService = graphMigrationService;

            TestConnectionCommand = new DelegateCommand(OnTestConnectionCommandExecuted);
            // Cancels only the source currently stored in testConnectionCts; when no attempt is
            // running the field is null and the command does nothing.
            CancelTestConnectionCommand = new DelegateCommand(() => { testConnectionCts?.Cancel(); });
        }

        private void OnTestConnectionCommandExecuted()
        {
            // Hands the running test and the logger to TaskExtensions.Forget, so the command
            // handler returns without awaiting the test.
            TaskExtensions.Forget(TestConnectionAsync(), logger);
        }

        /// <summary>
        /// Returns the result of the last attempt, or null when that attempt was cancelled or
        /// threw, and shows the outcome in a dialog; an exception while fetching the OAuth token is
        /// rethrown after the shared field is cleared.
        /// </summary>
        private async Task<OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult> TestConnectionAsync()
        {
            // The using blocks span every attempt, including retries. Storing the new source in
            // the field here lets the cancel command and DeactivateAsync reach it. The token task
            // source's Task is awaited alongside the test below, so the wait can end on
            // cancellation.
            using (testConnectionCts = new CancellationTokenSource())
            using (var accountSettingsScope = accountSettingsScopeFactory(account))
            using (var cancellationToken = new CancellationTokenTaskSource(testConnectionCts.Token))
            {
                // These local copies survive the field being set to null in finally, so a retry
                // can restore the field and keep using the same token.
                var cancellationTaskToken = testConnectionCts.Token;
                var currentTestCts = testConnectionCts;

                string errorMessage = null;
                OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult authenticationTestResult = null;
                bool repeatConnectionTest = false;
                var mailAccount = application.GetAccount<IMailAccount>(account);

                // OAuth accounts test with the stored incoming user name and an access token in
                // the password slot; password accounts use the values being edited, which may not
                // be saved yet.
                string username = mailAccount.IsOauth ? mailAccount.IncomingUsername : Username;
                string password;
                try
                {
                    password = mailAccount.IsOauth ? await mailAccount.GetOAuthAccessTokenAsync(cancellationTaskToken) : Password;
                }
                catch
                {
                    // The field is cleared before rethrowing so the cancel command and
                    // DeactivateAsync don't reach a source that the using block is about to
                    // dispose.
                    testConnectionCts = null;
                    throw;
                }

                do
                {
                    // Reset on every attempt: a result from the certificate attempt must not be
                    // reused, and the field is restored because the previous finally cleared it.
                    repeatConnectionTest = false;
                    authenticationTestResult = null;
                    testConnectionCts = currentTestCts;
                    IsConnectionTestInProgress = true;

                    try
                    {
                        IConnectionTester connectionTester = accountSettingsScope.GetConnectionTester(ServerType.Exchange);
                        // Built from the Uri property, so the edited address is what gets tested,
                        // not the saved one.
                        var connectionSettings = new MailConnectionSettings(
                            new MailServerSettings(ServerType.Exchange, this.Uri, 0, MailSecureSocketOptions.Auto),
                            false, mailAccount.IsOauth, Enumerable.Empty<string>(), true);

                        // The allowed untrusted certificates are read again on each attempt, so a
                        // certificate accepted in the dialog below counts on the retry.
                        var authenticationTestResultTask =
                            connectionTester.TestAuthenticateAsync(
                                connectionSettings,
                                username, password,
                                mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(),
                                cancellationTaskToken);

                        // Waits for whichever finishes first, the test or cancellation. The next
                        // line turns a cancel into OperationCanceledException, which the first
                        // catch swallows, and the result stays null.
                        await Task.WhenAny(authenticationTestResultTask, cancellationToken.Task);

                        cancellationTaskToken.ThrowIfCancellationRequested();

                        // Reached only when not cancelled; awaiting the finished task gives its
                        // result or rethrows its exception into the catch below.
                        authenticationTestResult = await authenticationTestResultTask;
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception exception)
                    {
                        // Kept for the notification below, which is shown only when no result came
                        // back.
                        errorMessage = exception.Message;
                    }
                    finally
                    {
                        // The source is disposed when the using block ends, so the field is
                        // cleared here to stop the cancel command and deactivation from touching
                        // it afterwards. A retry sets it again, so the second attempt can be
                        // cancelled.
                        testConnectionCts = null;
                        // Cleared before any result dialog opens, so the progress state has ended
                        // when the outcome is shown.
                        IsConnectionTestInProgress = false;
                    }

                    try
                    {
                        // Outcomes are checked in order: success, untrusted certificate,
                        // authentication error, then any other failure. Only the certificate
                        // branch can set repeatConnectionTest.
                        if (authenticationTestResult != null)
                        {
                            if (authenticationTestResult.IsSuccessful)
                            {
                                await accountSettingsContext.RaiseNotificationDialogInteraction(
                                    new QuareFen.Wpf.InteractionRequest.Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, OfficeStrings.OSM_TestConnectionSuccessfull));
                            }
                            else if (authenticationTestResult.IsUntrustedCertificate)
                            {
                                // True only when the user accepts the certificate, which restarts
                                // the loop with that certificate allowed.
                                repeatConnectionTest = await ShowUntrustedCertificateWarningDialog(account, authenticationTestResult.UntrustedCertificate, cancellationTaskToken);
                            }
                            else if (authenticationTestResult.IsAuthenticationError)
                            {
                                await ShowErrorMessage(OfficeStrings.OSM_AuthenticationWithUserPassFailed, cancellationTaskToken);
                            }
                            else
                            {
                                await ShowErrorMessage(OfficeStrings.OSM_UnableToConnectToURLErrorMessage, cancellationTaskToken);
                            }
                        }
                        else if (errorMessage != null)
                        {
                            // A thrown error gets a plain notification, not the help dialog that
                            // failed results get.
                            await accountSettingsContext.RaiseNotificationDialogInteraction(
                                new QuareFen.Wpf.InteractionRequest.Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, errorMessage));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                } while (repeatConnectionTest);

                // Null when the last attempt was cancelled or threw; ValidateAsync counts null as
                // a failure.
                return authenticationTestResult;
            }
        }

        /// <summary>
        /// Shows the message in a dialog that offers help, and opens the help service when the user
        /// picks Help.
        /// </summary>
        private async Task ShowErrorMessage(string errorMessage, CancellationToken cancellationToken)
        {
            var dialogNotification = new QuareFen.Wpf.InteractionRequest.Notification(OfficeStrings.OSM_TestConnectionDialogResultTitle, errorMessage);
            var result = await accountSettingsContext.RaiseHelpInteractionRequest(dialogNotification);

            if(result == HelpDialogResult.Help)
            {
                helpService.ShowHelp();
            }
        }

        /// <summary>
        /// Asks the user whether to trust the certificate. Yes stores it for the session, or
        /// permanently when the checkbox is ticked, and returns true; any other answer stores
        /// nothing and returns false.
        /// </summary>
        private async Task<bool> ShowUntrustedCertificateWarningDialog(Account account, CertificateInfo certificateInfo, CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);

            var confirmation = new QuareFen.Wpf.InteractionRequest.Notification(
                OfficeStrings.OSM_AllowUntrustedCertificateTitle,
                string.Format(OfficeStrings.OSM_AllowUntrustedCertificateMessage, mailAccount.MailAddress));

            // The async lambda makes InvokeAsync yield a nested task; Unwrap returns the inner
            // one, so the caller awaits the user's answer and not just the opening of the dialog.
            return await dispatcher.InvokeAsync(async () =>
            {
                bool acceptUntrustedCertificate = false;

                var confirmationRequestResult =  await accountSettingsContext.RaiseAcceptInvalidCertificateConfirmationRequest(confirmation);
                if (confirmationRequestResult.MessageBoxResult == MessageBoxResult.Yes)
                {
                    if (confirmationRequestResult.CheckboxChecked)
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
            // Cancels an attempt still running when the page is left; otherwise the field is null
            // and nothing happens.
            testConnectionCts?.Cancel();
            return base.DeactivateAsync(cancellationToken);
        }

        public override Task LoadAsync(CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);

            // Each field is wrapped with the value loaded from the account and paired right away
            // with the method that writes it back.
            uri = new ChangeTracking<string>(mailAccount.IncomingServerAddress);
            sourceUpdater.Add(uri, UpdateUriSourceAsync);

            username = new ChangeTracking<string>(mailAccount.IncomingUsername);
            sourceUpdater.Add(username, UpdateUserNameAsync);

            password = new ChangeTracking<string>(mailAccount.IncomingPassword);
            sourceUpdater.Add(password, UpdatePasswordAsync);

            IsOAuth = mailAccount.IsOauth;

            Validation.AddRule(nameof(Uri), ValidateUri);
            // For OAuth accounts only the address is validated; the user name and password carry
            // no rules.
            if (IsOAuth == false)
            {
                Validation.AddRule(nameof(Username), ValidateNonEmptyString);
                Validation.AddRule(nameof(Password), ValidateNonEmptyString);
            }

            return Task.CompletedTask;
        }

        private IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> ValidateNonEmptyString(
            object value)
        {
            // A value that isn't a string becomes null through the as cast and counts as empty.
            // Null and "" give FieldRequired, while " " passes.
            var text = value as string;
            if (text == null || string.IsNullOrEmpty(text))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        private IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> ValidateUri(
            object value)
        {
            var text = value as string;
            // Empty text gives FieldRequired. Any other text must parse as an absolute URI, so a
            // host name with no scheme fails with OSM_UrlNotValid.
            if (string.IsNullOrEmpty(text))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
            else
            {
                if (!System.Uri.TryCreate(text, UriKind.Absolute, out var _))
                {
                    yield return new ValidationResult(OfficeStrings.OSM_UrlNotValid);
                }
            }
        }

        public override async Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            // The connection is tested only when the base rules pass, so an invalid address is
            // never sent to the tester.
            bool validationResult = await base.ValidateAsync(cancellationToken);

            if (validationResult)
            {
                // Credential changes force a test only for password accounts; for OAuth accounts
                // only an address change does.
                if (uri.IsChanged
                    || (!IsOAuth && (username.IsChanged || password.IsChanged)))
                {
                    // A null result from a cancelled or failed test counts as false through the ==
                    // true comparison.
                    validationResult = (await TestConnectionAsync())?.IsSuccessful == true;
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Called only by the SourceUpdater, with the UpdateSourceContext built in
        /// UpdateSourceAsync; a context of any other type fails the cast.
        /// </summary>
        private Task UpdatePasswordAsync(object context, CancellationToken arg2)
        {
            ((UpdateSourceContext) context).MailAccount.IncomingPassword = password.Value;
            return Task.CompletedTask;
        }

        private Task UpdateUserNameAsync(object context, CancellationToken arg2)
        {
            ((UpdateSourceContext) context).MailAccount.IncomingUsername = this.Username;
            return Task.CompletedTask;
        }

        private Task UpdateUriSourceAsync(object context, CancellationToken arg2)
        {
            ((UpdateSourceContext) context).MailAccount.IncomingServerAddress = this.Uri;
            return Task.CompletedTask;
        }

        public override async Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            // The account is taken offline before the writers change its connection settings, and
            // it comes back online only after they finish.
            var organizerAccount = application.GetAccount(account);
            var mailAccount = application.GetAccount<IMailAccount>(account);

            await organizerAccount.GoOfflineAsync(OfflineReason.UserRequested, cancellationToken);

            await sourceUpdater.UpdateSourceAsync(new UpdateSourceContext(mailAccount), cancellationToken);

            // When the migration service reports that a reconnect is needed, the account stays
            // offline after saving. Otherwise it goes online and a sync starts without being
            // awaited.
            if (!graphMigrationService.NeedsReconnect(mailAccount))
            {
                await organizerAccount.GoOnlineAsync(cancellationToken);
                // CancellationToken.None keeps the sync from depending on the save's token.
                var synchronizeTask = mailAccount.SynchronizeAsync(CancellationToken.None);
                TaskExtensions.Forget(synchronizeTask, logger);
            }
        }

        public string Uri
        {
            get => uri.Value;
            // ValidateAndSet writes by ref into the tracker's Value, so each edit changes the
            // tracked value directly.
            set => this.ValidateAndSet(Validation, ref uri.Value, value);
        }

        public string Username
        {
            get => username.Value;
            set => this.ValidateAndSet(Validation, ref username.Value, value);
        }

        public string Password
        {
            get => password.Value;
            set => this.ValidateAndSet(Validation, ref password.Value, value);
        }

        /// <summary>
        /// Set once in LoadAsync from the account; it decides which rules are added and which
        /// changes force a test.
        /// </summary>
        public bool IsOAuth { get; private set; }

        /// <summary>
        /// Carries the mail account to the writer methods through the SourceUpdater's object
        /// context.
        /// </summary>
        private class UpdateSourceContext
        {
            public UpdateSourceContext(IMailAccount mailAccount)
            {
                MailAccount = mailAccount;
            }

            public IMailAccount MailAccount { get; }
        }

        private readonly Account account;
        private readonly IDispatcher dispatcher;
        private readonly IApplication application;
        private readonly IAccountSettingsContext accountSettingsContext;
        private readonly ILocalizationService localization;
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly Func<Account, OfficeSuite.Organizer.Wpf.Interfaces.IAccountSettingsScope> accountSettingsScopeFactory;
        private readonly IHelpService helpService;
        private readonly IGraphMigrationService graphMigrationService;

        /// <summary>
        /// Non-null only while an attempt or its OAuth token fetch is running; TestConnectionAsync,
        /// the cancel command and DeactivateAsync all share it.
        /// </summary>
        private CancellationTokenSource testConnectionCts;
        private ChangeTracking<string> uri;
        private ChangeTracking<string> username;
        private ChangeTracking<string> password;
        private bool isConnectionTestInProgress;

        public System.Windows.Input.ICommand TestConnectionCommand { get; }
        public System.Windows.Input.ICommand CancelTestConnectionCommand { get; }

        /// <summary>
        /// Set true at the start of each attempt and false in that attempt's finally, before any
        /// result dialog.
        /// </summary>
        public bool IsConnectionTestInProgress
        {
            get => isConnectionTestInProgress;
            set => SetProperty(ref isConnectionTestInProgress, value);
        }
    }
}
