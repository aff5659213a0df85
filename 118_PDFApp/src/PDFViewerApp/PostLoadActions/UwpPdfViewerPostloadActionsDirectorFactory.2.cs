/*
 * Builds a UwpPostLoadActionsDirector for the PDF viewer. The constructor stores its services
 * once, and each Create call builds fresh actions for the given language. Each call creates its
 * own what's-new, tip-of-the-day and download-promotions actions, and adds a promotions action
 * only when settings.SubscribeForPromotions is true, passing null otherwise. Compared with the
 * desktop factory in PdfViewerPostloadActionsDirectorFactory, it takes store connection, store and
 * account services, and it hands the director one featured in-app value rather than the provider
 * of that value.
 */
using MiraLor.Banderols.UI;
using MiraLor.NewFeatures;
using MiraLor.PostLoadActions;
using MiraLor.WindowsStore;
using System.Windows.Threading;
using MiraLor.Account;
using MiraLor.WindowsStore.Banderols;
using MiraLor.DialogServices;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Contracts;
using MiraLor.WindowsStore.PostloadActions;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.BrivoVia.Upgrade;
using OfficeSuite.Settings;
using MiraLor.OfficeSuiteUrl;

namespace PDFViewerApp.PostLoadActions;

public class UwpPdfViewerPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
{
  private readonly WindowsStoreConnect storeConnect;
  private readonly IMicrosoftStore store;
  private readonly ApplicationMode appMode;
  private readonly UwpBanderolsViewModel banderolsViewModel;
  private readonly WhatIsNewFeatures whatIsNewFeatures;
  private readonly Dispatcher dispatcher;
  private readonly IGeneralPremiumFeatures premiumFeatures;
  private readonly IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider;
  private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
  private readonly IManageAccount manageAccount;
  private readonly ITrialAvailability trialAvailability;
  /// <summary>
  /// Used only to build the download-promotions action in Create.
  /// </summary>
  private readonly IApplications applications;
  private readonly IPromotionsPanelViewModel promotionsViewModel;
  private readonly IPostLoadActionsDirectorSettings settings;
  private readonly IUpgrader upgrader;
  private readonly IOfficeSuiteUrlBuilder officeSuiteUrlBuilder;
  private readonly IFeaturedInApp featuredInApp;
  private readonly IDialogsService dialogsService;
  private readonly IInAppsModeProvider inAppsModeProvider;
  private readonly IOneStepConfigProvider oneStepConfigProvider;
  private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

  /// <summary>
  /// Only stores the arguments. The featured in-app provider is kept so that Create can ask it for
  /// a value each time.
  /// </summary>
  public UwpPdfViewerPostloadActionsDirectorFactory(WindowsStoreConnect storeConnect,
    IMicrosoftStore store,
    ApplicationMode appMode,
    UwpBanderolsViewModel banderolsViewModel,
    WhatIsNewFeatures whatIsNewFeatures,
    Dispatcher dispatcher,
    IGeneralPremiumFeatures premiumFeatures,
    IGoPremiumConfigurationProvider uwpGoPremiumConfigurationProvider,
    IViewModeConfigurationProvider viewModeConfigurationProvider,
    IManageAccount manageAccount,
    ITrialAvailability trialAvailability,
    IApplications applications,
    IPromotionsPanelViewModel promotionsViewModel,
    IPostLoadActionsDirectorSettings settings,
    IUpgrader upgrader,
    IOfficeSuiteUrlBuilder officeSuiteUrlBuilder,
    IFeaturedInApp featuredInApp,
    IDialogsService dialogsService,
    IInAppsModeProvider inAppsModeProvider,
    IOneStepConfigProvider oneStepConfigProvider,
    ISharedSettingsRepository officeSuiteSettingsRepository)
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
    this.inAppsModeProvider = inAppsModeProvider;
    this.oneStepConfigProvider = oneStepConfigProvider;
    this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
  }

  public IPostLoadActionDirector Create(string fourLetterISOLanguageName)
  {
    var whatsNewAction = new WhatIsNewAction(whatIsNewFeatures, fourLetterISOLanguageName);
    // UwpPdfViewerTipOfTheDayAction does no work and completes with false, so this slot holds an
    // action with no effect.
    var tipOfTheDayAction = new UwpPdfViewerTipOfTheDayAction();
    var downloadPromotionsAction = new DownloadPromotionsAction(applications);

    // Read per Create call. When it is false, the director gets null for the promotions action.
    var promotionsAction = settings.SubscribeForPromotions
      ? new PromotionsAction(promotionsViewModel, new PromotionsAdmission(), fourLetterISOLanguageName)
      : null;

    // GetFeaturedInApp is called here, once per Create, and the director receives the returned
    // value, not the featuredInApp provider itself.
    return new UwpPostLoadActionsDirector(appMode, dispatcher,
        whatsNewAction, tipOfTheDayAction, downloadPromotionsAction, promotionsAction, premiumFeatures, banderolsViewModel, storeConnect, store,
        uwpGoPremiumConfigurationProvider, viewModeConfigurationProvider, trialAvailability, upgrader, manageAccount, officeSuiteUrlBuilder,
        dialogsService, featuredInApp.GetFeaturedInApp(), inAppsModeProvider, oneStepConfigProvider, officeSuiteSettingsRepository
      );
  }
}
