/*
 * Backs the settings dialog for one mail account. The constructor copies the account's settings
 * and server configuration into bindable properties and into the advanced server view model, and
 * the OK command validates those values and writes them back. Signature, draft autosave,
 * sent-folder and display-name values are copied across directly. When the server fields are
 * dirty, SaveSettings first tests connection and then authentication, incoming before outgoing,
 * and only then takes the account offline, applies the values and brings it back online. One
 * shared CancellationTokenSource links the tests, the cancel and close handlers, and the CanEdit
 * and DisableInteraction setters.
 */
using GalaSoft.MvvmLight.Command;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Prism;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.AccountSetup;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.SignatureEditor;
using OfficeSuite.Mail.Wpf.EventArguments;
using OfficeSuite.Mail.Wpf.Properties;
using OfficeSuite.Mail.Wpf.ViewModels.AccountSetup;
using OfficeSuite.Mail.Wpf.ViewModels.Wizard;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Storage.Entities;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels.FileMenu
{
    /// <summary>
    /// Dialog view model validated through the base class with the injected settings validator.
    /// LeftButtonCommand is OK and RightButtonCommand is Cancel. Premium state, read from the
    /// shared BrivoVia application mode, decides whether the signature may be turned off or edited.
    /// </summary>
    public class AccountSettingsViewModel : BaseValidatedViewModel<AccountSettingsViewModel>
    {
        private readonly ILogger logger;
        private readonly ILocalization localization;
        private readonly IApplication mailApplication;
        private readonly IAccountService accountService;
        /// <summary>
        /// Created by the injected factory from the account's mail address. It holds the editable
        /// incoming and outgoing server fields, their Dirty flags and the ConnectionTestInProgress
        /// flag.
        /// </summary>
        private AccountWizardAdvancedViewModel advancedViewModel;
        /// <summary>
        /// Set to true by OnCancel and by a successful SaveSettings. The view is notified through
        /// the PerformClose property.
        /// </summary>
        private bool performClose;
        private bool canEdit;
        private bool isPremium;
        private bool disableInteraction;
        private string displayName;
        private string signature;
        /// <summary>
        /// Replaced at the start of every SaveSettings and cancelled by Cancel or by window
        /// closing. Once it is cancelled, the CanEdit and DisableInteraction setters stop raising
        /// notifications until a new source is made.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private readonly Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory;
        /// <summary>
        /// One instance is reused for both the outgoing connection test and the outgoing
        /// authentication test. The inbound tester is instead made per account type by
        /// inboundConnectionTesterFactory.
        /// </summary>
        private IOutboundConnectionTester outboundConnectionTester;
        private IGoPremiumWindowService goPremiumWindowService;
        private readonly IDispatcher dispatcher;
        private readonly Account account;
        private bool useSignature;
        private bool saveDraftsOn;
        private int saveDraftsMinutes;
        private bool isConnectionTabSelected;
        /// <summary>
        /// The last untrusted certificate reported by a connection or authentication test.
        /// CertificateDialogCallBack reads it when the user answers the trust dialog.
        /// </summary>
        private CertificateInfo certificate;
        private SignatureEditorContext signatureContext;
        private bool appendToSentFolder;

        public INotificationDialogInteraction NotificationDialogInteraction { get; private set; }
        public INotificationDialogInteraction PremiumNotificationDialogInteraction { get; private set; }
        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> ConfirmationCertificateInteraction { get; }

        public RelayCommand<WindowClosingEventArgs> WindowClosingCommand { get; }
        public DelegateCommand RepairAccountCommand { get; set; }

        /// <summary>
        /// Order matters in this constructor. Name must be set before factory(Name) runs.
        /// tokenSource and LeftButtonCommand must exist before CanEdit is set, because that setter
        /// reads both. RefreshPremium runs after the stored signature settings are loaded, so in
        /// free mode it can overwrite them.
        /// </summary>
        public AccountSettingsViewModel(ILogger logger, ILocalization localization, IApplication mailApplication, Func<MailAccountType, IInboundConnectionTester> inboundConnectionTesterFactory, IOutboundConnectionTester outboundConnectionTester, IDispatcher dispatcher, Func<string, AccountWizardAdvancedViewModel> factory, IAccountSettingsValidator validator, Account account, IGoPremiumWindowService goPremiumWindowService, IAccountService accountService) : base(validator)
        {
            this.logger = logger;
            this.localization = localization;
            this.mailApplication = mailApplication;
            this.inboundConnectionTesterFactory = inboundConnectionTesterFactory;
            this.outboundConnectionTester = outboundConnectionTester;
            this.dispatcher = dispatcher;
            this.account = account;
            this.goPremiumWindowService = goPremiumWindowService;
            this.accountService = accountService;

            var mailAccount = mailApplication.GetMailAccount(account);
            var mailAccountSettings = mailAccount.Settings;

            // Must come before the CanEdit and DisableInteraction setters run, since both read
            // tokenSource.IsCancellationRequested.
            tokenSource = new CancellationTokenSource();

            Name = mailAccount.MailAddress;
            DisplayName = mailAccount.DisplayName;

            // Needs Name, so it must follow the assignment above. InitAdvancedViewModel then fills
            // the new view model from the stored account.
            advancedViewModel = factory(Name);
            InitAdvancedViewModel(mailAccount);

            // OK is enabled only while editing is allowed and no connection test is running.
            // SaveSettings refreshes this condition in its finally block once
            // ConnectionTestInProgress is cleared.
            LeftButtonCommand = new RelayCommand(OnOk, () => CanEdit && !AdvancedViewModel.ConnectionTestInProgress);
            // Cancel is blocked only while the account is being switched offline and online.
            RightButtonCommand = new RelayCommand(OnCancel, () => !DisableInteraction);

            // Set after both commands exist, because the CanEdit setter calls
            // LeftButtonCommand.RaiseCanExecuteChanged.
            CanEdit = true;

            NotificationDialogInteraction = new NotificationDialogInteraction();
            PremiumNotificationDialogInteraction = new NotificationDialogInteraction();
            HelpInteraction = new ConfirmationDialogWithCheckInteraction();
            ConfirmationCertificateInteraction = new ConfirmationDialogWithCheckInteraction();

            SaveDraftsOn = mailAccountSettings.SaveDraftsOn;
            // BrivoVia is a shared instance that holds this handler until Cleanup removes it.
            BrivoVia.Instance.ApplicationMode.PropertyChanged += BrivoViaInstance_PropertyChanged;
            SaveDraftsMinutes = mailAccountSettings.SaveDraftsMinutes;
            GoPremiumCommand = new RelayCommand(ExecuteGoPremium);
            SignatureEditorContext = new SignatureEditorContext();
            SignatureEditorContext.Signature = mailAccount.Settings.Signature;
            // The backing field starts as false, so a stored false is no change and shows no
            // premium dialog here. A stored true goes through the setter, whose CanEditContent
            // push does nothing until SignatureEditorInteractions is attached.
            UseSignature = mailAccountSettings.UseSignature;
            AppendToSentFolder = mailAccountSettings.AppendToSentFolder;

            WindowClosingCommand = new RelayCommand<WindowClosingEventArgs>(OnWindowClosing);

            // In free mode this replaces the loaded signature with the default and forces
            // UseSignature back to true.
            RefreshPremium();
            // Runs after RefreshPremium, so the editor context sees the final premium and
            // UseSignature values.
            SignatureEditorContext.CanEditContent = IsPremium && UseSignature;

            RepairAccountCommand = new DelegateCommand(OnRepairAccountCommandExecuted);
        }

        private void OnRepairAccountCommandExecuted()
        {
            mailApplication.RepairAccount(account);
        }

        public IConfirmationDialogInteraction<DialogWithCheckConfirmation> HelpInteraction { get; }

        private void ExecuteGoPremium()
        {
            goPremiumWindowService.ShowWindow();
        }

        /// <summary>
        /// While DisableInteraction is true the close is refused, so the window cannot close in the
        /// middle of the offline/online switch. Otherwise any pending test is cancelled, and the
        /// token is marked as cancelled.
        /// </summary>
        private void OnWindowClosing(WindowClosingEventArgs windowClosingEventArgs)
        {
            if (DisableInteraction)
            {
                windowClosingEventArgs.Cancel = true;
            }
            else
            {
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Must run when the dialog goes away, or the shared BrivoVia instance keeps this view
        /// model alive.
        /// </summary>
        public override void Cleanup()
        {
            BrivoVia.Instance.ApplicationMode.PropertyChanged -= BrivoViaInstance_PropertyChanged;
        }

        /// <summary>
        /// A change to IsFree re-reads premium state, which can reset the signature. A switch into
        /// premium mode is also reported to analytics.
        /// </summary>
        private void BrivoViaInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFree" )
            {
                RefreshPremium();
            }

            if (e.PropertyName == "IsPremium" && BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                MSAnalytics.TrackEvent("Account Wizard Completed (Change Account)", "OfficeSuite Mail - Upgrade to Premium", null, null, null, false);
            }
        }

        public RelayCommand GoPremiumCommand { get; set; }

        /// <summary>
        /// Updated by RefreshPremium. SaveSettings takes the saved signature text from
        /// ContentProvider, not from this property.
        /// </summary>
        public string Signature
        {
            get { return signature; }
            set
            {
                if (value != signature)
                {
                    signature = value;
                    RaisePropertyChanged(() => Signature);
                }
            }
        }

        public bool IsConnectionTabSelected
        {
            get
            {
                return isConnectionTabSelected;
            }
            set
            {
                if (isConnectionTabSelected != value)
                {
                    isConnectionTabSelected = value;
                    RaisePropertyChanged(() => IsConnectionTabSelected);
                }
            }
        }

        public bool SaveDraftsOn
        {
            get { return saveDraftsOn; }
            set
            {
                if (saveDraftsOn != value)
                {
                    saveDraftsOn = value;
                    RaisePropertyChanged(nameof(SaveDraftsOn));
                }
            }
        }

        public int SaveDraftsMinutes
        {
            get { return saveDraftsMinutes; }
            set
            {
                if (saveDraftsMinutes != value)
                {
                    saveDraftsMinutes = value;
                    RaisePropertyChanged(nameof(SaveDraftsMinutes));
                }
            }
        }

        /// <summary>
        /// Computed on every read from IsPremiumOrTrial rather than from the cached IsPremium. Its
        /// change notification is raised only by the UseSignature setter.
        /// </summary>
        public bool CanEditSignature => BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial && UseSignature;

        /// <summary>
        /// True only while SaveSettings moves the account offline, applies the server values and
        /// brings it online again. During that time it disables Cancel and blocks window closing.
        /// </summary>
        public bool DisableInteraction
        {

            get { return disableInteraction; }
            set
            {
                if (disableInteraction != value)
                {
                    disableInteraction = value;

                    // After a cancel or window close, the field still changes, but neither a
                    // property notification nor a command refresh is raised.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        RaisePropertyChanged(() => DisableInteraction);
                        LeftButtonCommand.RaiseCanExecuteChanged();
                        RightButtonCommand.RaiseCanExecuteChanged();
                    }
                }
            }

        }

        /// <summary>
        /// Turning the signature off is a premium-or-trial feature. Turning it on is always
        /// accepted.
        /// </summary>
        public bool UseSignature
        {
            get { return useSignature; }
            set
            {
                if (useSignature != value)
                {
                    // Example: a free user unchecks the box. The premium dialog is shown and
                    // premium state is re-read. If still not premium, the setter returns without
                    // storing false, so useSignature stays true. If the user upgraded meanwhile,
                    // the change goes ahead.
                    if (value == false && !BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
                    {
                        PremiumNotificationDialogInteraction.ShowDialog(new Notification(){});
                        RefreshPremium();

                        if (IsPremium == false) return;
                    }

                    // Pushes editability to the signature editor through the private write-only
                    // CanEditContent setter.
                    CanEditContent = value && IsPremium;
                    useSignature = value;
                    RaisePropertyChanged(() => UseSignature);
                    // CanEditSignature is computed, so its notification has to be raised here by
                    // hand.
                    RaisePropertyChanged(() => CanEditSignature);
                }
            }
        }

        /// <summary>
        /// Re-reads premium-or-trial mode into IsPremium. Free mode restores the default signature
        /// and forces UseSignature to true; premium mode restores the account's stored signature.
        /// Then it updates editor editability.
        /// </summary>
        private void RefreshPremium()
        {
            IsPremium = BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial;
            var settings = mailApplication.GetMailAccount(account).Settings;

            if (IsPremium == false)
            {
                Signature = MailAccountSettingsDefinitions.Signature.DefaultValue;
                // Re-enters the UseSignature setter with true, which never triggers the premium
                // dialog.
                UseSignature = true;
            }
            else
            {
                Signature = settings.Signature;
            }
            CanEditContent = IsPremium && UseSignature;
        }

        public ISignatureEditorInteractions SignatureEditorInteractions { get; set; }

        /// <summary>
        /// Write-only. It does nothing while SignatureEditorInteractions is still null, so calls
        /// made before the view attaches it have no effect.
        /// </summary>
        private bool CanEditContent
        {
            set
            {
                if (SignatureEditorInteractions != null)
                {
                    if (value)
                    {
                        SignatureEditorInteractions.EnableEdit();
                    }
                    else
                    {
                        SignatureEditorInteractions.DisableEdit();
                    }
                }
            }
        }


        /// <summary>
        /// A cached copy of IsPremiumOrTrial, updated by RefreshPremium. UseSignature and
        /// RefreshPremium branch on it.
        /// </summary>
        public bool IsPremium
        {
            get { return isPremium; }
            set
            {
                if (isPremium != value)
                {
                    isPremium = value;
                    RaisePropertyChanged(() => IsPremium);
                }
            }
        }

        /// <summary>
        /// Cancels first, so any connection test still running is stopped before the close is
        /// requested.
        /// </summary>
        private void OnCancel()
        {
            tokenSource.Cancel();
            PerformClose = true;
        }

        /// <summary>
        /// async void command handler with three outcomes. Field errors switch to the general tab,
        /// server-config errors switch to the connection tab, and otherwise the settings are saved.
        /// </summary>
        private async void OnOk()
        {
            ApplyValidationRules();

            if (HasErrors)
            {
                await dispatcher.InvokeAsync(() =>
                                             {
                                                 // false selects the non-connection tab, where the
                                                 // field-level validation errors are shown.
                                                 IsConnectionTabSelected = false;
                                             }
                                            );
            }
            else if (!AdvancedViewModel.CheckForErrors())
            {
                // SaveSettings also sets PerformClose itself on success. It returns false when a
                // test fails, is cancelled or is waiting on the certificate dialog.
                if (await SaveSettings())
                {
                    PerformClose = true;
                }
            }
            else
            {
                // Error in server config.
                await dispatcher.InvokeAsync(() =>
                                             {
                                                 IsConnectionTabSelected = true;
                                             }
                                            );
            }
        }

        /// <summary>
        /// Returns true once everything is written. Editing stays disabled for the whole call and
        /// is re-enabled in the outer finally on every exit path, including the early returns.
        /// </summary>
        private async Task<bool> SaveSettings()
        {
            CanEdit = false;
            try
            {
                // A fresh source, so a cancel from an earlier attempt does not abort this save.
                // Cancelling this one makes the tests and the check below give up.
                tokenSource = new CancellationTokenSource();

                var mailAccount = mailApplication.GetMailAccount(account);
                var mailAccountSettings = mailAccount.Settings;
                // Reads the signature text from ContentProvider, which the view must set before OK
                // is pressed.
                var signature = ContentProvider.GetContent();
                mailAccountSettings.UseSignature = UseSignature;
                mailAccountSettings.SaveDraftsOn = SaveDraftsOn;
                mailAccountSettings.SaveDraftsMinutes = SaveDraftsMinutes;
                mailAccountSettings.Signature = signature;
                mailAccountSettings.AppendToSentFolder = AppendToSentFolder;

                // When the server settings are unchanged, the display name is applied here
                // directly. Otherwise it is applied later, while the account is offline.
                if (mailAccount.DisplayName != DisplayName && !advancedViewModel.Dirty)
                {
                    mailAccount.DisplayName = DisplayName;
                }

                if (advancedViewModel.Dirty)
                {
                    await dispatcher.InvokeAsync(() =>
                                                 {
                                                     IsConnectionTabSelected = true;
                                                 }
                                                );

                    // Disables the OK command through its CanExecute condition for as long as the
                    // tests run.
                    AdvancedViewModel.ConnectionTestInProgress = true;

                    // Test connection

                    if (!await TestConnection())
                    {
                        return false;
                    }

                    // TestAuthenticate

                    if (!await TestAuthentication())
                    {
                        return false;
                    }

                    // Catches a Cancel or window close that came in after both tests had already
                    // passed.
                    if (tokenSource.IsCancellationRequested)
                    {
                        return false;
                    }

                    DisableInteraction = true;
                    try
                    {
                        // The account goes offline before its credentials and server addresses
                        // change and comes back online after all of them are set.
                        await mailAccount.GoOfflineAsync(OfflineReason.UserActionRequired);
                        mailAccount.DisplayName = DisplayName;

                        mailAccount.IncomingUsername = AdvancedViewModel.IncomingServer.Username;
                        mailAccount.IncomingPassword = AdvancedViewModel.IncomingServer.Password;
                        mailAccount.IncomingServerAddress = AdvancedViewModel.IncomingServer.ServerAddress;
                        mailAccount.IncomingServerPort = AdvancedViewModel.IncomingServer.ServerPortValue;
                        mailAccount.IncomingSecureConnection = AdvancedViewModel.IncomingServer.SecurityType.EnumValue;

                        mailAccount.OutgoingUsername = AdvancedViewModel.OutgoingServer.Username;
                        mailAccount.OutgoingPassword = AdvancedViewModel.OutgoingServer.Password;
                        mailAccount.OutgoingServerAddress = AdvancedViewModel.OutgoingServer.ServerAddress;
                        mailAccount.OutgoingServerPort = AdvancedViewModel.OutgoingServer.ServerPortValue;
                        mailAccount.OutgoingSecureConnection = AdvancedViewModel.OutgoingServer.SecurityType.EnumValue;

                        await mailAccount.GoOnlineAsync();
                    }
                    finally
                    {
                        // Runs even if going offline or online throws, so Cancel and window
                        // closing are not left blocked.
                        DisableInteraction = false;
                    }
                }

                PerformClose = true;

                return true;
            }
            finally
            {
                // Clears the test flag and re-evaluates OK, because the command's CanExecute
                // depends on ConnectionTestInProgress and CanEdit.
                advancedViewModel.ConnectionTestInProgress = false;
                LeftButtonCommand.RaiseCanExecuteChanged();
                CanEdit = true;
            }
        }

        public RelayCommand LeftButtonCommand { get; set; }

        public RelayCommand RightButtonCommand { get; set; }

        /// <summary>
        /// The parameter is the live mail account; it hides the field of the same name. The method
        /// copies incoming and outgoing settings into the advanced view model and then clears its
        /// Dirty flags.
        /// </summary>
        private void InitAdvancedViewModel(IMailAccount account)
        {
            FillServerData(advancedViewModel.IncomingServer,
                           account.IncomingUsername,
                           account.IncomingPassword,
                           account.IncomingServerAddress,
                           account.IncomingServerPort,
                           account.IncomingSecureConnection);

            FillServerData(advancedViewModel.OutgoingServer,
                           account.OutgoingUsername,
                           account.OutgoingPassword,
                           account.OutgoingServerAddress,
                           account.OutgoingServerPort,
                           account.OutgoingSecureConnection);

            // Picks the entry in the incoming server's mail-type list whose EnumValue matches the
            // account's type. GetMailHostData later reads its EnumValue to choose the inbound
            // tester.
            advancedViewModel.IncomingServer.IncomingMail = advancedViewModel.IncomingServer.MailTypes.FirstOrDefault((t) => t.EnumValue == account.MailAccountType);

            // Cleared after filling, so the values just loaded are not treated as user edits when
            // SaveSettings checks Dirty.
            advancedViewModel.IncomingServer.Dirty = false;
            advancedViewModel.OutgoingServer.Dirty = false;

            // Username and password fields are editable only for accounts that do not use OAuth.
            advancedViewModel.IsUserNameAndPasswordEnabled = !account.IsOauth;
        }

        /// <summary>
        /// Copies one server's stored values into either the incoming or the outgoing server view
        /// model. The security type is matched against that view model's own list of options.
        /// </summary>
        private void FillServerData<T>(MailServerViewModel<T> vmServer, string username, string password, string serverAddress, int serverPort, MailSecureSocketOptions secureConnection) where T : BaseValidatedViewModel<T>, IMailServerConfig
        {
            vmServer.ServerAddress = serverAddress;
            vmServer.Username = username;
            // The flag is set only around the port assignment, marking it as a programmatic update
            // rather than user input.
            vmServer.UpdatingPortInternally = true;
            vmServer.ServerPort = serverPort;
            vmServer.UpdatingPortInternally = false;
            vmServer.Password = password;
            vmServer.SecurityType = vmServer.SecurityTypes.FirstOrDefault(x => x.EnumValue == secureConnection);
        }

        /// <summary>
        /// Raises a notification only on change, so setting it true twice notifies only once.
        /// </summary>
        public bool PerformClose
        {
            get { return performClose; }
            set
            {
                if (value != performClose)
                {
                    performClose = value;
                    RaisePropertyChanged(() => PerformClose);
                }
            }
        }

        public AccountWizardAdvancedViewModel AdvancedViewModel => advancedViewModel;

        public int Id { get; set; }
        public string Name { get; set; }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                }
            }
        }

        /// <summary>
        /// False while SaveSettings runs; it is part of the OK command's CanExecute condition.
        /// </summary>
        public bool CanEdit
        {
            get { return canEdit; }
            set
            {
                if (canEdit != value)
                {
                    canEdit = value;

                    // As with DisableInteraction, neither a notification nor a command refresh is
                    // raised once the token is cancelled.
                    if (!tokenSource.IsCancellationRequested)
                    {
                        RaisePropertyChanged(() => CanEdit);
                        LeftButtonCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Tests the incoming server first and the outgoing server only if the incoming test
        /// passes. The inbound tester is chosen by the account type from the advanced view model.
        /// </summary>
        private async Task<bool> TestConnection()
        {
            var testHostData = GetMailHostData(AdvancedViewModel);

            var incomingConnectionTester = inboundConnectionTesterFactory(testHostData.AccountType);

            if (!await TestConnectionInternal(incomingConnectionTester, "incoming", testHostData, tokenSource))
            {
                return false;
            }

            if (!await TestConnectionInternal(outboundConnectionTester, "outgoing", testHostData, tokenSource))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Authenticates incoming first and outgoing only if incoming succeeds, using the usernames
        /// and passwords in the advanced view model.
        /// </summary>
        private async Task<bool> TestAuthentication()
        {
            var isOAuth = false;
            string overridePassword = null;
            var incomingPassword = AdvancedViewModel.IncomingServer.Password;
            if (overridePassword != null)
            {
                incomingPassword = overridePassword;
            }

            var mailHostData = GetMailHostData(AdvancedViewModel);
            var incomingConnectionTester = inboundConnectionTesterFactory(mailHostData.AccountType);

            if (!await TestAuthenticateInternal(incomingConnectionTester, mailHostData,
                                                AdvancedViewModel.IncomingServer.Username, incomingPassword, isOAuth,
                                                "incoming"))
            {
                return false;
            }

            var outgoingPassword = AdvancedViewModel.OutgoingServer.Password;
            if (overridePassword != null)
            {
                outgoingPassword = overridePassword;
            }

            return await TestAuthenticateInternal(outboundConnectionTester, mailHostData,
                                                  AdvancedViewModel.OutgoingServer.Username, outgoingPassword, isOAuth,
                                                  "outgoing");
        }

        private MailHostData GetMailHostData(AccountWizardAdvancedViewModel advancedViewModel)
        {
            return new MailHostData
                   {
                       AccountType = advancedViewModel.IncomingServer.IncomingMail.EnumValue,
                       IncomingServerPort = advancedViewModel.IncomingServer.ServerPortValue,
                       IncomingServerAddress = advancedViewModel.IncomingServer.ServerAddress,
                       IncomingSecureConnection = advancedViewModel.IncomingServer.SecurityType.EnumValue,
                       OutgoingServerPort = advancedViewModel.OutgoingServer.ServerPortValue,
                       OutgoingServerAddress = advancedViewModel.OutgoingServer.ServerAddress,
                       OutgoingSecureConnection = advancedViewModel.OutgoingServer.SecurityType.EnumValue,
                       MailHost = Name.Substring(Name.IndexOf("@") + 1),
                   };
        }

        /// <summary>
        /// Runs one connection test with the account's currently allowed untrusted certificates. A
        /// cancelled failure returns false quietly. An untrusted certificate is stored and the
        /// trust dialog is queued. Any other failure shows the connection error dialog.
        /// </summary>
        private async Task<bool> TestConnectionInternal(IConnectionTester tester, string testDirection, MailHostData testHostData, CancellationTokenSource showAdvancedTokenSource)
        {
            var mailAccount = mailApplication.GetMailAccount(account);

            var connectionTestResult = await tester.TestConnectAsync(testHostData, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), tokenSource.Token);

            if (!connectionTestResult.IsSuccessful)
            {
                if (!connectionTestResult.IsCancelled)
                {
                    if (connectionTestResult.IsUntrustedCertificate)
                    {
                        certificate = connectionTestResult.UntrustedCertificate;
                        var trustCertificateConfirmation = new DialogWithCheckConfirmation()
                        {
                            CheckboxText = localization.Localize("GeneralDialog_DontAskAgain"),
                            Title = localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                            Content = (string.Format(localization.Localize("OSM_AllowUntrustedCertificateMessage"), mailAccount.MailAddress))
                        };

                        // Not awaited, so the method returns false at once and the current save
                        // ends. CertificateDialogCallBack decides later whether to start
                        // SaveSettings again.
                        dispatcher.InvokeAsync( () =>
                        {
                            ConfirmationCertificateInteraction.ShowDialog(trustCertificateConfirmation, CertificateDialogCallBack);
                        }).Forget(logger);

                        return false;
                    }

                    try
                    {
                        var notification = new Notification()
                                           {
                                               Title = localization.Localize("OSM_CannotConnectToServerCaption"),
                                               Content = string.Format(localization.Localize("OSM_CannotConnectToServerMessage"), testDirection)
                                           };

                        // Shows the direction-specific error dialog, which also offers the help
                        // path. An exception while building or queuing it is logged and does not
                        // escape.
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

        /// <summary>
        /// Maps "incoming" or "outgoing", ignoring case and surrounding spaces, to a localized
        /// server label. Any other value leaves the label empty. The dialog itself is shown on the
        /// dispatcher.
        /// </summary>
        private void ShowConnectionErrorDialog(string testDirection, string error)
        {
            var serverDirection = string.Empty;
            if (testDirection.Trim().ToLower() == "incoming")
            {
                serverDirection = localization.Localize("OSM_IncomingServerDirection");
            }
            else if (testDirection.Trim().ToLower() == "outgoing")
            {
                serverDirection = localization.Localize("OSM_OutgoingServerDirection");
            }

            var connectionError = new DialogWithCheckConfirmation()
                                    {
                                        Title = localization.Localize("OSM_CannotConnectToServerCaption"),
                                        Content = string.Format(localization.Localize("OSM_CannotConnectToServerMessage"), serverDirection)
                                   };

            dispatcher.InvokeAsync(() =>
                                   {
                                       HelpInteraction.ShowDialog(connectionError, DialogConfirmationHelpCallBack);
                                   }
                                  );
        }

        /// <summary>
        /// Any answer other than Cancel or OK, such as the dialog's help choice, opens help through
        /// the account service.
        /// </summary>
        private void DialogConfirmationHelpCallBack(DialogWithCheckConfirmation confirmation)
        {
            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel && confirmation.ConfirmResult != MessageBoxWithCheckResult.OK)
            {
                accountService.NeedHelp();
            }
        }

        /// <summary>
        /// Runs one authentication test with the allowed untrusted certificates. It returns false
        /// on cancel, on an untrusted certificate, after which the trust dialog is queued, or on
        /// any other failure, which selects the connection tab and shows a notification. It returns
        /// true only on success.
        /// </summary>
        private async Task<bool> TestAuthenticateInternal(IConnectionTester tester, MailHostData testHostData, string userName, string password, bool isOAuth, string testDirection)
        {
            var mailAccount = mailApplication.GetMailAccount(account);
            var connectionTestResult = await tester.TestAuthenticateAsync(testHostData, userName, password, mailAccount.CertificatesSettingsHelper.GetAllowedUntrustedCertificates(), isOAuth, tokenSource.Token);

            if (connectionTestResult.IsCancelled)
            {
                return false;
            }

            if (!connectionTestResult.IsSuccessful)
            {
                if (!connectionTestResult.IsCancelled)
                {
                    if (connectionTestResult.IsUntrustedCertificate)
                    {
                        certificate = connectionTestResult.UntrustedCertificate;
                        var trustCertificateConfirmation = new DialogWithCheckConfirmation()
                                                           {
                                                               CheckboxText = localization.Localize("GeneralDialog_DontAskAgain"),
                                                               Title = localization.Localize("OSM_AllowUntrustedCertificateTitle"),
                                                               Content = string.Format(localization.Localize("OSM_AllowUntrustedCertificateMessage"), mailAccount.MailAddress)
                                                           };

                        dispatcher.InvokeAsync( () => {
                            ConfirmationCertificateInteraction.ShowDialog(trustCertificateConfirmation, CertificateDialogCallBack);
                        }).Forget(logger);

                        return false;
                    }
                    else
                    {
                        try
                        {
                            var notification = new Notification()
                                               {
                                                   Title = localization.Localize("OSM_CannotAuthenticateToServerCaption"),
                                                   Content = string.Format(localization.Localize("OSM_CannotAuthenticateToServerMessage"), testDirection, connectionTestResult.Error)
                                               };

                            // Switches to the connection tab before the notification appears, so
                            // the user lands on the fields to correct.
                            await dispatcher.InvokeAsync(() =>
                                                         {
                                                             IsConnectionTabSelected = true;
                                                         }
                                                        );

                            NotificationDialogInteraction.ShowDialog(notification);
                        }
                        catch (Exception e)
                        {
                            logger.LogException(e);
                        }
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// OK trusts the stored certificate permanently and Yes trusts it for this session. Any
        /// answer other than Cancel starts SaveSettings again, which reruns both tests against the
        /// updated allowed list. Cancel leaves the dialog open with nothing saved.
        /// </summary>
        private void CertificateDialogCallBack(DialogWithCheckConfirmation confirmation)
        {
            var mailAccount = mailApplication.GetMailAccount(account);
            if (confirmation.ConfirmResult == MessageBoxWithCheckResult.OK)
            {
                mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificatePermanent(certificate);
            }
            else if (confirmation.ConfirmResult == MessageBoxWithCheckResult.Yes)
            {
                mailAccount.CertificatesSettingsHelper.AddAllowedUntrustedCertificateSession(certificate);
            }

            if (confirmation.ConfirmResult != MessageBoxWithCheckResult.Cancel)
            {
                dispatcher.InvokeAsync( async () => await SaveSettings());
            }
        }

        /// <summary>
        /// Set from outside; SaveSettings reads the signature text to save from it.
        /// </summary>
        public IContentProvider ContentProvider { get; set; }

        /// <summary>
        /// Raises a notification on every set, even when the same context is assigned again.
        /// </summary>
        public SignatureEditorContext SignatureEditorContext
        {
            get { return signatureContext; }
            set
            {
                signatureContext = value;
                RaisePropertyChanged( () => SignatureEditorContext);
            }
        }

        public bool AppendToSentFolder
        {
            get { return appendToSentFolder; }
            set
            {
                if (appendToSentFolder != value)
                {
                    appendToSentFolder = value;
                    RaisePropertyChanged(nameof(AppendToSentFolder));
                }
            }
        }
    }
}
