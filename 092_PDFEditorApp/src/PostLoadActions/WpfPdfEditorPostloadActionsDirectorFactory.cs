/*
 * Factory that builds the WPF PdfEditorPostLoadActionsDirector for each language and module
 * launch. The constructor only stores long-lived services. On every call, Create builds new
 * actions: WhatIsNew, optional promotions, partner activation, auto login, tip of the day and auto
 * activation. It also builds one CheckoutService, shared by the tip of the day, the director and
 * the trial-duration getter. It then resolves the partner and passes everything, plus
 * isFirstModuleLaunch, to the director.
 */
using System.Windows.Threading;
using PDFEditorApp.Banderols;
using PDFEditorApp.Dialogs;
using PDFEditorApp.InApps;
using PDFEditorApp.InApps.Promos;
using PDFEditorApp.Utils;
using MSApp = MiraLor;
using OfficeSuite.Settings;

namespace PDFEditorApp.PostLoadActions
{
    /// <summary>
    /// Holds the services that every WPF director created by this factory shares.
    /// </summary>
    public class WpfPdfEditorPostloadActionsDirectorFactory : MSApp.PostLoadActions.IPostLoadActionsDirectorFactory
    {
        private readonly MSApp.AppMode.ApplicationMode appMode;
        private readonly WpfPdfExtraBanderolsViewModel banderolsViewModel;
        private readonly MSApp.NewFeatures.WhatIsNewFeatures whatIsNewFeatures;
        private readonly MSApp.Promotions.UI.IPromotionsPanelViewModel promotionsViewModel;
        private readonly Dispatcher dispatcher;
        private readonly MSApp.Partners.IPartnerProvider partnerProvider;
        private readonly MSApp.PostLoadActions.IPostLoadActionsDirectorSettings settings;
        private readonly MSApp.PostLoadActions.BanderolsPresenter banderolsPresenter;
        private readonly MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures;
        private readonly MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider goPremiumConfigurationProvider;
        private readonly MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider trialConfigurationProvider;
        private readonly MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider;
        private readonly MSApp.Utils.Analytics.IGA4Analytics ga4Analytics;
        private readonly MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;
        private readonly MSApp.BrivoVia.Upgrade.IUpgrader upgrader;
        private readonly MSApp.Controls.Dialogs.PersonalPromo.IPersonalPromoAdmission personalPromoAdmission;
        private readonly MSApp.Utils.IFirstStartUpDateProvider firstStartUpDateProvider;
        private readonly MSApp.BrivoVia.Features.IProductFeatures productFeatures;
        private readonly MSApp.TagManager.Providers.StartupLogin.IStartupLoginConfigurationProvider startupLoginConfigurationProvider;
        private readonly PdfEditorDialogService dialogService;
        private readonly PromoProcessor promoProcessor;
        private readonly UpgradableSubscriptionIdProcessor upgradableSubscriptionIdProcessor;
        private readonly MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp;
        private readonly MSApp.TagManager.Providers.InApps.IInApps inAppsProvider;
        private readonly MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider;
        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;
        private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
        /// <summary>
        /// Gives persisted state to both the WhatIsNew shown-version tracker and the tip-of-the-day
        /// dialog settings built in Create.
        /// </summary>
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        /// <summary>
        /// Passed only to the CheckoutService created in Create.
        /// </summary>
        private readonly QuareFen.Telemetry.ITelemetry telemetry;
        /// <summary>
        /// Used only to build the EulaAdmission handed to each director.
        /// </summary>
        private readonly QuareFen.Configuration.Installer.IInstallDataRegistries installDataRegistries;

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create the factory. It
        /// stores every argument unchanged and checks none for null.
        /// </summary>
        internal WpfPdfEditorPostloadActionsDirectorFactory(
            MSApp.AppMode.ApplicationMode appMode,
            WpfPdfExtraBanderolsViewModel banderolsViewModel,
            MSApp.NewFeatures.WhatIsNewFeatures whatIsNewFeatures,
            MSApp.Promotions.UI.IPromotionsPanelViewModel promotionsViewModel,
            MSApp.Partners.IPartnerProvider partnerProvider,
            Dispatcher dispatcher,
            MSApp.PostLoadActions.IPostLoadActionsDirectorSettings settings,
            MSApp.PostLoadActions.BanderolsPresenter banderolsPresenter,
            MSApp.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures,
            MSApp.Controls.Dialogs.GoPremium.GoPremiumConfigProvider.IGoPremiumConfigurationProvider goPremiumConfigurationProvider,
            MSApp.Controls.Dialogs.Trial.TrialConfigProvider.ITrialConfigurationProvider trialConfigurationProvider,
            MSApp.TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigurationProvider,
            MSApp.Utils.Analytics.IGA4Analytics ga4Analytics,
            MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MSApp.BrivoVia.Upgrade.IUpgrader upgrader,
            MSApp.Controls.Dialogs.PersonalPromo.IPersonalPromoAdmission personalPromoAdmission,
            MSApp.Utils.IFirstStartUpDateProvider firstStartUpDateProvider,
            MSApp.BrivoVia.Features.IProductFeatures productFeatures,
            MSApp.TagManager.Providers.StartupLogin.IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
            PdfEditorDialogService dialogService,
            PromoProcessor promoProcessor,
            UpgradableSubscriptionIdProcessor upgradableSubscriptionIdProcessor,
            MSApp.TagManager.Providers.InApps.IFeaturedInApp featuredInApp,
            MSApp.TagManager.Providers.InApps.IInApps inAppsProvider,
            MSApp.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider emailConsentDialogProvider,
            ISharedSettingsRepository officeSuiteSettingsRepository,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            IApplicationSettingsRepository applicationSettingsRepository,
            QuareFen.Telemetry.ITelemetry telemetry,
            QuareFen.Configuration.Installer.IInstallDataRegistries installDataRegistries)
        {
            this.appMode = appMode;
            this.banderolsViewModel = banderolsViewModel;
            this.whatIsNewFeatures = whatIsNewFeatures;
            this.promotionsViewModel = promotionsViewModel;
            this.partnerProvider = partnerProvider;
            this.dispatcher = dispatcher;
            this.settings = settings;
            this.banderolsPresenter = banderolsPresenter;
            this.premiumFeatures = premiumFeatures;
            this.goPremiumConfigurationProvider = goPremiumConfigurationProvider;
            this.trialConfigurationProvider = trialConfigurationProvider;
            this.viewModeConfigurationProvider = viewModeConfigurationProvider;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.upgrader = upgrader;
            this.personalPromoAdmission = personalPromoAdmission;
            this.firstStartUpDateProvider = firstStartUpDateProvider;
            this.productFeatures = productFeatures;
            this.startupLoginConfigurationProvider = startupLoginConfigurationProvider;
            this.dialogService = dialogService;
            this.promoProcessor = promoProcessor;
            this.upgradableSubscriptionIdProcessor = upgradableSubscriptionIdProcessor;
            this.featuredInApp = featuredInApp;
            this.inAppsProvider = inAppsProvider;
            this.emailConsentDialogProvider = emailConsentDialogProvider;
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
            this.brivoViaService = brivoViaService;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.telemetry = telemetry;
            this.installDataRegistries = installDataRegistries;
        }

        /// <summary>
        /// Each call returns a new director built from new action objects. isFirstModuleLaunch is
        /// not read here and goes straight to the director.
        /// </summary>
        public MSApp.PostLoadActions.IPostLoadActionDirector Create(string fourLetterISOLanguageName, bool isFirstModuleLaunch)
        {
            // WhatIsNewShownVersion reads and writes through applicationSettingsRepository, which
            // is how the action can tell whether it already ran for the current version.
            MSApp.PostLoadActions.WhatIsNewAction whatIsNew = new MSApp.PostLoadActions.WhatIsNewAction(whatIsNewFeatures, new MSApp.NewFeatures.WhatIsNewShownVersion(applicationSettingsRepository), fourLetterISOLanguageName);
            // When SubscribeForPromotions is false, promotions is null and the director receives
            // no promotions action.
            MSApp.PostLoadActions.PromotionsAction promotions = settings.SubscribeForPromotions
                ? new MSApp.PostLoadActions.PromotionsAction(promotionsViewModel, new MSApp.Promotions.PromotionsAdmission(), fourLetterISOLanguageName)
                : null;
            MSApp.PostLoadActions.PartnerActivationAction partnerActivation = new MSApp.PostLoadActions.PartnerActivationAction();
            // Auto login uses the process-wide BrivoVia.Instance, not the injected
            // brivoViaService, together with a new Logger.
            MSApp.PostLoadActions.AutoLoginAction autoLogin = new MSApp.PostLoadActions.AutoLoginAction(MSApp.BrivoVia.BrivoVia.Instance, new MSApp.Logging.Logger());
            // The same checkout service instance goes both to the tip of the day, the director
            // and the trial duration getter below.
            MSApp.WebServices.CheckoutService checkoutService = new MSApp.WebServices.CheckoutService(new MiraLor.Utils.ProductName.PdfEditorProductNameProvider(), new MSApp.Partners.PartnerDiscount(partnerProvider), telemetry);
            // Tip-of-the-day settings are backed by the same applicationSettingsRepository as
            // WhatIsNew, so both keep their state in one store.
            WpfPdfEditorTipOfTheDayAction tipOfTheDay = new WpfPdfEditorTipOfTheDayAction(inAppsProvider,
                checkoutService, appMode, trialAvailability, dialogService,
                new MSApp.Controls.Dialogs.TipOfTheDay.TipOfTheDayDialogSettings(applicationSettingsRepository)
            );
            // Auto activation gets the PDF editor dialog service, and the director later receives
            // the same instance.
            MSApp.PostLoadActions.AutoActivationAction autoActivation = new MSApp.PostLoadActions.AutoActivationAction(dialogService);
            // The partner starts at its default value. TryProvide then writes through the out
            // parameter, but its boolean result is not checked, so whatever value it leaves is
            // passed to the director.
            MSApp.Partners.PartnerName partner = default;
            partnerProvider.TryProvide(out partner);
            // Named arguments guard the long parameter list against swaps between same-typed
            // IAction parameters. The EulaAdmission argument is positional and stays valid only
            // while it sits in the eulaAdmission position of the constructor.
            PdfEditorPostLoadActionsDirector pdfEditorDirector = new PdfEditorPostLoadActionsDirector(appMode, partner,
               dispatcher: dispatcher,
               whatIsNew: whatIsNew,
               promotions: promotions,
               partnerActivation: partnerActivation,
               tipOfTheDay: tipOfTheDay,
               autoLogin: autoLogin,
               autoActivation: autoActivation,
               premiumFeatures: premiumFeatures,
               banderolsViewModel: banderolsViewModel,
               banderolsPresenter: banderolsPresenter,
               goPremiumConfigurationProvider: goPremiumConfigurationProvider,
               trialConfigurationProvider: trialConfigurationProvider,
               viewModeConfigurationProvider: viewModeConfigurationProvider,
               ga4Analytics: ga4Analytics,
               trialAvailability: trialAvailability,
               upgrader: upgrader,
               personalPromoAdmission: personalPromoAdmission,
               firstStartUpDateProvider: firstStartUpDateProvider,
               productFeatures: productFeatures,
               startupLoginConfigurationProvider: startupLoginConfigurationProvider,
               dialogService: dialogService,
               promoProcessor: promoProcessor,
               upgradableSubscriptionIdProcessor: upgradableSubscriptionIdProcessor,
               featuredInApp: featuredInApp,
               inAppsProvider: inAppsProvider,
               emailConsentDialogProvider: emailConsentDialogProvider,
               officeSuiteSettingsRepository: officeSuiteSettingsRepository,
               new MiraLor.EULA.EulaAdmission(installDataRegistries),
               brivoViaService: brivoViaService,
               checkoutService: checkoutService,
               trialDurationGetter: new MiraLor.Controls.Dialogs.Trial.TrialDurationGetter(checkoutService),
               isFirstModuleLaunch: isFirstModuleLaunch);
            return pdfEditorDirector;
        }
    }
}
