/*
 * Runs the setup wizard for signing in and choosing a sync folder. It holds the shared SetupStore
 * and the dependencies every step needs, and builds each step view model on demand from a step id,
 * passing itself as the step's IStepTransition. The first step is SwitchAccount when a user is
 * already logged in, otherwise SelectLogin; most login steps use SelectLogin as their back step.
 * Several ids lead to the sync folder step, and ShouldClose is true only for "Close".
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia.Api.Login;
using QuareFen.BrivoVia.Api.Trackers;
using MiraLor.BrivoVia.AppInfo;
using QuareFen.BrivoVia.Data;
using QuareFen.BrivoVia.Login;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.AssociateSubscriptionFailed;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.Controls.Dialogs.Utils;
using MiraLor.Controls.Dialogs;
using MiraLor.Partners;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Common;
using Synchronizer.FileSystem;
using System;
using Synchronizer.Core.ReservedNames;
using MiraLor.Controls.Dialogs.Login;
using Synchronizer.Localization.Resources;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage;
using SynchronizerApp.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Help;
using Synchronizer.Drive;
using SynchronizerApp.SystemRegistry;
using SynchronizerApp.SystemIntegration;
using QuareFen.Authorization.FacebookApi;
using QuareFen.Authorization.AppleApi;
using Synchronizer.Core.SelectiveSync;
using QuareFen.BrivoVia.SingleSign;
using QuareFen.Configuration.AppSettings;

namespace SynchronizerApp.Login.ViewModels;

public class SetupDriveWizardViewModel : WizardViewModel
{
    private readonly ILogger logger;
    private readonly IPartnerProvider partnerProvider;
    private readonly IPurchaseVerifier purchaseVerifier;
    private readonly IBrivoViaService brivoVia;
    private readonly IGoogleClientId googleClientId;
    private readonly IFileSystemFacade fileSystem;
    private readonly ISyncFolder syncFolder;
    /// <summary>
    /// Chosen once in the constructor from the login state at that moment and not re-evaluated if
    /// the user later logs in or out.
    /// </summary>
    private readonly string firstStep;
    private readonly IAccountInfoRepository accountInfoRepository;
    private readonly IDBCleaner dbCleaner;
    private readonly IDialogService dialogService;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IReservedFileSystemNames reservedFileSystemNames;
    private readonly IExplorerIntegration explorerIntegration;
    /// <summary>
    /// Fixed source value passed to the sign-in, social login, account creation and
    /// password-recovery-finish steps.
    /// </summary>
    private readonly string clickedBy;
    private readonly ILoginDataHandler loginDataHandler;
    /// <summary>
    /// These are handed to the login steps as factories rather than being resolved here.
    /// </summary>
    private readonly Func<ISingleSignStore> singleSignStoreFactory;
    private readonly Func<FacebookAuthorization> facebookAuthorizationFactory;
    private readonly Func<AppleAuthorization> appleAuthorizationFactory;
    private readonly IEmailConsentDialogProvider emailConsentDialogProvider;
    private readonly IAppInfo appInfo;
    private readonly HelpCenter helpCenter;
    private readonly IApplicationMode applicationMode;    
    /// <summary>
    /// Passed unchanged to each sync folder step, which calls it with true.
    /// </summary>
    private readonly Func<bool, ISelectiveSyncService> selectiveSyncServiceFactory;
    private readonly IAutoStart autoStart;
    private readonly IBackToAppProtocolService backToAppProtocolService;

    public SetupDriveWizardViewModel(
        IBrivoViaService brivoVia, 
        IPartnerProvider partnerProvider, 
        IGoogleClientId googleClientId,
        IPurchaseVerifier purchaseVerifier,
        ILogger logger,
        IFileSystemFacade fileSystem, 
        ISyncFolder syncFolder,
        SetupStore setupStore,
        IAccountInfoRepository accountInfoRepository,
        IDBCleaner dbCleaner,
        IDialogService dialogService,
        IGA4Analytics ga4Analytics,
        IReservedFileSystemNames reservedFileSystemNames,
        IExplorerIntegration explorerIntegration,
        Func<bool, ISelectiveSyncService> selectiveSyncServiceFactory,
        ILoginDataHandler loginDataHandler,
        Func<ISingleSignStore> singleSignStoreFactory,
        Func<FacebookAuthorization> facebookAuthorizationFactory,
        Func<AppleAuthorization> appleAuthorizationFactory,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        IAppInfo appInfo,
        HelpCenter helpCenter,
        IApplicationMode applicationMode,
        IAutoStart autoStart,
        IBackToAppProtocolService backToAppProtocolService)
    {
        this.brivoVia = brivoVia;
        this.logger = logger;
        this.partnerProvider = partnerProvider;
        this.purchaseVerifier = purchaseVerifier;
        this.googleClientId = googleClientId;
        this.fileSystem = fileSystem;
        this.syncFolder = syncFolder;
        // The same SetupStore goes to each sync folder step, so the user and path it records are
        // visible through Store.
        Store = setupStore;
        this.accountInfoRepository = accountInfoRepository;
        this.dbCleaner = dbCleaner;
        this.dialogService = dialogService;
        this.ga4Analytics = ga4Analytics;
        // A ReservedFileSystemNames created here is what the sync folder step uses to decide
        // whether a folder counts as empty.
        this.reservedFileSystemNames = new ReservedFileSystemNames();
        this.clickedBy = "synchronizer_get_started";
        this.explorerIntegration = explorerIntegration;
        this.loginDataHandler = loginDataHandler;
        this.singleSignStoreFactory = singleSignStoreFactory;
        this.facebookAuthorizationFactory = facebookAuthorizationFactory;
        this.appleAuthorizationFactory = appleAuthorizationFactory;
        this.selectiveSyncServiceFactory = selectiveSyncServiceFactory;
        this.emailConsentDialogProvider = emailConsentDialogProvider;
        this.appInfo = appInfo;
        this.helpCenter = helpCenter;
        this.applicationMode = applicationMode;
        this.autoStart = autoStart;
        this.backToAppProtocolService = backToAppProtocolService;

        // GetFirstStep reads brivoVia, so these calls must follow the assignments; keeping them
        // last also means any step built for the first id finds every field set.
        firstStep = GetFirstStep();
        InitializeFirstStep(firstStep);
    }

    public SetupStore Store { get; }

    /// <summary>
    /// Compares case-sensitively with the exact id "Close", which the sync folder step requests
    /// when setup finishes or the user is no longer logged in.
    /// </summary>
    protected override bool ShouldClose(string stepToNavigate)
    {
        return stepToNavigate == "Close";
    }

    /// <summary>
    /// Creates a new step instance on every call. A null back step means no default back step,
    /// while the social login, account creation and password recovery steps use "SelectLogin".
    /// </summary>
    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        IWizardStep stepViewModel = null;

        switch (stepId)
        {
            case "SelectLogin":
                var selectLoginViewModel = new SelectLoginViewModel(
                    this,
                    null,
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    clickedBy,
                    singleSignStoreFactory,
                    emailConsentDialogProvider,
                    applicationMode)
                {
                    HeaderText = SharedStrings.LoginWindowSignInTitle,
                    DescriptionText = GetDescriptionText()
                };
                // Prefills the email only for email logins; other login types leave Email
                // untouched.
                if (brivoVia.User.LoginType == LoginType.Email)
                {
                    selectLoginViewModel.Email = brivoVia.User.Email;
                }
                stepViewModel = selectLoginViewModel;
                break;
            case "FacebookLogin":
                // The three social login steps differ only in what they authenticate with:
                // Facebook and Apple receive their authorization factories, Google receives
                // googleClientId; all three also get backToAppProtocolService.
                stepViewModel = new FacebookLoginViewModel(
                    this,
                    "SelectLogin",
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    clickedBy,
                    singleSignStoreFactory,
                    facebookAuthorizationFactory,
                    emailConsentDialogProvider,
                    applicationMode,
                    backToAppProtocolService);
                break;
            case "GoogleLogin":
                stepViewModel = new GoogleLoginViewModel(
                    this,
                    "SelectLogin",
                    googleClientId,
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    clickedBy,
                    singleSignStoreFactory,
                    emailConsentDialogProvider,
                    applicationMode,
                    backToAppProtocolService);
                break;
            case "AppleLogin":
                stepViewModel = new AppleLoginViewModel(
                    this,
                    "SelectLogin",
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    clickedBy,
                    singleSignStoreFactory,
                    appleAuthorizationFactory,
                    emailConsentDialogProvider,
                    applicationMode,
                    backToAppProtocolService);
                break;
            case "CreateAccount":
                stepViewModel = new CreateAccountViewModel(
                    this,
                    "SelectLogin", 
                    brivoVia, 
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    appInfo,
                    singleSignStoreFactory,
                    emailConsentDialogProvider,
                    clickedBy,
                    applicationMode,
                    "");
                break;
            case "PasswordRecovery":
                stepViewModel = new PasswordRecoveryViewModel(
                    this, 
                    "SelectLogin",
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    singleSignStoreFactory,
                    emailConsentDialogProvider,
                    applicationMode);
                break;
            case "PasswordRecoveryFinish":
                stepViewModel = new PasswordRecoveryFinishViewModel(
                    this,
                    "SelectLogin",
                    brivoVia,
                    loginDataHandler,
                    logger,
                    purchaseVerifier,
                    ga4Analytics,
                    clickedBy,
                    singleSignStoreFactory,
                    emailConsentDialogProvider,
                    applicationMode);
                break;
            case "AccountNotVerified":
                // This step receives only the API object from brivoVia, not the whole service.
                stepViewModel = new MiraLor.Controls.Dialogs.AccountNotVerifiedViewModel(this, null, brivoVia.Api);
                break;
            case "AccountCreatedSuccessfully":
                // The three partner-aware success steps take partnerProvider and brivoVia and have
                // no back step.
                stepViewModel = new AccountCreatedViewModel(this, null, partnerProvider, brivoVia);
                break;
            case "UwpAccountCreatedSuccessfully":
                stepViewModel = new UwpAccountCreatedViewModel(this, null, partnerProvider, brivoVia);
                break;
            case "UwpSignInSucceeded":
                stepViewModel = new UwpSignInSucceededViewModel(this, null, partnerProvider, brivoVia);
                break;
            case "PurchaseAssociatedToAnotherUser":
                stepViewModel = new PurchaseAssociatedToAnotherUserViewModel(this, null);
                break;
            case "AssociateSubscriptionFailed":
                stepViewModel = new AssociateSubscriptionFailedViewModel(this, null, logger, helpCenter);
                break;
            case "Progress":
                stepViewModel = new ProgressViewModel(this, null);
                break;
            // InvalidOneOff, Finish and SetupSyncFolder all open the sync folder step, so a login
            // flow ending on any of them lands on folder selection with the shared Store.
            case "InvalidOneOff":
            case "Finish":
            case "SetupSyncFolder":
                stepViewModel = new SelectSyncFolderViewModel(
                    this, 
                    null,
                    fileSystem, 
                    syncFolder, 
                    accountInfoRepository, 
                    Store,
                    dbCleaner, dialogService, 
                    reservedFileSystemNames, 
                    logger, 
                    explorerIntegration, 
                    selectiveSyncServiceFactory,                    
                    brivoVia,
                    autoStart);
                break;
            case "SwitchAccount":
                // Alias and name are read when the step is built; because this step comes first
                // only when a user is already logged in, they describe that user.
                var user = brivoVia.User;
                stepViewModel = new SwitchAccountViewModel(this, null, user.CurrentAlias, user.Name);
                break;
            default:
                // Unlisted ids, "Close" among them, throw here, so step ids used with GoToState
                // must match these labels exactly.
                throw new ArgumentException("Not supported Login Step");
        }

        return stepViewModel;
    }

    private string GetDescriptionText()
    {
        // The EvdeRel partner gets its own subtitle; any other partner, or none, gets the default.
        if (partnerProvider.IsPartner(PartnerName.EvdeRel))
        {
            return DriveStrings.EvdeRelLoginWindowSignInSubtitle;
        }
        else
        {
            return DriveStrings.LoginWindowSignInSubtitle;
        }
    }

    /// <summary>
    /// A logged-in user starts at SwitchAccount, which offers to continue with that account or sign
    /// in with another.
    /// </summary>
    private string GetFirstStep()
    {
        if (brivoVia.User.IsLogged)
        {
            return "SwitchAccount";
        }

        return "SelectLogin";
    }
}
