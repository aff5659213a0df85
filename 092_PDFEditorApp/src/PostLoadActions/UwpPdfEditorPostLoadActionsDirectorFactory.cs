/*
 * Factory that builds a UwpPdfEditorPostLoadActionsDirector for a given language. The constructor
 * only stores the shared services. Create then builds new per-language actions on every call and
 * passes them, with the stored services, to the new director. Promotions are optional and depend
 * on the director settings.
 */
using System.Windows.Threading;
using PDFEditorApp.Banderols;
using PDFEditorApp.WindowsStore.TipOfTheDay;
using MSApp = MiraLor;
using OfficeSuite.BrivoVia.Contracts;

namespace PDFEditorApp.PostLoadActions
{
    /// <summary>
    /// The store, account, settings and dialog services held here are shared by every director this
    /// factory creates. Only the actions built inside Create are new each time.
    /// </summary>
    public class UwpPdfEditorPostLoadActionsDirectorFactory : MSApp.PostLoadActions.IPostLoadActionsDirectorFactory
    {
        private readonly MSApp.WindowsStore.WindowsStoreConnect storeConnect;
        private readonly MSApp.WindowsStore.IMicrosoftStore store;
        private readonly MSApp.AppMode.ApplicationMode appMode;
        private readonly MSApp.WindowsStore.Banderols.UwpBanderolsViewModel banderolsViewModel;
        private readonly MSApp.NewFeatures.WhatIsNewFeatures whatIsNewFeatures;
        private readonly Dispatcher dispatcher;
        private readonly MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures;
        private readonly MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider;
        private readonly MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider;
        private readonly MSApp.Account.IManageAccount manageAccount;
        private readonly MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;
        private readonly IApplications applications;
        private readonly MSApp.Promotions.UI.IPromotionsPanelViewModel promotionsViewModel;
        private readonly MSApp.PostLoadActions.IPostLoadActionsDirectorSettings settings;
        private readonly MSApp.BrivoVia.Upgrade.IUpgrader upgrader;
        private readonly MSApp.OfficeSuiteUrl.IOfficeSuiteUrlBuilder officeSuiteUrlBuilder;
        private readonly MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp;
        private readonly MSApp.DialogServices.IDialogsService dialogsService;
        private readonly MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider;
        private readonly OfficeSuite.Settings.ISharedSettingsRepository officeSuiteSettingsRepository;
        private readonly MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider;
        private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
        private readonly IPayments payments;

        /// <summary>
        /// Stores every argument unchanged with no null checks, so a missing dependency surfaces
        /// only when Create or the director uses it.
        /// </summary>
        public UwpPdfEditorPostLoadActionsDirectorFactory(MSApp.WindowsStore.WindowsStoreConnect storeConnect,
            MSApp.WindowsStore.IMicrosoftStore store,
            MSApp.AppMode.ApplicationMode appMode,
            MSApp.WindowsStore.Banderols.UwpBanderolsViewModel banderolsViewModel,
            MSApp.NewFeatures.WhatIsNewFeatures whatIsNewFeatures,
            Dispatcher dispatcher,
            MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures,
            MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider,
            MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider,
            MSApp.Account.IManageAccount manageAccount,
            MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            IApplications applications,
            MSApp.Promotions.UI.IPromotionsPanelViewModel promotionsViewModel,
            MSApp.PostLoadActions.IPostLoadActionsDirectorSettings settings,
            MSApp.BrivoVia.Upgrade.IUpgrader upgrader,
            MSApp.OfficeSuiteUrl.IOfficeSuiteUrlBuilder officeSuiteUrlBuilder,
            MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp,
            MSApp.DialogServices.IDialogsService dialogsService,
            MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider,
            OfficeSuite.Settings.ISharedSettingsRepository officeSuiteSettingsRepository,
            MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService)
        {
            this.storeConnect = storeConnect;
            this.store = store;
            this.appMode = appMode;
            this.banderolsViewModel = banderolsViewModel;
            this.whatIsNewFeatures = whatIsNewFeatures;
            this.dispatcher = dispatcher;
            this.premiumFeatures = premiumFeatures;
            this.uwpGoPremiumConfigurationProvider = uwpGoPremiumConfigurationProvider;
            this.viewModeConfigurationProvider = viewModeConfigurationProvider;
            this.manageAccount = manageAccount;
            this.trialAvailability = trialAvailability;
            this.applications = applications;
            this.promotionsViewModel = promotionsViewModel;
            this.settings = settings;
            this.upgrader = upgrader;
            this.officeSuiteUrlBuilder = officeSuiteUrlBuilder;
            this.featuredInApp = featuredInApp;
            this.dialogsService = dialogsService;
            this.emailConsentDialogProvider = emailConsentDialogProvider;
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
            this.trialWithoutCardConfigProvider = trialWithoutCardConfigProvider;
            this.brivoViaService = brivoViaService;
        }

        /// <summary>
        /// Each call returns a new director with its own WhatIsNew, tip-of-the-day,
        /// download-promotions and promotions actions. The language name is passed to
        /// WhatIsNewAction and PromotionsAction.
        /// </summary>
        public MSApp.PostLoadActions.IPostLoadActionDirector Create(string fourLetterISOLanguageName)
        {
            MSApp.PostLoadActions.WhatIsNewAction whatIsNew = new MSApp.PostLoadActions.WhatIsNewAction(whatIsNewFeatures, fourLetterISOLanguageName);
            // appMode.IsPremium and trialAvailability.IsTrialAvailable are read once, when Create
            // runs, and the tip-of-the-day action keeps those values. A change to premium or trial
            // state after creation is not seen by this action.
            UwpPdfExtraTipOfTheDayAction uwpTipOfTheDayAction = new PDFEditorApp.WindowsStore.TipOfTheDay.UwpPdfExtraTipOfTheDayAction(dialogsService, appMode.IsPremium, trialAvailability.IsTrialAvailable);
            MSApp.WindowsStore.PostloadActions.DownloadPromotionsAction downloadPromotionsAction = new MSApp.WindowsStore.PostloadActions.DownloadPromotionsAction(applications);
            // When SubscribeForPromotions is false, the promotions argument is null, and the
            // director must be able to run without a promotions action. When it is true, a new
            // PromotionsAdmission is created for this director.
            MSApp.PostLoadActions.PromotionsAction promotionsAction = settings.SubscribeForPromotions
                ? new MSApp.PostLoadActions.PromotionsAction(promotionsViewModel, new MSApp.Promotions.PromotionsAdmission(), fourLetterISOLanguageName)
                : null;
            // Argument order must match the director's constructor exactly, because the call is
            // positional. Two of the arguments are IAction and have the same type, so swapping
            // whatIsNew, tipOfTheDay, downloadPromotions or promotions would still compile.
            UwpPdfEditorPostLoadActionsDirector uwpDirector = new UwpPdfEditorPostLoadActionsDirector(appMode,
                dispatcher,
                whatIsNew,
                uwpTipOfTheDayAction,
                downloadPromotionsAction,
                promotionsAction,
                premiumFeatures,
                banderolsViewModel,
                storeConnect,
                store,
                uwpGoPremiumConfigurationProvider,
                viewModeConfigurationProvider,
                trialAvailability,
                upgrader,
                manageAccount,
                officeSuiteUrlBuilder,
                featuredInApp,
                dialogsService,
                emailConsentDialogProvider,
                officeSuiteSettingsRepository,
                new MSApp.EULA.EulaAdmission(),
                trialWithoutCardConfigProvider,
                brivoViaService);

            return uwpDirector;
        }
    }
}
