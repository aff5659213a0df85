/*
 * Wizard that drives sign-in and then the choice of sync folder. The constructor stores its
 * services and creates its own LoginBag and ReservedFileSystemNames. It starts at SwitchAccount
 * when the bag's user is already logged in, and at SelectLogin otherwise. CreateStepViewModel
 * builds steps on demand from a step id, each receiving this wizard as its transition target plus
 * the services it needs. The login bag, sync folder and SyncUserStore are shared between steps,
 * and the folder step writes the chosen user into the store this class exposes.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.BrivoVia;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Help;
using QuareFen.Authorization.AppleApi;
using QuareFen.Authorization.FacebookApi;
using QuareFen.BrivoVia;
using QuareFen.Constants.AppInfo;
using OfficeSuite.BrivoVia.Data;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Core.ReservedNames;
using Synchronizer.FileSystem;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using SynchronizerApp.DialogServices;

namespace SynchronizerApp.Windows.Login.ViewModels
{
    public class SetupDriveWizardViewModel : WizardViewModel
    {
        private readonly IAccountInfoRepository accountInfoRepository;

        private readonly IDBCleaner dbCleaner;

        private readonly IDialogService dialogService;

        private readonly IFileSystemFacade fileSystem;

        /// <summary>
        /// Computed once in the constructor and passed to InitializeFirstStep.
        /// </summary>
        private readonly string firstStep;

        /// <summary>
        /// Fixed source tag handed to every step view model that takes a clickedBy argument.
        /// </summary>
        private readonly string clickedBy;

        private readonly IGoogleClientId googleClientId;

        private readonly ILogger logger;

        private readonly IBrivoViaService brivoVia;

        private readonly LoginDataHandler loginDataHandler;

        private readonly IAnalytics analytics;

        private readonly IGA4Analytics ga4Analytics;

        /// <summary>
        /// Passed unchanged to each login step that needs a single-sign store.
        /// </summary>
        private readonly Func<ISingleSignStore> singleSignStoreFactory;

        private readonly IEmailConsentDialogProvider emailConsentDialogProvider;

        private readonly Func<FacebookAuthorization> facebookAuthorizationFactory;

        private readonly Func<AppleAuthorization> appleAuthorizationFactory;

        private readonly MiraLor.AppMode.IApplicationMode applicationMode;

        private readonly IReturnToApp backToAppProtocolService;

        private readonly BrivoViaAppInfo appInfo;

        private readonly HelpCenter helpCenter;

        private readonly IProductId productId;

        private readonly IReservedFileSystemNames reservedFileSystemNames;

        /// <summary>
        /// Created inside this class rather than injected; GetFirstStep reads it, and the folder
        /// step shares it.
        /// </summary>
        private readonly ILoginBag loginBag;

        private readonly IPartnerProvider partnerProvider;

        private readonly IPurchaseVerifier purchaseVerifier;

        private readonly IOfficeSuiteUrlBuilder officeSuiteUrlBuilder;

        private readonly ISyncFolder syncFolder;

        public SetupDriveWizardViewModel(
            IBrivoViaService brivoVia,
            IOfficeSuiteUrlBuilder officeSuiteUrlBuilder,
            IPartnerProvider partnerProvider,
            IGoogleClientId googleClientId,
            IPurchaseVerifier purchaseVerifier,
            ILogger logger,
            IFileSystemFacade fileSystem,
            ISyncFolder syncFolder,
            SyncUserStore syncUserStore,
            IAccountInfoRepository accountInfoRepository,
            IDBCleaner dbCleaner,
            IProductId productId,
            IDialogService dialogService,
            IAnalytics analytics,
            LoginDataHandler loginDataHandler,
            IGA4Analytics ga4Analytics,
            Func<ISingleSignStore> singleSignStoreFactory,
            IEmailConsentDialogProvider emailConsentDialogProvider,
            Func<FacebookAuthorization> facebookAuthorizationFactory,
            Func<AppleAuthorization> appleAuthorizationFactory,
            MiraLor.AppMode.IApplicationMode applicationMode,
            IReturnToApp backToAppProtocolService,
            BrivoViaAppInfo appInfo,
            HelpCenter helpCenter)
        {
            this.brivoVia = brivoVia;
            this.logger = logger;
            this.partnerProvider = partnerProvider;
            this.officeSuiteUrlBuilder = officeSuiteUrlBuilder;
            // This must be assigned before GetFirstStep runs at the end of the constructor.
            loginBag = new LoginBag();
            this.purchaseVerifier = purchaseVerifier;
            this.googleClientId = googleClientId;
            this.fileSystem = fileSystem;
            this.syncFolder = syncFolder;
            SyncUserStore = syncUserStore;
            this.accountInfoRepository = accountInfoRepository;
            this.dbCleaner = dbCleaner;
            this.productId = productId;
            this.dialogService = dialogService;
            this.analytics = analytics;
            // Created here and handed to the folder step for its emptiness check.
            reservedFileSystemNames = new ReservedFileSystemNames();
            clickedBy = "synchronizer_get_started";
            this.loginDataHandler = loginDataHandler;
            this.ga4Analytics = ga4Analytics;
            this.singleSignStoreFactory = singleSignStoreFactory;
            this.emailConsentDialogProvider = emailConsentDialogProvider;
            this.facebookAuthorizationFactory = facebookAuthorizationFactory;
            this.appleAuthorizationFactory = appleAuthorizationFactory;
            this.applicationMode = applicationMode;
            this.backToAppProtocolService = backToAppProtocolService;
            this.appInfo = appInfo;
            this.helpCenter = helpCenter;

            // Both calls come after every assignment, since GetFirstStep reads loginBag.
            firstStep = GetFirstStep();

            InitializeFirstStep(firstStep);
        }

        /// <summary>
        /// The same instance is handed to the folder step, which sets SyncUser on it before
        /// requesting Close.
        /// </summary>
        public SyncUserStore SyncUserStore { get; }

        /// <summary>
        /// Only the Close id ends the wizard; the folder step requests it, and so does
        /// OpenSyncFolder when no user is logged in.
        /// </summary>
        protected override bool ShouldClose(string stepToNavigate)
        {
            return stepToNavigate == "Close";
        }

        /// <summary>
        /// Maps a step id to a new step view model. The second argument is the default back step:
        /// SelectLogin for the sign-in sub-flows and null elsewhere. Each call builds a fresh
        /// instance.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep result = null;
            Func<ISingleSignStore> createSingleSignStore = singleSignStoreFactory;

            switch (stepId)
            {
                case "SelectLogin":
                    result = new SelectLoginViewModel(this, null, brivoVia, loginDataHandler,
                        logger, purchaseVerifier, ga4Analytics, clickedBy, createSingleSignStore, emailConsentDialogProvider, applicationMode)
                    {
                        HeaderText = LocalizersRegistry.Localize("LoginWindowSignInTitle"),
                        DescriptionText = GetDescriptionText()
                    };

                    // When the current user of BrivoVia signed in by email, the address is
                    // prefilled; the cast matches the object built just above.
                    if (BrivoVia.Instance.CurrentUser.LoginType == LoginType.email)
                        ((SelectLoginViewModel)result).Email = BrivoVia.Instance.CurrentUser.Email;
                    break;
                case "FacebookLogin":
                    // Facebook, Google and Apple steps differ in their provider argument, and all
                    // fall back to SelectLogin.
                    result = new FacebookLoginViewModel(this, "SelectLogin", brivoVia, loginDataHandler, logger,
                        purchaseVerifier, ga4Analytics, clickedBy, createSingleSignStore, facebookAuthorizationFactory,
                        emailConsentDialogProvider, applicationMode, backToAppProtocolService);
                    break;
                case "GoogleLogin":
                    result = new GoogleLoginViewModel(this, "SelectLogin", googleClientId, brivoVia, loginDataHandler,
                        logger, purchaseVerifier, ga4Analytics, clickedBy, createSingleSignStore, emailConsentDialogProvider,
                        applicationMode, backToAppProtocolService);
                    break;
                case "AppleLogin":
                    result = new AppleLoginViewModel(this, "SelectLogin", brivoVia, loginDataHandler, logger,
                        purchaseVerifier, ga4Analytics, clickedBy, createSingleSignStore, appleAuthorizationFactory,
                        emailConsentDialogProvider, applicationMode, backToAppProtocolService);
                    break;
                case "CreateAccount":
                    result = new CreateAccountViewModel(this, "SelectLogin", brivoVia,
                        loginDataHandler, logger, purchaseVerifier, ga4Analytics, appInfo, createSingleSignStore,
                        emailConsentDialogProvider, clickedBy, applicationMode);
                    break;
                case "PasswordRecovery":
                    result = new PasswordRecoveryViewModel(this, "SelectLogin", brivoVia,
                        loginDataHandler, logger, purchaseVerifier, ga4Analytics, createSingleSignStore,
                        emailConsentDialogProvider, applicationMode);
                    break;
                case "PasswordRecoveryFinish":
                    result = new PasswordRecoveryFinishViewModel(this, "SelectLogin", brivoVia, loginDataHandler,
                        logger, purchaseVerifier, ga4Analytics, clickedBy, createSingleSignStore,
                        emailConsentDialogProvider, applicationMode);
                    break;
                case "AccountNotVerified":
                    // This step receives only the Api member of brivoVia.
                    result = new AccountNotVerifiedViewModel(this, null, brivoVia.Api);
                    break;
                case "AccountCreatedSuccessfully":
                    result = new AccountCreatedViewModel(this, null, partnerProvider, brivoVia);
                    break;
                case "UwpAccountCreatedSuccessfully":
                    // The Uwp ids map to the Microsoft Store variants of the account-created and
                    // sign-in-succeeded steps.
                    result = new MicrosoftStoreAccountCreatedViewModel(this, null, partnerProvider, brivoVia);
                    break;
                case "UwpSignInSucceeded":
                    result = new MicrosoftStoreSignInSucceededViewModel(this, null, partnerProvider, brivoVia);
                    break;
                case "AssociateSubscriptionFailed":
                    result = new AssociateSubscriptionFailedViewModel(this, null, logger, helpCenter);
                    break;
                case "Progress":
                    result = new ProgressViewModel(this, null);
                    break;
                // Finish and SetupSyncFolder build the same step, so a finished login lands on
                // folder selection, built with this wizard's loginBag and SyncUserStore.
                case "Finish":
                case "SetupSyncFolder":
                    result = new SelectSyncFolderViewModel(this, null, fileSystem, syncFolder, loginBag,
                        accountInfoRepository, SyncUserStore, dbCleaner, dialogService, reservedFileSystemNames,
                        logger, analytics);
                    break;
                case "SwitchAccount":
                    // Alias and name are read from the BrivoVia current user at the moment the
                    // step is created.
                    var userAlias = BrivoVia.Instance.CurrentUser.CurrentAlias;
                    var userName = BrivoVia.Instance.CurrentUser.Name;
                    result = new SwitchAccountViewModel(this, null, userAlias, userName, analytics);
                    break;
                default:
                    // Any id not listed, including a mistyped GoToState target, throws here.
                    throw new ArgumentException("Not supported Login Step");
            }

            return result;
        }

        private string GetDescriptionText()
        {
            // The EvdeRel partner gets its own localized subtitle, and all others get the default
            // one.
            if (partnerProvider.IsPartner(PartnerName.EvdeRel))
            {
                return LocalizersRegistry.Localize("EvdeRelLoginWindowSignInSubtitle");
            }

            return LocalizersRegistry.Localize("LoginWindowSignInSubtitle");
        }

        private string GetFirstStep()
        {
            // A logged-in user in the bag starts at SwitchAccount to continue or change account;
            // otherwise sign-in starts at SelectLogin.
            if (loginBag.User.IsLogged)
            {
                return "SwitchAccount";
            }

            return "SelectLogin";
        }
    }
}
