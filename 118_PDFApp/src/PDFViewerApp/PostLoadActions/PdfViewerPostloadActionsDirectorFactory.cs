/*
 * Builds the post-load action director for this viewer. The constructor only stores the injected
 * services. Each Create call assembles fresh action objects for the given language and hands them,
 * with those shared services, to a new PostLoadActionsDirector. Promotions are wired only when the
 * settings subscribe to them. One CheckoutService instance is shared by the director and its trial
 * duration getter. Create can be called repeatedly, and every call returns a separate director.
 */
using System.Windows.Threading;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.DialogServices;
using MiraLor.EULA;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.NewFeatures;
using MiraLor.Partners;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.WinBack;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.Settings;

namespace PDFViewerApp.PostLoadActions;

public class PdfViewerPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
    /// <summary>
    /// Each field is set once in the constructor and read by every Create call, so all directors
    /// made by one factory share these same service instances.
    /// </summary>
    private readonly ApplicationMode _appMode;
    private readonly WpfBanderolsViewModel _banderolsViewModel;
    private readonly WhatIsNewFeatures _whatIsNewFeatures;
    private readonly IPromotionsPanelViewModel _promotionsViewModel;
    private readonly IPartnerProvider _partnerProvider;
    private readonly Dispatcher _dispatcher;
    private readonly IPostLoadActionsDirectorSettings _settings;
    private readonly BanderolsPresenter _banderolsPresenter;
    private readonly IGeneralPremiumFeatures _premiumFeatures;
    private readonly IGoPremiumConfigurationProvider _goPremiumConfigurationProvider;
    private readonly ITrialConfigurationProvider _trialConfigurationProvider;
    private readonly IViewModeConfigurationProvider _viewModeConfigurationProvider;
    private readonly IGA4Analytics _ga4Analytics;
    private readonly ITrialAvailability _trialAvailability;
    private readonly IUpgrader _upgrader;
    private readonly IPersonalPromoAdmission _personalPromoAdmission;
    private readonly IFirstStartUpDateProvider _firstStartUpDateProvider;
    private readonly IProductFeatures _productFeatures;
    private readonly IWinBackConfigurationProvider _winBackConfigurationProvider;
    private readonly IStartupLoginConfigurationProvider _startupLoginConfigurationProvider;
    private readonly IFeaturedInApp _featuredInApp;
    private readonly IInApps _inAppsProvider;
    private readonly IEmailConsentDialogProvider _emailConsentDialogProvider;
    private readonly ISharedSettingsRepository _officeSuiteSettingsRepository;
    private readonly IBrivoViaService _brivoViaService;

    /// <summary>
    /// Copies each argument into its field as given, with no checks. A null service passes through
    /// unnoticed until code that dereferences it runs, for example _settings, _partnerProvider or
    /// _brivoViaService inside Create.
    /// </summary>
    public PdfViewerPostloadActionsDirectorFactory(
        ApplicationMode appMode,
        WpfBanderolsViewModel banderolsViewModel,
        WhatIsNewFeatures whatIsNewFeatures,
        IPromotionsPanelViewModel promotionsViewModel,
        IPartnerProvider partnerProvider,
        Dispatcher dispatcher,
        IPostLoadActionsDirectorSettings settings,
        BanderolsPresenter banderolsPresenter,
        IGeneralPremiumFeatures premiumFeatures,
        IGoPremiumConfigurationProvider goPremiumConfigurationProvider,
        ITrialConfigurationProvider trialConfigurationProvider,
        IViewModeConfigurationProvider viewModeConfigurationProvider,
        IGA4Analytics ga4Analytics,
        ITrialAvailability trialAvailability,
        IUpgrader upgrader,
        IPersonalPromoAdmission personalPromoAdmission,
        IFirstStartUpDateProvider firstStartUpDateProvider,
        IProductFeatures productFeatures,
        IWinBackConfigurationProvider winBackConfigurationProvider,
        IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
        IFeaturedInApp featuredInApp,
        IInApps inAppsProvider,
        IEmailConsentDialogProvider emailConsentDialogProvider,
        ISharedSettingsRepository officeSuiteSettingsRepository,
        IBrivoViaService brivoViaService)
    {
        _appMode = appMode;
        _banderolsViewModel = banderolsViewModel;
        _whatIsNewFeatures = whatIsNewFeatures;
        _promotionsViewModel = promotionsViewModel;
        _partnerProvider = partnerProvider;
        _dispatcher = dispatcher;
        _settings = settings;
        _banderolsPresenter = banderolsPresenter;
        _premiumFeatures = premiumFeatures;
        _goPremiumConfigurationProvider = goPremiumConfigurationProvider;
        _trialConfigurationProvider = trialConfigurationProvider;
        _viewModeConfigurationProvider = viewModeConfigurationProvider;
        _ga4Analytics = ga4Analytics;
        _trialAvailability = trialAvailability;
        _upgrader = upgrader;
        _personalPromoAdmission = personalPromoAdmission;
        _firstStartUpDateProvider = firstStartUpDateProvider;
        _productFeatures = productFeatures;
        _winBackConfigurationProvider = winBackConfigurationProvider;
        _startupLoginConfigurationProvider = startupLoginConfigurationProvider;
        _featuredInApp = featuredInApp;
        _inAppsProvider = inAppsProvider;
        _emailConsentDialogProvider = emailConsentDialogProvider;
        _officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        _brivoViaService = brivoViaService;
    }

    /// <summary>
    /// Builds one director per call. The actions are new objects each time, while the services come
    /// from the fields. The language name reaches only WhatIsNewAction and PromotionsAction here.
    /// </summary>
    public IPostLoadActionDirector Create(string fourLetterISOLanguageName)
    {
        // Built on every call, so the language code can differ from one director to the next.
        var whatIsNewAction = new WhatIsNewAction(_whatIsNewFeatures, fourLetterISOLanguageName);

        // Read on each Create call, so a settings change affects only directors built afterwards.
        // When the setting is false, the director receives null in place of a promotions action.
        var promotionsAction = _settings.SubscribeForPromotions
            ? new PromotionsAction(
                _promotionsViewModel,
                new PromotionsAdmission(),
                fourLetterISOLanguageName)
            : null;

        // These three actions, and the Logger and CommonDialogService instances they are given,
        // are created per director and not shared with any other director.
        var partnerActivationAction = new PartnerActivationAction();
        var autoLoginAction = new AutoLoginAction(_brivoViaService, new Logger());
        var autoActivationAction = new AutoActivationAction(new CommonDialogService());

        // Kept in a local because the same instance is passed both to the director and to the
        // TrialDurationGetter at the end of the argument list.
        var checkoutService =
            new CheckoutService(
                new OfficeSuiteProductNameProvider());

        // The bool returned by TryProvide is discarded, so partnerName is forwarded to the
        // director whatever the lookup outcome, holding whatever value TryProvide leaves in it.
        _partnerProvider.TryProvide(out var partnerName);

        // All arguments are positional, so their order must match the PostLoadActionsDirector
        // constructor exactly. The director gets its own CommonDialogService, separate from the
        // one given to AutoActivationAction. _brivoViaService.Api is read once here, when the
        // trial duration getter is built.
        IPostLoadActionDirector postLoadActionDirector =
            new PostLoadActionsDirector(
                _appMode,
                partnerName,
                _dispatcher,
                whatIsNewAction,
                promotionsAction,
                partnerActivationAction,
                null,
                autoLoginAction,
                autoActivationAction,
                _premiumFeatures,
                _banderolsViewModel,
                _banderolsPresenter,
                _goPremiumConfigurationProvider,
                _trialConfigurationProvider,
                _viewModeConfigurationProvider,
                _ga4Analytics,
                _trialAvailability,
                _upgrader,
                _personalPromoAdmission,
                _firstStartUpDateProvider,
                new CommonDialogService(),
                _productFeatures,
                _winBackConfigurationProvider,
                checkoutService,
                _startupLoginConfigurationProvider,
                _featuredInApp,
                _inAppsProvider,
                _officeSuiteSettingsRepository,
                _emailConsentDialogProvider,
                new EulaAdmission(),
                _brivoViaService,
                new MiraLor.Controls.Dialogs.Trial.TrialDurationGetter(
                    checkoutService,
                    _brivoViaService.Api));

        return postLoadActionDirector;
    }
}
