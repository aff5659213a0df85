/*
 * Builds a UwpPostLoadActionsDirector as the second implementation of
 * IPostLoadActionsDirectorFactory. The constructor stores the injected store, account, trial and
 * UI services. Each Create call makes new what-is-new, tip-of-the-day, download-promotions and
 * optional promotions actions for the given language, then passes them with those services to a
 * new director. Unlike PdfViewerPostloadActionsDirectorFactory, it does no partner lookup. The
 * featured in-app value is taken from its provider when Create runs.
 */
using System.Windows.Threading;
using MiraLor.Account;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.DialogServices;
using MiraLor.EULA;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.NewFeatures;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.OfficeSuiteUrl;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.Banderols;
using MiraLor.WindowsStore.PostloadActions;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.Settings;

namespace PDFViewerApp.PostLoadActions;

public class UwpPdfViewerPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
    /// <summary>
    /// Fields are assigned only in the constructor and are shared by every director this factory
    /// creates.
    /// </summary>
    private readonly WindowsStoreConnect _storeConnect;
    private readonly IMicrosoftStore _store;
    private readonly ApplicationMode _appMode;
    private readonly UwpBanderolsViewModel _banderolsViewModel;
    private readonly WhatIsNewFeatures _whatIsNewFeatures;
    private readonly Dispatcher _dispatcher;
    private readonly IGeneralPremiumFeatures _premiumFeatures;
    private readonly IGoPremiumConfigurationProvider _uwpGoPremiumConfigurationProvider;
    private readonly IViewModeConfigurationProvider _viewModeConfigurationProvider;
    private readonly IManageAccount _manageAccount;
    private readonly ITrialWithoutCardConfigProvider _trialWithoutCardConfigProvider;
    private readonly ITrialAvailability _trialAvailability;
    private readonly IApplications _applications;
    private readonly IPromotionsPanelViewModel _promotionsViewModel;
    private readonly IPostLoadActionsDirectorSettings _settings;
    private readonly IUpgrader _upgrader;
    private readonly IOfficeSuiteUrlBuilder _officeSuiteUrlBuilder;
    private readonly IFeaturedInApp _featuredInApp;
    private readonly IDialogsService _dialogsService;
    private readonly IEmailConsentDialogProvider _emailConsentDialogProvider;
    private readonly ISharedSettingsRepository _officeSuiteSettingsRepository;
    private readonly IBrivoViaService _brivoViaService;

    /// <summary>
    /// Stores each argument as given, without checks. Of these, only _settings and _featuredInApp
    /// are dereferenced inside Create itself, so a null in any other is passed straight on to the
    /// actions or the director.
    /// </summary>
    public UwpPdfViewerPostloadActionsDirectorFactory(
        WindowsStoreConnect storeConnect,
        IMicrosoftStore store,
        ApplicationMode appMode,
        UwpBanderolsViewModel banderolsViewModel,
        WhatIsNewFeatures whatIsNewFeatures,
        Dispatcher dispatcher,
        IGeneralPremiumFeatures premiumFeatures,
        IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        IManageAccount manageAccount,
        ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider,
        ITrialAvailability trialAvailability,
        IApplications applications,
        IPromotionsPanelViewModel promotionsViewModel,
        IPostLoadActionsDirectorSettings settings,
        IUpgrader upgrader,
        IOfficeSuiteUrlBuilder officeSuiteUrlBuilder,
        IFeaturedInApp featuredInApp,
        IDialogsService dialogsService,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        ISharedSettingsRepository officeSuiteSettingsRepository,
        IBrivoViaService brivoViaService)
    {
        _storeConnect = storeConnect;
        _store = store;
        _appMode = appMode;
        _banderolsViewModel = banderolsViewModel;
        _whatIsNewFeatures = whatIsNewFeatures;
        _dispatcher = dispatcher;
        _premiumFeatures = premiumFeatures;
        _uwpGoPremiumConfigurationProvider = uwpGoPremiumConfigurationProvider;
        _viewModeConfigurationProvider = viewModeConfigurationProvider;
        _manageAccount = manageAccount;
        _trialWithoutCardConfigProvider = trialWithoutCardConfigProvider;
        _trialAvailability = trialAvailability;
        _applications = applications;
        _promotionsViewModel = promotionsViewModel;
        _settings = settings;
        _upgrader = upgrader;
        _officeSuiteUrlBuilder = officeSuiteUrlBuilder;
        _featuredInApp = featuredInApp;
        _dialogsService = dialogsService;
        _emailConsentDialogProvider = emailConsentDialogProvider;
        _officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        _brivoViaService = brivoViaService;
    }

    /// <summary>
    /// Returns a new director per call. The language code goes to WhatIsNewAction and, when
    /// promotions are enabled, to PromotionsAction. The tip-of-the-day action takes no arguments.
    /// </summary>
    public IPostLoadActionDirector Create(string fourLetterISOLanguageName)
    {
        // Built per call with the language code, so directors for different languages get separate
        // instances.
        var whatIsNewAction = new WhatIsNewAction(_whatIsNewFeatures, fourLetterISOLanguageName);
        // Takes no dependencies, so it is constructed directly rather than injected.
        var tipsOfTheDayAction = new UwpPdfViewerTipOfTheDayAction();
        // Wraps _applications in a fresh action per director; the IApplications instance itself is
        // shared.
        var downloadPromotionsAction = new DownloadPromotionsAction(_applications);

        // Same rule as in the other factory: the setting is read on every call, and false yields a
        // null promotions action for the director.
        var promotionsAction = _settings.SubscribeForPromotions
            ? new PromotionsAction(
                _promotionsViewModel,
                new PromotionsAdmission(),
                fourLetterISOLanguageName)
            : null;

        // Positional arguments must follow the UwpPostLoadActionsDirector constructor order.
        // GetFeaturedInApp is called here, so the director gets the value current at this Create
        // call rather than the provider itself. A new EulaAdmission is made for each director.
        IPostLoadActionDirector postLoadActionDirector =
            new UwpPostLoadActionsDirector(
                _appMode,
                _dispatcher,
                whatIsNewAction,
                tipsOfTheDayAction,
                downloadPromotionsAction,
                promotionsAction,
                _premiumFeatures,
                _banderolsViewModel,
                _storeConnect,
                _store,
                _uwpGoPremiumConfigurationProvider,
                _viewModeConfigurationProvider,
                _trialAvailability,
                _upgrader,
                _manageAccount,
                _officeSuiteUrlBuilder,
                _dialogsService,
                _featuredInApp.GetFeaturedInApp(),
                new EulaAdmission(),
                _emailConsentDialogProvider,
                _officeSuiteSettingsRepository,
                _trialWithoutCardConfigProvider,
                _brivoViaService);

        return postLoadActionDirector;
    }
}
