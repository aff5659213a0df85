/*
 * Builds the post-load action director for the Microsoft Store build. The factory receives its
 * many services once through the constructor. For each Create call it assembles the individual
 * startup actions: what's new, tip of the day, promotion download, the optional promotions panel
 * and theme tracking. It then hands them, together with the services, to a new
 * MicrosoftStorePostLoadActionsDirector. The in-app id chosen by
 * GetFirstInAppWithTrialOrFeaturedOne is shared by the tip-of-the-day action and the director, so
 * both refer to the same product.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Monetization.Premium;
using QuareFen.UetAnalytics;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.EULA;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.NewFeatures;
using MiraLor.PostLoadActions;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using MiraLor.WindowsStore.Banderols;

using Windows.Services.Store;

namespace MiraLor.WindowsStore.PostloadActions;


public class MicrosoftStorePostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
    private readonly IMicrosoftStore store;
    private readonly ApplicationMode appMode;
    private readonly IApplicationModeViewModel applicationModeViewModel;
    private readonly MicrosoftStoreBanderolsViewModel banderolsViewModel;
    private readonly WhatIsNewFeatures whatIsNewFeatures;
    private readonly Dispatcher dispatcher;
    private readonly IGeneralPremiumFeatures premiumFeatures;
    private readonly IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider;
    private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
    private readonly MiraLor.Account.IManageAccount manageAccount;
    private readonly ITrialAvailability trialAvailability;
    private readonly IPromotionsPanelViewModel promotionsViewModel;
    private readonly IPostLoadActionsDirectorSettings settings;
    private readonly IUpgrader upgrader;
    private readonly IFeaturedInApp featuredInApp;
    private readonly ILogger logger;
    private readonly IDialogsService dialogsService;
    private readonly ISharedSettingsRepository officeSuiteSettingsRepository;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly IBrivoViaService brivoViaService;
    private readonly IEmailConsentDialogProvider emailConsentDialogProvider;
    private readonly IOnboardingConfigurationProvider onboardingConfigurationProvider;
    private readonly IEulaAdmission eulaAdmission;
    private readonly Utils.Analytics.IGA4Analytics analytics;
    private readonly Func<TrackThemeAppliedOnStartupAction> trackThemeAppliedActionFactory;
    private readonly Func<DownloadPromotionsAction> downloadPromotionsActionFactory;
    private readonly IFunctionalitySupport functionalitySupport;
    private readonly IDateTimeProvider dateTimeProvider;
    private readonly IUetTracker uetTracker;
    private readonly IApplicationLifetime applicationLifetime;
    private readonly ITelreZoLocations telreZoLocations;



    /// <summary>
    /// Only assigns fields; no injected service is called until Create runs.
    /// </summary>
    public MicrosoftStorePostloadActionsDirectorFactory(IMicrosoftStore store, ApplicationMode appMode, IApplicationModeViewModel applicationModeViewModel, MicrosoftStoreBanderolsViewModel banderolsViewModel, WhatIsNewFeatures whatIsNewFeatures, Dispatcher dispatcher, IGeneralPremiumFeatures premiumFeatures, IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider, IViewModeConfigurationProvider viewModeConfigurationProvider, MiraLor.Account.IManageAccount manageAccount, ITrialAvailability trialAvailability, IPromotionsPanelViewModel promotionsViewModel, IPostLoadActionsDirectorSettings settings, IUpgrader upgrader, IFeaturedInApp featuredInApp, ILogger logger, IDialogsService dialogsService, IEmailConsentDialogProvider emailConsentDialogProvider, ISharedSettingsRepository officeSuiteSettingsRepository, IApplicationSettingsRepository applicationSettingsRepository, IBrivoViaService brivoViaService, IOnboardingConfigurationProvider onboardingConfigurationProvider, IEulaAdmission eulaAdmission, Utils.Analytics.IGA4Analytics analytics, Func<TrackThemeAppliedOnStartupAction> trackThemeAppliedActionFactory, Func<DownloadPromotionsAction> downloadPromotionsActionFactory, IFunctionalitySupport functionalitySupport, IDateTimeProvider dateTimeProvider, IUetTracker uetTracker, IApplicationLifetime applicationLifetime, ITelreZoLocations telreZoLocations)
    {
        this.store = store;
        this.appMode = appMode;
        this.applicationModeViewModel = applicationModeViewModel;
        this.banderolsViewModel = banderolsViewModel;
        this.whatIsNewFeatures = whatIsNewFeatures;
        this.dispatcher = dispatcher;
        this.premiumFeatures = premiumFeatures;
        this.uwpGoPremiumConfigurationProvider = uwpGoPremiumConfigurationProvider;
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.manageAccount = manageAccount;
        this.trialAvailability = trialAvailability;
        this.promotionsViewModel = promotionsViewModel;
        this.settings = settings;
        this.upgrader = upgrader;
        this.featuredInApp = featuredInApp;
        this.logger = logger;
        this.dialogsService = dialogsService;
        this.emailConsentDialogProvider = emailConsentDialogProvider;
        this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.brivoViaService = brivoViaService;
        this.onboardingConfigurationProvider = onboardingConfigurationProvider;
        this.eulaAdmission = eulaAdmission;
        this.analytics = analytics;
        this.trackThemeAppliedActionFactory = trackThemeAppliedActionFactory;
        this.downloadPromotionsActionFactory = downloadPromotionsActionFactory;
        this.functionalitySupport = functionalitySupport;
        this.dateTimeProvider = dateTimeProvider;
        this.uetTracker = uetTracker;
        this.applicationLifetime = applicationLifetime;
        this.telreZoLocations = telreZoLocations;
    }



    /// <summary>
    /// Each call builds a new director and new action objects, apart from whatever the factory
    /// delegates return. fourLetterISOLanguageName reaches only the what's new and promotions
    /// actions, and isFirstModuleLaunch reaches only the director.
    /// </summary>
    public IPostLoadActionDirector Create(string fourLetterISOLanguageName, bool isFirstModuleLaunch)
    {
        // The shown-version tracker is built over the application settings repository, the same
        // repository the tip-of-the-day settings below use.
        var whatIsNewAction = new WhatIsNewAction(whatIsNewFeatures,
            new WhatIsNewShownVersion(applicationSettingsRepository), fourLetterISOLanguageName);

        // Resolved once per Create and reused for both the tip action and the director.
        string inApp = GetFirstInAppWithTrialOrFeaturedOne(trialAvailability);

        // appMode.IsPremium is read here and stored by the action, so a premium status change
        // after Create is not seen by this action.
        var tipOfTheDayAction = new MicrosoftStoreTipOfTheDayAction(store, inApp, dialogsService, appMode.IsPremium, logger,
            new TipOfTheDayDialogSettings(applicationSettingsRepository));

        // Called once per Create, so the delegate's registration decides whether each director
        // gets a fresh download action.
        var downloadPromotionsAction = downloadPromotionsActionFactory();

        // When SubscribeForPromotions is false there is no promotions action, and the director is
        // given null in its place.
        PromotionsAction promotionsAction = settings.SubscribeForPromotions
            ? new PromotionsAction(promotionsViewModel, new PromotionsAdmission(), fourLetterISOLanguageName)
            : null;

        // trackThemeAppliedActionFactory is invoked inline here. The positional arguments mix the
        // concrete actions built above with the raw services and must follow the director
        // constructor's parameter order.
        return new MicrosoftStorePostLoadActionsDirector(appMode, applicationModeViewModel, dispatcher,
            whatIsNewAction, tipOfTheDayAction, downloadPromotionsAction, promotionsAction,
            trackThemeAppliedActionFactory(),
            premiumFeatures, banderolsViewModel, store, uwpGoPremiumConfigurationProvider,
            viewModeConfigurationProvider, trialAvailability, upgrader, manageAccount, dialogsService, inApp, eulaAdmission,
            emailConsentDialogProvider, officeSuiteSettingsRepository, brivoViaService, isFirstModuleLaunch, onboardingConfigurationProvider,
            analytics, logger, functionalitySupport, dateTimeProvider, uetTracker, applicationLifetime, telreZoLocations);
    }



    /// <summary>
    /// Prefers a trial. With trial in-apps ["a", "b"] it returns "a"; with an empty sequence
    /// FirstOrDefault gives null and the featured in-app is used instead. The parameter shadows the
    /// field of the same name, and Create passes that field.
    /// </summary>
    private string GetFirstInAppWithTrialOrFeaturedOne(ITrialAvailability trialAvailability)
    {
        return trialAvailability.GetInAppsWithAvailableTrial().FirstOrDefault() ?? featuredInApp.GetFeaturedInApp();
    }
}
