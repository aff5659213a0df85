/*
 * Backs a settings dialog for one mail account. The constructor reads the account's current
 * settings from IMailApplication into bindable properties and two server view models, and the Save
 * command writes them back. Draft, sent-folder and display-name edits are written directly, but
 * any server change first runs a connection test and then an authentication test, incoming before
 * outgoing, and only then takes the account offline, rewrites its credentials, brings it online
 * and synchronizes. Closing or cancelling the dialog cancels a shared CancellationTokenSource,
 * which stops pending tests and silences property notifications. Dialogs are raised through
 * InteractionRequest properties on the dispatcher, and Cleanup must be called to detach from the
 * application-mode event.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using QuareFen;
using QuareFen.Localization;
using QuareFen.Presentation;
using QuareFen.Wpf.Dialogs;
using QuareFen.WindowsCredentials;
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework.ExtensionMethods;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Contracts.Interfaces.Account;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial;
using OfficeSuite.Organizer.App.Wizard.Views.Pages.Partial;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.DataTransfer;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

#endregion

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public partial class AccountSettingsViewModel : ValidatableBase, ICleanup
    {
        private readonly ILogger logger;
        private readonly ILocalizationService localization;
        private readonly IMailApplication mailApplication;
        private readonly IHelpService helpService;
        /// <summary>
        /// Edited copies of the account's server settings; they are filled once in the constructor
        /// and read back only when SaveSettings finds them dirty.
        /// </summary>
        private IncomingMailServerViewModel incomingServerSettingsViewModel;
        private OutgoingMailServerViewModel outgoingServerSettingsViewModel;
        private bool performClose;
        private bool canEdit;
        private bool isPremium;
        /// <summary>
        /// True only while the account is offline and its credentials are being rewritten; it
        /// blocks both window closing and the Cancel command.
        /// </summary>
        private bool disableInteraction;
        private string displayName;
        private string signature;
        /// <summary>
        /// Shared by every connection and authentication test. OnCancel and OnWindowClosing cancel
        /// it, and each SaveSettings call replaces it with a fresh source, so a cancellation from
        /// an earlier attempt does not stop a new save.
        /// </summary>
        private CancellationTokenSource tokenSource;
        /// <summary>
        /// Returns a tester for a given ServerType; each test asks it for a tester that matches the
        /// server type in the settings being tested.
        /// </summary>
        private readonly Func<ServerType, IConnectionTester> connectionTesterFactory;
        private IGoPremiumWindowService goPremiumWindowService;
        /// <summary>
        /// Used to run tab switches and dialogs through the dispatcher, because the save flow
        /// continues after awaits.
        /// </summary>
        private readonly IDispatcher dispatcher;
        private readonly Account account;
        private bool saveDraftsOn;
        private int saveDraftsMinutes;
        private bool isConnectionTabSelected;
        private bool canEditCredentials;
        /// <summary>
        /// Holds the last untrusted certificate reported by a failed connection or authentication
        /// test.
        /// </summary>
        private CertificateInfo certificate;

        public DelegateCommand<WindowClosingEventArgs> WindowClosingCommand { get; }
        public DelegateCommand RepairAccountCommand { get; set; }

        /// <summary>
        /// This and the following interaction requests are raised here and answered by the view,
        /// which shows the matching dialog and returns the user's choice.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } =
            new InteractionRequest<Notification, MessageBoxResult>();

        public InteractionRequest<LockedPremiumFeature> PremiumNotificationDialogInteraction { get; } =
            new InteractionRequest<LockedPremiumFeature>();

        public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationCertificateInteraction { get; } =
            new InteractionRequest<Notification, CheckboxMessageBoxDialogResult>();

        public InteractionRequest<Notification, HelpDialogResult> HelpInteraction { get; } =
            new InteractionRequest<Notification, HelpDialogResult>();

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public AccountSettingsViewModel(
            ILogger logger,
            ILocalizationService localization,
            IMailApplication mailApplication,
            Func<ServerType, IConnectionTester> connectionTesterFactory,
            IDispatcher dispatcher,
            Account account,
            IGoPremiumWindowService goPremiumWindowService,
            IHelpService helpService)
        {
            this.logger = logger;
            this.localization = localization;
            this.mailApplication = mailApplication;
            this.connectionTesterFactory = connectionTesterFactory;
            this.dispatcher = dispatcher;
            this.account = account;
            this.goPremiumWindowService = goPremiumWindowService;
            this.helpService = helpService;

            // The account is fetched from mailApplication both here and again at each save, so the
            // values shown are a snapshot taken when the dialog opens.
            var mailAccount = mailApplication.GetMailAccount(account);
            var settings = mailAccount.Settings;

            // Must exist before CanEdit and DisableInteraction are assigned, because their setters
            // read tokenSource.IsCancellationRequested.
            tokenSource = new CancellationTokenSource();
            Name = mailAccount.MailAddress;
            DisplayName = mailAccount.DisplayName;
            // Both server view models are created before InitAdvancedViewModel, which fills them
            // through the IncomingMailServer and OutgoingMailServer properties.
            this.incomingServerSettingsViewModel = new IncomingMailServerViewModel(this.localization);
            this.outgoingServerSettingsViewModel = new OutgoingMailServerViewModel(this.localization);

            this.InitAdvancedViewModel(mailAccount);

            // Save is allowed only while CanEdit is true and no test is loading. The command must
            // be created before the CanEdit assignment below, because the CanEdit setter calls
            // SaveChangesCommand.RaiseCanExecuteChanged.
            this.SaveChangesCommand = new DelegateCommand(
                () => this.OnOk().Forget(logger),
                () => this.CanEdit && !this.IsLoading);

            // Cancel stays available during connection tests but is disabled while
            // DisableInteraction is set.
            this.CancelChangesCommand = new DelegateCommand(
                () => this.OnCancel().Forget(logger),
                () => !this.DisableInteraction);

            CanEdit = true;

            SaveDraftsOn = settings.SaveDraftsOn;
            // This subscription to a process-wide object is removed only in Cleanup.
            BrivoVia.Instance.ApplicationMode.PropertyChanged += BrivoViaInstance_PropertyChanged;
            SaveDraftsMinutes = settings.SaveDraftsMinutes;
            GoPremiumCommand = new DelegateCommand(this.ExecuteGoPremium);
            AppendToSentFolder = settings.AppendToSentFolder;

            this.WindowClosingCommand = new DelegateCommand<WindowClosingEventArgs>(this.OnWindowClosing);

            this.RefreshPremium();

            this.RepairAccountCommand = new DelegateCommand(this.OnRepairAccountCommandExecuted);

            // The rule is registered last, after DisplayName has already been assigned from the
            // account.
            this.ValidationRules["DisplayName"] = this.ValidateNonEmptyString;
        }

        /// <summary>
        /// Yields one FieldRequired error for null, for a non-string value or for an empty string.
        /// A value of only spaces yields no error and passes.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            if (!(value is string stringValue) || string.IsNullOrEmpty(stringValue))
            {
                yield return this.localization.CreateValidationError("FieldRequired");
            }
        }

        /// <summary>
        /// Both server view models take part in this view model's validation as children.
        /// </summary>
        public override IEnumerable<ValidatableBase> ValidatableChildren
        {
            get
            {
                yield return this.IncomingMailServer;
                yield return this.OutgoingMailServer;
            }
        }

        /// <summary>
        /// Hands the account straight to the mail application. No settings on this dialog are saved
        /// or reloaded as part of it.
        /// </summary>
        private void OnRepairAccountCommandExecuted()
        {
            this.mailApplication.RepairAccount(this.account);
        }

        private void ExecuteGoPremium()
        {
            this.ExecuteGoPremiumAsync().Forget(this.logger);
        }

        private async Task ExecuteGoPremiumAsync()
        {
            await goPremiumWindowService.ShowWindow("Account");
        }

        /// <summary>
        /// While DisableInteraction is true the account may be offline in the middle of a
        /// credential update, so closing is refused. Otherwise the token is cancelled, so pending
        /// tests end and later setter notifications are suppressed.
        /// </summary>
        private void OnWindowClosing(WindowClosingEventArgs windowClosingEventArgs)
        {
            if (this.DisableInteraction)
            {
                windowClosingEventArgs.Cancel = true;
                return;
            }

            this.tokenSource.Cancel();
        }

        /// <summary>
        /// Detaches the handler attached in the constructor, so the static application-mode object
        /// no longer calls into this view model.
        /// </summary>
        public void Cleanup()
        {
            BrivoVia.Instance.ApplicationMode.PropertyChanged -= BrivoViaInstance_PropertyChanged;
        }

        private void BrivoViaInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // RefreshPremium runs only when the IsFree property is reported, not when IsPremium is
            // reported.
            if (e.PropertyName == nameof(BrivoVia.Instance.ApplicationMode.IsFree))
            {
                RefreshPremium();
            }

            // An IsPremium change records an analytics event only when the new value is true; a
            // change to false records nothing.
            if (e.PropertyName == nameof(BrivoVia.Instance.ApplicationMode.IsPremium))
            {
                if (BrivoVia.Instance.ApplicationMode.IsPremium)
                {
                    MSAnalytics.TrackEvent("Account Wizard Completed (Change Account)",
                        "OfficeSuite Mail - Upgrade to Premium");
                }
            }
        }

        public DelegateCommand GoPremiumCommand { get; set; }


        public string Signature
        {
            get => this.signature;
            set
            {
                if (value != this.signature)
                {
                    this.signature = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool IsConnectionTabSelected
        {
            get => this.isConnectionTabSelected;
            set
            {
                if (this.isConnectionTabSelected != value)
                {
                    this.isConnectionTabSelected = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool SaveDraftsOn
        {
            get => this.saveDraftsOn;
            set
            {
                if (this.saveDraftsOn != value)
                {
                    this.saveDraftsOn = value;
                    RaisePropertyChanged();
                }
            }
        }

        public int SaveDraftsMinutes
        {
            get => this.saveDraftsMinutes;
            set
            {
                if (this.saveDraftsMinutes != value)
                {
                    this.saveDraftsMinutes = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Notifications and command re-evaluation are skipped once the token is cancelled, so
        /// after Cancel or a window close the value is stored silently. CancelChangesCommand is
        /// refreshed here because its CanExecute reads this property.
        /// </summary>
        public bool DisableInteraction
        {
            get => this.disableInteraction;
            set
            {
                var shouldUpdate = this.disableInteraction != value;
                if (shouldUpdate)
                {
                    this.disableInteraction = value;
                    if (!tokenSource.IsCancellationRequested)
                    {
                        RaisePropertyChanged();
                        this.SaveChangesCommand.RaiseCanExecuteChanged();
                        this.CancelChangesCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        public bool CanEditCredentials
        {
            get => this.canEditCredentials;
            set => SetProperty(ref this.canEditCredentials, value);
        }

        private bool isLoading;

        public bool IsLoading
        {
            get => this.isLoading;
            set => SetProperty(ref this.isLoading, value);
        }

        /// <summary>
        /// Combines the error state of the two server view models; OnOk uses it to choose which tab
        /// to show.
        /// </summary>
        public bool ServerSettingsHasErrors =>
            this.incomingServerSettingsViewModel.HasErrors || this.outgoingServerSettingsViewModel.HasErrors;

        /// <summary>
        /// True when either server view model is dirty. This one flag decides whether a save needs
        /// the full test, offline and online path or only local setting changes.
        /// </summary>
        public bool ServerSettingsHasChanges =>
            this.incomingServerSettingsViewModel.Dirty || this.outgoingServerSettingsViewModel.Dirty;

        private void RefreshPremium()
        {
            this.IsPremium = BrivoVia.Instance.ApplicationMode.IsPremium;
        }

        public bool IsPremium
        {
            get => this.isPremium;
            set
            {
                if (this.isPremium != value)
                {
                    this.isPremium = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Cancels the token before closing, so any test still running stops.
        /// </summary>
        private Task OnCancel()
        {
            this.tokenSource.Cancel();

            return this.CloseInteraction.RaiseAsync();
        }

        /// <summary>
        /// Picks one of three paths. With form errors but valid server settings, it switches away
        /// from the connection tab. With no server errors, it saves. With server errors, with or
        /// without other errors, it switches to the connection tab. The bool returned by
        /// SaveSettings is ignored here.
        /// </summary>
        private async Task OnOk()
        {
            if (this.HasErrors && !this.ServerSettingsHasErrors)
            {
                await this.dispatcher.InvokeAsync(() => this.IsConnectionTabSelected = false);
            }
            else if (!this.ServerSettingsHasErrors)
            {
                // SaveSettings closes the dialog itself when the save succeeds.
                await this.SaveSettings();
            }
            else
            {
                await this.dispatcher.InvokeAsync(() => this.IsConnectionTabSelected = true);
            }
        }

        private async Task<bool> SaveSettings()
        {
            // Disables Save for the whole attempt; the finally block enables it again unless the
            // dialog was closed.
            this.CanEdit = false;
            var closed = false;

            try
            {
                // A fresh source is created so a token cancelled by an earlier attempt does not
                // cancel this one. It is replaced before any test reads it.
                tokenSource = new CancellationTokenSource();
                var mailAccount = mailApplication.GetMailAccount(account);
                var settings = mailAccount.Settings;

                // These three values are written straight to the account settings, before any
                // server test, so they are written even when the tests later fail.
                settings.SaveDraftsOn = SaveDraftsOn;
                settings.SaveDraftsMinutes = SaveDraftsMinutes;
                settings.AppendToSentFolder = AppendToSentFolder;

                // When server settings also changed, the display name is written later, after the
                // account has gone offline.
                if (mailAccount.DisplayName != DisplayName && !ServerSettingsHasChanges)
                {
                    mailAccount.DisplayName = DisplayName;
                }

                if (ServerSettingsHasChanges)
                {

                    // Shows the connection tab so the user sees the progress of the tests and any
                    // error about the server settings.
                    await this.dispatcher.InvokeAsync(() => this.IsConnectionTabSelected = true);
                    this.IsLoading = true;

                    // Each failed test returns false. The finally block then clears IsLoading and
                    // enables Save again, and the dialog stays open.
                    var connectionResult = await TestConnection();

                    if (!connectionResult)
                    {
                        return false;
                    }

                    if (!await TestAuthentication())
                    {
                        return false;
                    }

                    // Catches a cancellation by Cancel or a window close that came after both
                    // tests had passed, before the account is taken offline.
                    if (tokenSource.IsCancellationRequested)
                    {
                        return false;
                    }

                    // Blocks window closing and Cancel until the account is back online.
                    this.DisableInteraction = true;
                    try
                    {
                        // The account goes offline before its credentials change and comes back
                        // online only after all of them are set.
                        await mailAccount.GoOfflineAsync(OfflineReason.ChangeServerSettings);

                        mailAccount.DisplayName = this.DisplayName;

                        mailAccount.IncomingUsername = this.incomingServerSettingsViewModel.Username;
                        mailAccount.IncomingPassword = this.incomingServerSettingsViewModel.Password;
                        mailAccount.IncomingServerAddress = this.incomingServerSettingsViewModel.ServerAddress;
                        mailAccount.IncomingServerPort = this.incomingServerSettingsViewModel.ServerPortValue;
                        mailAccount.IncomingSecureConnection = this.incomingServerSettingsViewModel.SecurityType.EnumValue;

                        mailAccount.OutgoingUsername = this.outgoingServerSettingsViewModel.Username;
                        mailAccount.OutgoingPassword = this.outgoingServerSettingsViewModel.Password;
                        mailAccount.OutgoingServerAddress = this.outgoingServerSettingsViewModel.ServerAddress;
                        mailAccount.OutgoingServerPort = this.outgoingServerSettingsViewModel.ServerPortValue;
                        mailAccount.OutgoingSecureConnection = this.outgoingServerSettingsViewModel.SecurityType.EnumValue;

                        await mailAccount.GoOnlineAsync();
                        await mailAccount.SynchronizeAsync();
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogException(ex);
                        throw;
                    }
                    finally
                    {
                        // Always runs, so closing and Cancel are allowed again even when going
                        // online or synchronizing fails.
                        this.DisableInteraction = false;
                    }
                }

                // Set before the close is raised, so the finally block does not turn CanEdit back
                // on for a dialog that is closing.
                closed = true;
                await this.CloseInteraction.RaiseAsync();

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
                throw;
            }
            finally
            {
                // Runs on every exit path, including early returns after failed tests.
                this.IsLoading = false;
                this.SaveChangesCommand.RaiseCanExecuteChanged();
                if (!closed)
                {
                    this.CanEdit = true;
                }
            }
        }

        public DelegateCommand SaveChangesCommand { get; set; }
        public DelegateCommand CancelChangesCommand { get; set; }

        /// <summary>
        /// UpdatingInternally is set on both server view models while they are filled from the
        /// account, and cleared once all values are in.
        /// </summary>
        private void InitAdvancedViewModel(IMailAccount account)
        {
            this.IncomingMailServer.UpdatingInternally = true;
            this.OutgoingMailServer.UpdatingInternally = true;
            this.FillServerData(IncomingMailServer,
                account.IncomingUsername,
                account.IncomingPassword,
                account.IncomingServerAddress,
                account.IncomingServerPort,
                account.IncomingSecureConnection,
                account.IsOauth);

            this.FillServerData(OutgoingMailServer,
                account.OutgoingUsername,
                account.OutgoingPassword,
                account.OutgoingServerAddress,
                account.OutgoingServerPort,
                account.OutgoingSecureConnection,
                account.IsOauth);

            // Picks the mail type entry whose EnumValue matches the account type; with no match
            // IncomingMail becomes null.
            this.IncomingMailServer.IncomingMail =
                this.IncomingMailServer.MailTypes.FirstOrDefault(t => t.EnumValue == account.MailAccountType);

            // OAuth accounts get no credential editing.
            this.CanEditCredentials = !account.IsOauth;

            this.IncomingMailServer.UpdatingInternally = false;
            this.OutgoingMailServer.UpdatingInternally = false;
        }

        /// <summary>
        /// Copies one server's stored values into its view model. If no entry in SecurityTypes
        /// matches the stored option, SecurityType becomes null.
        /// </summary>
        private void FillServerData(MailServerViewModel vmServer, string username,
            string password, string serverAddress, int serverPort, MailSecureSocketOptions secureConnection, bool isOAuth)
        {
            vmServer.ServerAddress = serverAddress;
            vmServer.Username = username;
            vmServer.ServerPort = serverPort;
            vmServer.Password = password;
            vmServer.SecurityType = vmServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == secureConnection);

            vmServer.IsOAuth = isOAuth;
        }

        public IncomingMailServerViewModel IncomingMailServer => this.incomingServerSettingsViewModel;
        public OutgoingMailServerViewModel OutgoingMailServer => this.outgoingServerSettingsViewModel;

        public int Id { get; set; }

        /// <summary>
        /// Shows the account's mail address, set once in the constructor; SaveSettings never writes
        /// it back.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Goes through ValidateAndSet, so the DisplayName rule registered in the constructor is
        /// applied to it.
        /// </summary>
        public string DisplayName
        {
            get => this.displayName;
            set
            {
                this.ValidateAndSet(ref this.displayName, value, nameof(this.DisplayName));
            }
        }

        /// <summary>
        /// Like DisableInteraction, this setter only stores the value once the token is cancelled.
        /// Only SaveChangesCommand is refreshed, since its CanExecute reads CanEdit.
        /// </summary>
        public bool CanEdit
        {
            get => this.canEdit;
            set
            {
                var shouldUpdate = this.canEdit != value;
                if (shouldUpdate)
                {
                    this.canEdit = value;
                    if (!tokenSource.IsCancellationRequested)
                    {
                        RaisePropertyChanged();
                        this.SaveChangesCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Tests the incoming server and then the outgoing server, stopping at the first failure.
        /// The outgoing server is never contacted while the incoming test fails.
        /// </summary>
        private async Task<bool> TestConnection()
        {
            var pair = GetMailConnectionPair();
            var incomingServerConnectionTester = this.connectionTesterFactory(pair.IncomingSettings.ServerSettings.ServerType);
            if (!await TestConnectionInternal(incomingServerConnectionTester, "incoming", pair.IncomingSettings,
                this.tokenSource))
            {
                return false;
            }

            var outgoingServerConnectionTester = this.connectionTesterFactory(pair.OutgoingSettings.ServerSettings.ServerType);
            if (!await TestConnectionInternal(outgoingServerConnectionTester, "outgoing", pair.OutgoingSettings,
                this.tokenSource))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Authenticates the incoming server first and the outgoing server only if it succeeds.
        /// Each server uses its own view model's username and password and a tester made for its
        /// server type.
        /// </summary>
        private async Task<bool> TestAuthentication()
        {
            var isOAuth = false;
            string overridePassword = null;

            var incomingPassword = this.IncomingMailServer.Password;
            if (overridePassword != null)
            {
                incomingPassword = overridePassword;
            }

            var pair = GetMailConnectionPair();
            var connectionTester = this.connectionTesterFactory(pair.IncomingSettings.ServerSettings.ServerType);
            if (!await TestAuthenticateInternal(
                connectionTester,
                pair.IncomingSettings,
                this.IncomingMailServer.Username,
                incomingPassword,
                isOAuth,
                "incoming"))
            {
                return false;
            }

            var outgoingPassword = this.OutgoingMailServer.Password;
            if (overridePassword != null)
            {
                outgoingPassword = overridePassword;
            }

            return await TestAuthenticateInternal(
                this.connectionTesterFactory(pair.OutgoingSettings.ServerSettings.ServerType),
                pair.OutgoingSettings,
                this.OutgoingMailServer.Username,
                outgoingPassword,
                isOAuth,
                "outgoing");
        }

        /// <summary>
        /// Builds SMTP connection settings from the outgoing view model's address, port and
        /// security option, with an empty sequence as the last argument.
        /// </summary>
        private MailConnectionSettings GetOutgoingSettings()
        {
            return new MailConnectionSettings(new MailServerSettings(ServerType.Smtp,
                OutgoingMailServer.ServerAddress, OutgoingMailServer.ServerPortValue, OutgoingMailServer.SecurityType.EnumValue),
                true, false, Enumerable.Empty<string>());
        }

        /// <summary>
        /// Builds both connection settings from the current values in the view models, so a test
        /// always uses the user's unsaved edits.
        /// </summary>
        private MailConnectionSettingsPair GetMailConnectionPair()
        {
            var incomingSettings = GetIncomingSettings();
            var outgoingSettings = GetOutgoingSettings();
            return new MailConnectionSettingsPair(incomingSettings, outgoingSettings);
        }

        /// <summary>
        /// The account's allowed untrusted certificates go with each test, so a certificate the
        /// user has accepted does not fail the test again.
        /// </summary>
        private async Task<bool> TestConnectionInternal(IConnectionTester tester, string testDirection,
            MailConnectionSettings connectionSettings, CancellationTokenSource showAdvancedTokenSource)
        {
            var mailAccount = this.mailApplication.GetMailAccount(this.account);
            var result = await tester.TestConnectAsync(connectionSettings, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), this.tokenSource.Token);

            if (!result.IsSuccessful)
            {
                // A cancelled test returns false without a dialog. A failure that was not
                // cancelled shows either the certificate prompt or the connection error.
                if (!this.tokenSource.IsCancellationRequested)
                {
                    if (result.IsUntrustedCertificate)
                    {
                        this.certificate = result.UntrustedCertificate;
                        // The prompt runs without being awaited, and this test returns false at
                        // once. If the user accepts, the prompt starts a whole new save.
                        this.ShowUntrustedCertificateWarningDialog(this.account, this.certificate).Forget(this.logger);
                        return false;
                    }

                    // A failure while showing the error dialog is only logged, so the test still
                    // returns false.
                    try
                    {
                        this.ShowConnectionErrorDialog(testDirection, result.Error);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogException(ex);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the user whether to trust the certificate. Yes with the checkbox ticked stores it
        /// permanently, and Yes without the checkbox stores it for the session only. After either,
        /// SaveSettings runs again from the start and repeats every test with the certificate now
        /// allowed. Any other answer does nothing more; the earlier save has already returned false
        /// and enabled editing again.
        /// </summary>
        private async Task ShowUntrustedCertificateWarningDialog(Account account, CertificateInfo certificateInfo)
        {
            var mailAccount = this.mailApplication.GetMailAccount(account);
            var confirmation = new Notification(this.localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                string.Format(this.localization.Localize("OSM_AllowUntrustedCertificateMessage"), mailAccount.MailAddress));

            await this.dispatcher.InvokeAsync(async () =>
            {
                var result = await this.ConfirmationCertificateInteraction.RaiseAsync(confirmation);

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

                    await this.dispatcher.InvokeAsync(async () => await this.SaveSettings());
                }
            });
        }

        /// <summary>
        /// Turns "incoming" or "outgoing" into a localized label, ignoring case and surrounding
        /// spaces; any other value leaves the label empty. The dialog is dispatched without being
        /// awaited, and choosing Help opens the help service.
        /// </summary>
        private void ShowConnectionErrorDialog(string testDirection, string error)
        {
            string directionToAppear = string.Empty;

            if (string.Equals(testDirection.Trim(), "incoming", StringComparison.OrdinalIgnoreCase))
            {
                directionToAppear = this.localization.Localize("OSM_IncomingServerDirection");
            }
            else if (string.Equals(testDirection.Trim(), "outgoing", StringComparison.OrdinalIgnoreCase))
            {
                directionToAppear = this.localization.Localize("OSM_OutgoingServerDirection");
            }

            var confirmation = new Notification(
            this.localization.Localize("OSM_CannotConnectToServerCaption"), 
                string.Format(this.localization.Localize("OSM_CannotConnectToServerMessage"), directionToAppear));

            this.dispatcher.InvokeAsync(async () =>
            {
                var result = await this.HelpInteraction.RaiseAsync(confirmation);

                if (result == HelpDialogResult.Help)
                {
                    this.helpService.ShowHelp();
                }
            });
        }

        /// <summary>
        /// A cancelled test returns false silently. An untrusted certificate gets the same handling
        /// as in TestConnectionInternal. Any other failure switches to the connection tab and then
        /// shows a notification that is not awaited.
        /// </summary>
        private async Task<bool> TestAuthenticateInternal(IConnectionTester tester,
                    MailConnectionSettings mailConnectionSettings, string userName, string password, bool isOAuth, string testDirection)
        {
            var mailAccount = this.mailApplication.GetMailAccount(this.account);
            var result = await tester.TestAuthenticateAsync(mailConnectionSettings, userName, password, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), tokenSource.Token);

            if (result.IsCanceled)
            {
                return false;
            }

            if (!result.IsSuccessful)
            {
                if (!result.IsCanceled)
                {
                    if (result.IsUntrustedCertificate)
                    {
                        this.certificate = result.UntrustedCertificate;
                        this.ShowUntrustedCertificateWarningDialog(this.account, this.certificate).Forget(this.logger);
                        return false;
                    }

                    try
                    {
                        var confirmation = new Notification(
                                this.localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                                string.Format(this.localization.Localize("OSM_CannotAuthenticateToServerMessage"), testDirection, result.Error));

                        await this.dispatcher.InvokeAsync(() => this.IsConnectionTabSelected = true);
                        this.dispatcher.InvokeAsync(async () => await this.NotificationDialogInteraction.RaiseAsync(confirmation)).Forget(this.logger);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogException(ex);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Loaded from the account settings in the constructor and written back at the start of
        /// each save attempt.
        /// </summary>
        private bool appendToSentFolder;

        public bool AppendToSentFolder
        {
            get => this.appendToSentFolder;
            set
            {
                if (this.appendToSentFolder != value)
                {
                    this.appendToSentFolder = value;
                    RaisePropertyChanged();
                }
            }
        }

    }
}
