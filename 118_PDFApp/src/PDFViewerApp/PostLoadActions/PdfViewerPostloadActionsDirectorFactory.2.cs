/*
 * Builds the post-load action director for the desktop PDF viewer. The constructor only keeps the
 * injected services, and each Create call assembles a fresh set of actions for the given language
 * and hands them, with those services, to a new PostLoadActionsDirector. The promotions action
 * exists only when settings.SubscribeForPromotions is true and is passed as null otherwise. Every
 * director the factory makes shares the injected services, while the actions, dialog services,
 * logger and checkout service are new objects on each call. The partner is looked up at Create
 * time, not at construction.
 */
using System.Windows.Threading;
using MiraLor;
using MiraLor.PostLoadActions;
using MiraLor.DialogServices;
using MiraLor.Banderols.UI;
using MiraLor.NewFeatures;
using MiraLor.WebServices;
using MiraLor.Partners;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using OfficeSuite.Settings;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.AppMode;
using MiraLor.Account;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.TagManager.Providers.WinBack;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.Utils.Analytics;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.BrivoVia.Features;
using MiraLor.Utils;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.ProductName;
using OfficeSuite.BrivoVia.Contracts;
using MiraLor.OfficeSuiteUrl;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.Banderols;
using MiraLor.WindowsStore.PostloadActions;

namespace PDFViewerApp.PostLoadActions;

public class PdfViewerPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
  private readonly ApplicationMode appMode;
  private readonly WpfBanderolsViewModel banderolsViewModel;
  private readonly WhatIsNewFeatures whatIsNewFeatures;
  private readonly IPromotionsPanelViewModel promotionsViewModel;
  /// <summary>
  /// Not used by the factory itself; it is only passed on to each director it creates.
  /// </summary>
  private readonly Dispatcher dispatcher;
  private readonly IPartnerProvider partnerProvider;
  private readonly IPostLoadActionsDirectorSettings settings;
  private readonly BanderolsPresenter banderolsPresenter;
  private readonly IGeneralPremiumFeatures premiumFeatures;
  private readonly IGoPremiumConfigurationProvider goPremiumConfigurationProvider;
  private readonly ITrialConfigurationProvider trialConfigurationProvider;
  private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
  private readonly IGA4Analytics ga4Analytics;
  private readonly ITrialAvailability trialAvailability;
  private readonly IUpgrader upgrader;
  private readonly IPersonalPromoAdmission personalPromoAdmission;
  private readonly IFirstStartUpDateProvider firstStartUpDateProvider;
  private readonly IProductFeatures productFeatures;
  private readonly IWinBackConfigurationProvider winBackConfigurationProvider;
  private readonly IStartupLoginConfigurationProvider startupLoginConfigurationProvider;
  private readonly IInAppsModeProvider inAppsModeProvider;
  private readonly IFeaturedInApp featuredInApp;
  private readonly IInApps inAppsProvider;
  private readonly IOneStepConfigProvider oneStepConfigProvider;
  private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

  /// <summary>
  /// Only assigns each argument to its field; no argument is called or checked here, so all the
  /// assembly work happens in Create.
  /// </summary>
  public PdfViewerPostloadActionsDirectorFactory(ApplicationMode appMode,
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
    IInAppsModeProvider inAppsModeProvider, 
    IFeaturedInApp featuredInApp, 
    IInApps inAppsProvider, 
    IOneStepConfigProvider oneStepConfigProvider,
    ISharedSettingsRepository officeSuiteSettingsRepository)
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
    this.winBackConfigurationProvider = winBackConfigurationProvider;
    this.startupLoginConfigurationProvider = startupLoginConfigurationProvider;
    this.inAppsModeProvider = inAppsModeProvider;
    this.featuredInApp = featuredInApp;
    this.inAppsProvider = inAppsProvider;
    this.oneStepConfigProvider = oneStepConfigProvider;
    this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
  }

  /// <summary>
  /// The four-letter language code goes to the what's-new action and, when created, the promotions
  /// action. Each call returns an independent director with its own action objects.
  /// </summary>
  public IPostLoadActionDirector Create(string fourLetterISOLanguageName)
  {
    var whatIsNewAction = new WhatIsNewAction(whatIsNewFeatures, fourLetterISOLanguageName);

    // Read on every Create call rather than once in the constructor. When it is false, the
    // director receives null in the promotions slot.
    var promotionsAction = settings.SubscribeForPromotions
      ? new PromotionsAction(promotionsViewModel, new PromotionsAdmission(), fourLetterISOLanguageName)
      : null;

    // Takes no arguments; the partner itself reaches the director through a separate parameter.
    var partnerActivationAction = new PartnerActivationAction();
    // Auto login uses the shared BrivoVia instance with a fresh logger for each director created.
    var autoLoginAction = new AutoLoginAction(BrivoVia.Instance, new Logger());
    // This dialog service is a separate object from the CommonDialogService created for the
    // director's own parameter below.
    var autoActivationAction = new AutoActivationAction(new CommonDialogService());

    // The partner comes from the out parameter and is fetched anew for each director.
    partnerProvider.TryProvide(out var partner);

    // Arguments are positional and many are interface-typed, so any change to the director's
    // parameter order must be mirrored here. The null sits between the partner activation action
    // and the auto login action. A new CheckoutService with its own product name provider is built
    // per director.
    return new PostLoadActionsDirector(appMode, partner, dispatcher,
      whatIsNewAction, promotionsAction,
      partnerActivationAction,
      null, autoLoginAction, autoActivationAction,
      premiumFeatures,
      banderolsViewModel, banderolsPresenter,
      goPremiumConfigurationProvider,
      trialConfigurationProvider,
      viewModeConfigurationProvider,
      ga4Analytics,
      trialAvailability,
      upgrader,
      personalPromoAdmission,
      firstStartUpDateProvider,
      new CommonDialogService(),
      productFeatures,
      winBackConfigurationProvider,
      new CheckoutService(new OfficeSuiteProductNameProvider()),
      startupLoginConfigurationProvider,
      inAppsModeProvider, 
      featuredInApp,
      inAppsProvider,
      oneStepConfigProvider,
      officeSuiteSettingsRepository
    );
  }
}
