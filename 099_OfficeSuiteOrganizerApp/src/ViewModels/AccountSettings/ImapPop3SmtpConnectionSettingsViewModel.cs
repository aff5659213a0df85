/*
 * Edits the incoming and outgoing server settings of a mail account. LoadAsync creates the
 * incoming and outgoing server view models and fills them from the account, so it must run before
 * any other member reads them. When either server view model is dirty, ValidateAsync checks the
 * fields, then tests connecting to the incoming and then the outgoing server, then authenticating
 * in the same order, stopping at the first failure. UpdateSourceAsync writes the values back while
 * the account is offline, then reconnects and syncs in the background. An untrusted certificate
 * found by a test is offered to the user, and error dialogs are posted through the dispatcher
 * without waiting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ILogger = OfficeSuite.Framework.ILogger;
using Notification = QuareFen.Wpf.InteractionRequest.Notification;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1516:Elements should be separated by blank line", Justification = "Using same partial indentation")]
    public partial class ImapPop3SmtpConnectionSettingsViewModel : ValidationSettingsViewModelBase
    {
        private readonly Account account;
        private readonly IAccountSettingsContext accountSettingsContext;
        private readonly IApplication application;
        private readonly ILocalizationService localization;
        /// <summary>
        /// Yields a connection tester for a server type. The incoming tester depends on the
        /// selected mail type, and the outgoing one is always for SMTP.
        /// </summary>
        private readonly Func<ServerType, IConnectionTester> connectionTesterFactory;
        private readonly IDispatcher dispatcher;
        private readonly ILogger logger;
        private readonly IHelpService helpService;

        /// <summary>
        /// Last untrusted certificate reported by a connection or authentication test. It is
        /// written here and passed straight on to the warning dialog.
        /// </summary>
        private CertificateInfo certificate;
        private bool isLoading;
        private bool canEditCredentials;

        public ImapPop3SmtpConnectionSettingsViewModel(Account account, IAccountSettingsContext accountSettingsContext, IApplication application, ILocalizationService localization, Func<ServerType, IConnectionTester> connectionTesterFactory, IDispatcher dispatcher, ILogger logger, IHelpService helpService)
        {
            this.account = account;
            this.accountSettingsContext = accountSettingsContext;
            this.application = application;
            this.localization = localization;
            this.connectionTesterFactory = connectionTesterFactory;
            this.dispatcher = dispatcher;
            this.logger = logger;
            this.helpService = helpService;
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }

            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        public IncomingMailServerViewModel IncomingMailServer { get; private set; }

        public OutgoingMailServerViewModel OutgoingMailServer { get; private set; }

        /// <summary>
        /// Valid only after LoadAsync has created both server view models. False lets ValidateAsync
        /// and UpdateSourceAsync return without testing or saving anything.
        /// </summary>
        public bool ServerSettingsHasChanges => IncomingMailServer.Dirty || OutgoingMailServer.Dirty;

        /// <summary>
        /// Builds both settings from the current view model values and tests the incoming server
        /// first. The outgoing server is tested only when the incoming test returned true.
        /// </summary>
        private async Task<bool> TestConnection(CancellationToken cancellationToken)
        {
            var pair = GetMailConnectionPair();
            var incomingTester = connectionTesterFactory(pair.IncomingSettings.ServerSettings.ServerType);

            if (!await TestConnectionInternal(incomingTester, "incoming", pair.IncomingSettings, cancellationToken))
            {
                return false;
            }

            var outgoingTester = connectionTesterFactory(pair.OutgoingSettings.ServerSettings.ServerType);

            if (!await TestConnectionInternal(outgoingTester, "outgoing", pair.OutgoingSettings, cancellationToken))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For OAuth accounts the access token replaces the passwords typed for both servers; for
        /// other accounts the view model passwords are used. A failed or canceled token fetch
        /// returns false with no dialog. Outgoing authentication is tried only after incoming
        /// authentication succeeded.
        /// </summary>
        private async Task<bool> TestAuthentication(CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);
            string overridePassword;

            try
            {
                overridePassword = mailAccount.IsOauth ? await mailAccount.GetOAuthAccessTokenAsync(cancellationToken) : null;
            }
            catch (Exception)
            {
                return false;
            }

            var incomingPassword = IncomingMailServer.Password;

            if (overridePassword is not null)
            {
                incomingPassword = overridePassword;
            }

            var pair = GetMailConnectionPair();
            var incomingTester = connectionTesterFactory(pair.IncomingSettings.ServerSettings.ServerType);

            if (!await TestAuthenticateInternal(incomingTester, pair.IncomingSettings, IncomingMailServer.Username, incomingPassword, "incoming", cancellationToken))
            {
                return false;
            }

            var outgoingPassword = OutgoingMailServer.Password;

            if (overridePassword is not null)
            {
                outgoingPassword = overridePassword;
            }

            var outgoingTester = connectionTesterFactory(pair.OutgoingSettings.ServerSettings.ServerType);

            return await TestAuthenticateInternal(outgoingTester, pair.OutgoingSettings, OutgoingMailServer.Username, outgoingPassword, "outgoing", cancellationToken);
        }

        /// <summary>
        /// Takes the server type from the selected incoming mail type and the port from
        /// ServerPortValue. SecurityType and IncomingMail must be selected, since their EnumValue
        /// is read directly.
        /// </summary>
        private MailConnectionSettings GetIncomingSettings()
        {
            return new MailConnectionSettings(new MailServerSettings(IncomingMailServer.IncomingMail.EnumValue.GetServerType(), IncomingMailServer.ServerAddress, IncomingMailServer.ServerPortValue, IncomingMailServer.SecurityType.EnumValue), true, IncomingMailServer.IsOAuth, Enumerable.Empty<string>(), IncomingMailServer.RequiresAuthentication);
        }

        /// <summary>
        /// Always uses the SMTP server type, and takes the OAuth flag from the incoming server view
        /// model rather than the outgoing one.
        /// </summary>
        private MailConnectionSettings GetOutgoingSettings()
        {
            return new MailConnectionSettings(new MailServerSettings(ServerType.Smtp, OutgoingMailServer.ServerAddress, OutgoingMailServer.ServerPortValue, OutgoingMailServer.SecurityType.EnumValue), true, IncomingMailServer.IsOAuth, Enumerable.Empty<string>(), OutgoingMailServer.RequiresAuthentication);
        }

        private MailConnectionSettingsPair GetMailConnectionPair()
        {
            var incomingSettings = GetIncomingSettings();
            var outgoingSettings = GetOutgoingSettings();

            return new MailConnectionSettingsPair(incomingSettings, outgoingSettings);
        }

        /// <summary>
        /// A successful test returns true, and a failure after the token was canceled returns false
        /// silently. An untrusted certificate opens the warning dialog and its answer is returned,
        /// so accepting the certificate counts as a pass without testing again. Any other failure
        /// posts an error dialog and returns false.
        /// </summary>
        private async Task<bool> TestConnectionInternal(IConnectionTester tester, string testDirection, MailConnectionSettings connectionSettings, CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);
            var connectionTestResult = await tester.TestConnectAsync(connectionSettings, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), cancellationToken);

            if (!connectionTestResult.IsSuccessful)
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    if (connectionTestResult.IsUntrustedCertificate)
                    {
                        certificate = connectionTestResult.UntrustedCertificate;

                        return await ShowUntrustedCertificateWarningDialog(account, certificate, cancellationToken);
                    }

                    try
                    {
                        // The dialog is only posted, so this returns at once. An exception while
                        // posting is logged, and the test still returns false.
                        ShowConnectionErrorDialog(testDirection, connectionTestResult.Error);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }

                return false;
            }

            return true;
        }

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

        /// <summary>
        /// Maps the direction string, trimmed and compared without regard to case, to a localized
        /// description; any other value leaves the description empty. The dialog is queued on the
        /// dispatcher and not awaited, and choosing Help in it opens the help service.
        /// </summary>
        private void ShowConnectionErrorDialog(string testDirection, string error)
        {
            string testDirectionDescription = string.Empty;

            if (string.Equals(testDirection.Trim(), "incoming", StringComparison.OrdinalIgnoreCase))
            {
                testDirectionDescription = OfficeStrings.OSM_IncomingServerDirection;
            }
            else if (string.Equals(testDirection.Trim(), "outgoing", StringComparison.OrdinalIgnoreCase))
            {
                testDirectionDescription = OfficeStrings.OSM_OutgoingServerDirection;
            }

            var notification = new Notification(OfficeStrings.OSM_CannotConnectToServerCaption, string.Format(OfficeStrings.OSM_CannotConnectToServerMessage, testDirectionDescription));

            dispatcher.InvokeAsync(async () =>
            {
                var helpDialogResult = await accountSettingsContext.RaiseHelpInteractionRequest(notification);

                if (helpDialogResult is HelpDialogResult.Help)
                {
                    helpService.ShowHelp();
                }
            });
        }

        /// <summary>
        /// Unlike the connection test, cancellation is read from the result's IsCanceled flag, and
        /// a canceled result returns false without a dialog. An untrusted certificate is handled as
        /// in TestConnectionInternal. Any other failure posts a notification, not awaited, whose
        /// message contains the raw direction string and the tester's error, and returns false.
        /// </summary>
        private async Task<bool> TestAuthenticateInternal(IConnectionTester tester, MailConnectionSettings mailConnectionSettings, string userName, string password, string testDirection, CancellationToken cancellationToken)
        {
            var mailAccount = application.GetAccount<IMailAccount>(account);
            var connectionTestResult = await tester.TestAuthenticateAsync(mailConnectionSettings, userName, password, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), cancellationToken);

            if (connectionTestResult.IsCanceled)
            {
                return false;
            }

            if (!connectionTestResult.IsSuccessful)
            {
                if (!connectionTestResult.IsCanceled)
                {
                    if (connectionTestResult.IsUntrustedCertificate)
                    {
                        certificate = connectionTestResult.UntrustedCertificate;

                        return await ShowUntrustedCertificateWarningDialog(account, certificate, cancellationToken);
                    }

                    try
                    {
                        var notification = new Notification(OfficeStrings.OSM_CannotAuthenticateToServerCaption, string.Format(OfficeStrings.OSM_CannotAuthenticateToServerMessage, testDirection, connectionTestResult.Error));

                        dispatcher.InvokeAsync(async () =>
                        {
                            return await accountSettingsContext.RaiseNotificationDialogInteraction(notification);
                        }).Forget(logger);
                    }
                    catch (Exception e)
                    {
                        logger.LogException(e);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates new server view models on every call, replacing any earlier ones along with
        /// edits made in them, then fills them from the account.
        /// </summary>
        public override Task LoadAsync(CancellationToken cancellationToken)
        {
            IncomingMailServer = new IncomingMailServerViewModel(localization);
            OutgoingMailServer = new OutgoingMailServerViewModel(localization);

            var mailAccount = application.GetAccount<IMailAccount>(account);

            InitAdvancedViewModel(mailAccount);

            return Task.CompletedTask;
        }

        public bool CanEditCredentials
        {
            get
            {
                return canEditCredentials;
            }
            set
            {
                SetProperty(ref canEditCredentials, value);
            }
        }

        /// <summary>
        /// UpdatingInternally is set on both view models for the whole fill, including the mail
        /// type selection, and is cleared only afterwards. Both servers get the account's single
        /// IsOauth flag.
        /// </summary>
        private void InitAdvancedViewModel(IMailAccount account)
        {
            IncomingMailServer.UpdatingInternally = true;
            OutgoingMailServer.UpdatingInternally = true;

            FillServerData(IncomingMailServer, account.IncomingUsername, account.IncomingPassword, account.IncomingServerAddress, account.IncomingServerPort, account.IncomingSecureConnection, account.IsOauth, account.IncomingRequiresAuthentication);
            FillServerData(OutgoingMailServer, account.OutgoingUsername, account.OutgoingPassword, account.OutgoingServerAddress, account.OutgoingServerPort, account.OutgoingSecureConnection, account.IsOauth, account.OutgoingRequiresAuthentication);

            // FirstOrDefault leaves IncomingMail null when the account's type is not among
            // MailTypes.
            IncomingMailServer.IncomingMail = IncomingMailServer.MailTypes.FirstOrDefault(t => t.EnumValue == account.MailAccountType);
            // Credentials are editable only for non-OAuth accounts, where a token does not replace
            // them.
            CanEditCredentials = !account.IsOauth;

            IncomingMailServer.UpdatingInternally = false;
            OutgoingMailServer.UpdatingInternally = false;
        }

        private void FillServerData(MailServerViewModel vmServer, string username, string password, string serverAddress, int serverPort, MailSecureSocketOptions secureConnection, bool isOAuth, bool requiresAuthentication)
        {
            vmServer.ServerAddress = serverAddress;
            vmServer.Username = username;
            vmServer.ServerPort = serverPort;
            vmServer.Password = password;
            // SecurityType becomes null when no entry matches the stored option.
            vmServer.SecurityType = vmServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == secureConnection);
            vmServer.IsOAuth = isOAuth;
            vmServer.RequiresAuthentication = requiresAuthentication;
        }

        /// <summary>
        /// Does nothing unless a server view model is dirty. The account goes offline before any
        /// value is written. Reconnecting and syncing are started without awaiting, so IsLoading
        /// and IsEnabled are restored as soon as the values are written, and also if an assignment
        /// throws.
        /// </summary>
        public override async Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            if (ServerSettingsHasChanges)
            {
                try
                {
                    IsLoading = true;
                    IsEnabled = false;

                    var mailAccount = application.GetAccount<IMailAccount>(account);

                    await mailAccount.GoOfflineAsync(OfflineReason.UserRequested, cancellationToken);

                    // When a server needs no authentication, its username and password are stored
                    // as empty strings, while address, port and security are written either way.
                    // For example, with RequiresAuthentication false and a username typed,
                    // string.Empty is still saved.
                    mailAccount.IncomingUsername = IncomingMailServer.RequiresAuthentication ? IncomingMailServer.Username : string.Empty;
                    mailAccount.IncomingPassword = IncomingMailServer.RequiresAuthentication ? IncomingMailServer.Password : string.Empty;
                    mailAccount.IncomingServerAddress = IncomingMailServer.ServerAddress;
                    mailAccount.IncomingServerPort = IncomingMailServer.ServerPortValue;
                    mailAccount.IncomingSecureConnection = IncomingMailServer.SecurityType.EnumValue;
                    mailAccount.IncomingRequiresAuthentication = IncomingMailServer.RequiresAuthentication;

                    mailAccount.OutgoingUsername = OutgoingMailServer.RequiresAuthentication ? OutgoingMailServer.Username : string.Empty;
                    mailAccount.OutgoingPassword = OutgoingMailServer.RequiresAuthentication ? OutgoingMailServer.Password : string.Empty;
                    mailAccount.OutgoingServerAddress = OutgoingMailServer.ServerAddress;
                    mailAccount.OutgoingServerPort = OutgoingMailServer.ServerPortValue;
                    mailAccount.OutgoingSecureConnection = OutgoingMailServer.SecurityType.EnumValue;
                    mailAccount.OutgoingRequiresAuthentication = OutgoingMailServer.RequiresAuthentication;

                    GoOnlineAndSync(mailAccount).Forget(logger);
                }
                finally
                {
                    IsLoading = false;
                    IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Goes online, then syncs, in that order, with CancellationToken.None so neither is tied
        /// to the token of the settings operation that started them.
        /// </summary>
        private async Task GoOnlineAndSync(IMailAccount mailAccount)
        {
            await mailAccount.GoOnlineAsync(CancellationToken.None);
            await mailAccount.SynchronizeAsync(CancellationToken.None);
        }

        /// <summary>
        /// Unchanged settings pass without any test. Otherwise field validation runs before any
        /// network test, then the connection tests, then authentication; each false result returns
        /// false. A cancel between stages throws OperationCanceledException to the caller. The
        /// finally block restores IsLoading and IsEnabled on every exit, including the early
        /// return.
        /// </summary>
        public override async Task<bool> ValidateAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (!ServerSettingsHasChanges)
                {
                    return true;
                }

                // Both are validated before either is checked, so errors on both servers are shown
                // at once.
                IncomingMailServer.Validate();
                OutgoingMailServer.Validate();

                if (IncomingMailServer.HasErrors)
                {
                    return false;
                }

                if (OutgoingMailServer.HasErrors)
                {
                    return false;
                }

                // The loading state is set only once the fields are valid, just before the network
                // tests.
                IsLoading = true;
                IsEnabled = false;

                if (!await TestConnection(cancellationToken))
                {
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();

                if (!await TestAuthentication(cancellationToken))
                {
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                IsLoading = false;
                IsEnabled = true;
            }

            return true;
        }
    }
}
