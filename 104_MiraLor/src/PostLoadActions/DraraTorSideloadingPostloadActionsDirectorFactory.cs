/*
 * Builds the post-load actions director for the sideloading variant of the app, combining services
 * injected once at construction with objects made fresh on every Create call. The constructor only
 * stores its dependencies. Create assembles the what's-new, promotions and tip-of-the-day actions
 * and a checkout service, and looks up the partner name. It then passes these, the stored services
 * and three newly requested actions from factory delegates into a DraraTorPostLoadActionsDirector.
 * One dialog service, one checkout service and one tip-of-the-day settings object are shared
 * between the tip-of-the-day action and the director.
 */
using MiraLor.ApplicationLifetime;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GalleTraPromo;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.OneOffUpsell;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.NewFeatures;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Partners;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using MiraLor.WebServices;
using MiraLor.OfficeSuiteUrl;
using QuareFen.Configuration.Installer;
using QuareFen.BrivoVia;
using OfficeSuite.Settings;
using System;
using System.Windows.Threading;

namespace MiraLor.PostLoadActions;

/// <summary>
/// Stateless apart from its injected fields, so Create can be called more than once; each call
/// yields an independent director that shares only the injected services.
/// </summary>
public class DraraTorSideloadingPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
    private readonly ApplicationMode appMode;
    private readonly WpfBanderolsViewModel banderolsViewModel;
    private readonly WhatIsNewFeatures whatIsNewFeatures;
    private readonly IPromotionsPanelViewModel promotionsViewModel;
    /// <summary>
    /// Handed to the director unchanged; this factory never uses it itself.
    /// </summary>
    private readonly Dispatcher dispatcher;

    private readonly IPartnerProvider partnerProvider;
    private readonly IPostLoadActionsDirectorSettings settings;
    private readonly BanderolsPresenter banderolsPresenter;
    private readonly IGeneralPremiumFeatures premiumFeatures;
    private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
    private readonly DraraTorTagManagerConfigProvider mtmConfigsProvider;
    private readonly IGA4Analytics ga4Analytics;
    private readonly ITrialAvailability trialAvailability;
    private readonly IUpgrader upgrader;
    private readonly IPersonalPromoAdmission personalPromoAdmission;
    private readonly IEmailConsentDialogProvider emailConsentDialogProvider;
    private readonly ISharedSettingsRepository officeSuiteSettingsRepository;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly IBrivoViaService brivoViaService;
    private readonly IInstallDataRegistries installDataRegistries;
    private readonly MsiCleanupDialogPermissionChecker msiCleanupDialogPermissionChecker;
    private readonly QuareFen.Telemetry.ITelemetry telemetry;
    private readonly ICheckoutServiceUrls checkoutServiceUrls;
    private readonly BrivoViaAppInfo appInfo;
    private readonly LoyaltyPromoStateManager promoPromoStateManager;
    private readonly IStandaloneTrialStarter standaloneTrialStarter;
    private readonly AutoTrialEndedDialogAdmission autoTrialEndedDialogAdmission;
    private readonly IApplicationLifetime applicationShutdown;
    /// <summary>
    /// Held as a delegate rather than an instance so that Create can ask for a new action each time
    /// it runs; the delegate is first invoked in Create, not here.
    /// </summary>
    private readonly Func<AutoLoginAction> autoLoginActionFactory;
    private readonly ILogger logger;
    /// <summary>
    /// Like the auto-login delegate, invoked once per Create call.
    /// </summary>
    private readonly Func<AutoActivationAction> autoActivationActionFactory;
    /// <summary>
    /// Also invoked once per Create call; whatever it returns goes straight to the director.
    /// </summary>
    private readonly Func<TrackThemeAppliedOnStartupAction> trackThemeAppliedActionFactory;
    private readonly IWinbackAdmission winbackAdmission;
    private readonly IFunctionalitySupport functionalitySupport;
    private readonly IDateTimeProvider dateTimeProvider;

    /// <summary>
    /// Only assigns arguments to fields, with no null checks, so a null argument is stored as is
    /// and surfaces only when Create or the director touches it.
    /// </summary>
    public DraraTorSideloadingPostloadActionsDirectorFactory(
        ApplicationMode appMode,
        WpfBanderolsViewModel banderolsViewModel,
        WhatIsNewFeatures whatIsNewFeatures,
        IPromotionsPanelViewModel promotionsViewModel,
        IPartnerProvider partnerProvider,
        Dispatcher dispatcher,
        IPostLoadActionsDirectorSettings settings,
        BanderolsPresenter banderolsPresenter,
        IGeneralPremiumFeatures premiumFeatures,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        DraraTorTagManagerConfigProvider mtmConfigsProvider,
        IGA4Analytics ga4Analytics,
        ITrialAvailability trialAvailability,
        IUpgrader upgrader,
        IPersonalPromoAdmission personalPromoAdmission,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        ISharedSettingsRepository officeSuiteSettingsRepository,
        IApplicationSettingsRepository applicationSettingsRepository,
        IBrivoViaService brivoViaService,
        IInstallDataRegistries installDataRegistries,
        MsiCleanupDialogPermissionChecker msiCleanupDialogPermissionChecker,
        IOnboardingConfigurationProvider onboardingConfigurationProvider,
        QuareFen.Telemetry.ITelemetry telemetry,
        ICheckoutServiceUrls checkoutServiceUrls,
        BrivoViaAppInfo appInfo,
        LoyaltyPromoStateManager promoPromoStateManager,
        IStandaloneTrialStarter standaloneTrialStarter,
        AutoTrialEndedDialogAdmission autoTrialEndedDialogAdmission,
        IApplicationLifetime applicationShutdown,
        ILogger logger,
        Func<AutoLoginAction> autoLoginActionFactory,
        Func<AutoActivationAction> autoActivationActionFactory,
        Func<TrackThemeAppliedOnStartupAction> trackThemeAppliedActionFactory,
        IWinbackAdmission winbackAdmission,
        IFunctionalitySupport functionalitySupport,
        IDateTimeProvider dateTimeProvider)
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
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.mtmConfigsProvider = mtmConfigsProvider;
        this.ga4Analytics = ga4Analytics;
        this.trialAvailability = trialAvailability;
        this.upgrader = upgrader;
        this.personalPromoAdmission = personalPromoAdmission;
        this.emailConsentDialogProvider = emailConsentDialogProvider;
        this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.brivoViaService = brivoViaService;
        this.installDataRegistries = installDataRegistries;
        this.msiCleanupDialogPermissionChecker = msiCleanupDialogPermissionChecker;
        this.telemetry = telemetry;
        this.checkoutServiceUrls = checkoutServiceUrls;
        this.appInfo = appInfo;
        this.promoPromoStateManager = promoPromoStateManager;
        this.standaloneTrialStarter = standaloneTrialStarter;
        this.autoTrialEndedDialogAdmission = autoTrialEndedDialogAdmission;
        this.applicationShutdown = applicationShutdown;
        this.logger = logger;
        this.autoLoginActionFactory = autoLoginActionFactory;
        this.autoActivationActionFactory = autoActivationActionFactory;
        this.trackThemeAppliedActionFactory = trackThemeAppliedActionFactory;
        this.winbackAdmission = winbackAdmission;
        this.functionalitySupport = functionalitySupport;
        this.dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// The language name is forwarded to the what's-new and promotions actions, and
    /// isFirstModuleLaunch goes to the director unchanged; neither is inspected here.
    /// </summary>
    public IPostLoadActionDirector Create(string fourLetterISOLanguageName, bool isFirstModuleLaunch)
    {
        // One instance per director, given to both the tip-of-the-day action and the director so
        // that their dialogs go through the same service object.
        var commonDialogService = new CommonDialogService();

        // The second argument is built from the application settings repository with a
        // target-typed new, so its type is taken from the WhatIsNewAction constructor parameter.
        var whatIsNewAction = new WhatIsNewAction(whatIsNewFeatures, new(applicationSettingsRepository), fourLetterISOLanguageName);
        // When the settings turn promotions off, null is passed to the director in place of a
        // promotions action, so the director receives either an action or nothing.
        var promotionsAction = settings.SubscribeForPromotions
            ? new PromotionsAction(promotionsViewModel, new PromotionsAdmission(), fourLetterISOLanguageName)
            : null;
        var productNameProvider = new OfficeSuiteProductNameProvider();
        // The partner discount wraps the same partner provider that supplies partnerName below;
        // this checkout service is reused by the tip-of-the-day action and, wrapped by a
        // target-typed new, by the director.
        var checkoutService = new CheckoutService(productNameProvider, new PartnerDiscount(partnerProvider), telemetry);
        // The same settings instance goes to the tip-of-the-day action and, as the last argument,
        // to the director, so both read and write through one object.
        var tipOfTheDayDialogSettings = new TipOfTheDayDialogSettings(applicationSettingsRepository);
        var wpfTipOfTheDayAction = new WpfTipOfTheDayAction(mtmConfigsProvider, checkoutService, appMode, trialAvailability, commonDialogService, tipOfTheDayDialogSettings);
        // The bool result is ignored; partnerName is passed on with whatever value TryProvide
        // assigned to the out parameter, found or not.
        partnerProvider.TryProvide(out PartnerName partnerName);

        // Arguments are positional, so their order must match the director constructor exactly;
        // the three factory delegates are invoked here, once per Create call, in the order login,
        // activation, theme tracking.
        return new DraraTorPostLoadActionsDirector(
            appMode,
            partnerName,
            dispatcher,
            whatIsNewAction,
            promotionsAction,
            wpfTipOfTheDayAction,
            autoLoginActionFactory.Invoke(),
            autoActivationActionFactory.Invoke(),
            trackThemeAppliedActionFactory.Invoke(),
            premiumFeatures,
            banderolsViewModel,
            banderolsPresenter,
            mtmConfigsProvider,
            viewModeConfigurationProvider,
            ga4Analytics,
            trialAvailability,
            upgrader,
            personalPromoAdmission,
            commonDialogService,
            officeSuiteSettingsRepository,
            emailConsentDialogProvider,
            brivoViaService,
            new(checkoutService),
            msiCleanupDialogPermissionChecker,
            promoPromoStateManager,
            standaloneTrialStarter,
            autoTrialEndedDialogAdmission,
            applicationShutdown,
            isFirstModuleLaunch,
            logger,
            winbackAdmission,
            functionalitySupport,
            dateTimeProvider,
            tipOfTheDayDialogSettings);
    }
}
