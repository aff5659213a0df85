using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Utils.Analytics;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.DialogServices;
using MiraLor.FileSystemIO;
using MiraLor.HappyFlow;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.RateService;
using MiraLor.Referral;
using MiraLor.ViewModels.AppSwitcher;
using MiraLor.ViewModels.Collaboration;
using MiraLor.AutoUpdate;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.UserProductResearchService;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Feedback;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.BrivoVia.InAppEvents;
using QuareFen.RecentFiles;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SessionManagement;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Themes;
using OfficeSuite;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Settings;
using Prism.Events;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows;

namespace MiraLor.ViewModels;

/// <summary>
/// The services that a program hands its window view model, in the order that EldaNix resolves
/// them; the feedback uploads, their file sweeper and the first-open event sender are set after
/// construction, and the logger is the program's log.
/// </summary>
public class OfficeWindowViewModelParams : IWindowViewModelParams
{
    public OfficeWindowViewModelParams(
        IEventAggregator messenger,
        IMessenger toolkitMessenger,
        IBanderolsViewModel banderolsViewModel,
        IDispatcher mainDispatcher,
        IRecoveryFilesManager recoveryFilesManager,
        IFileSystem fileSystem,
        ICollaborationUIInteractions collaborationUI,
        IAutoSaveConfigurationProvider autoSaveConfigProvider,
        IDialogsService dialogsService,
        IRateUsConfigurationProvider rateUsConfigProvider,
        AvatarViewModel userProfileViewModel,
        ISharedSettingsRepository settingsRepository,
        IAbandonedCartActivator cartActivator,
        IPromoPlansActivator promoPlansActivator,
        IPopupSettingsService infoPopupSettingsService,
        IUpdateChannelStore updateChannelStore,
        IDeploymentContext deploymentContext,
        ITelemetry telemetry,
        ICloudDataManager cloudDataManager,
        ISurveyDuringUsageSettingsProvider surveySettingsProvider,
        ISurveyDuringUsageDisplayManager surveyDisplayManager,
        IGA4Analytics gA4Analytics,
        Func<IProfileImages> profileImages,
        Func<IRateProductService> productRatingServiceFactory,
        IUserResearchService userResearchService,
        IEngagementDialogsSessionState engagementDialogsSessionState,
        IHappyFlowProcessor happyFlowProcessor,
        IHttpFileTransfer fileTransfer,
        ITelreZoIntegration telreZoIntegration,
        BrivoViaAppInfo appInfo,
        IInstallDataRegistries installRegistries,
        IOfficeSuiteUrlBuilder urlBuilder,
        IViewModeConfigurationProvider viewModeConfigProvider,
        IWinbackActivator winbackActivator,
        IApplicationModeViewModel applicationMode,
        IApplicationMode applicationModeService,
        IThemesManager themeManager,
        IBrivoViaService brivoViaService,
        Func<UserInfo> currentUserFactory,
        HelpCenterViewModel helpCenterViewModel,
        IOfficeSuiteAppsLinksConfigProvider officeSuiteAppsLinks,
        IDeviceIdService deviceIdService,
        IApplicationRestartRegister applicationRestartRegister,
        ISessionEndTracker sessionEndTracker,
        Func<IDataShareService> dataShareService,
        IFunctionalitySupport functionalitySupport,
        Func<IRecentFoldersStorage> recentFoldersStorageFactory,
        Func<IApplicationThemeSelector> applicationThemeSelector,
        Func<IAppSwitcher> appSwitcher,
        Func<CelloReferralViewModel> celloReferral,
        RecentFilesViewModel recentFilesViewModel)
    {
        Messenger = messenger;
        ToolkitMessenger = toolkitMessenger;
        BanderolsViewModel = banderolsViewModel;
        MainDispatcher = mainDispatcher;
        RecoveryFilesManager = recoveryFilesManager;
        FileSystem = fileSystem;
        CollaborationUI = collaborationUI;
        AutoSaveConfigProvider = autoSaveConfigProvider;
        DialogsService = dialogsService;
        RateUsConfigProvider = rateUsConfigProvider;
        UserProfileViewModel = userProfileViewModel;
        SettingsRepository = settingsRepository;
        CartActivator = cartActivator;
        PromoPlansActivator = promoPlansActivator;
        InfoPopupSettingsService = infoPopupSettingsService;
        UpdateChannelStore = updateChannelStore;
        DeploymentContext = deploymentContext;
        Telemetry = telemetry;
        CloudDataManager = cloudDataManager;
        SurveySettingsProvider = surveySettingsProvider;
        SurveyDisplayManager = surveyDisplayManager;
        GA4Analytics = gA4Analytics;
        ProfileImages = profileImages;
        ProductRatingServiceFactory = productRatingServiceFactory;
        UserResearchService = userResearchService;
        EngagementDialogsSessionState = engagementDialogsSessionState;
        HappyFlowProcessor = happyFlowProcessor;
        FileTransfer = fileTransfer;
        TelreZoIntegration = telreZoIntegration;
        AppInfo = appInfo;
        InstallRegistries = installRegistries;
        UrlBuilder = urlBuilder;
        ViewModeConfigProvider = viewModeConfigProvider;
        WinbackActivator = winbackActivator;
        ApplicationMode = applicationMode;
        ApplicationModeService = applicationModeService;
        ThemeManager = themeManager;
        BrivoViaService = brivoViaService;
        CurrentUserFactory = currentUserFactory;
        HelpCenterViewModel = helpCenterViewModel;
        OfficeSuiteAppsLinks = officeSuiteAppsLinks;
        DeviceIdService = deviceIdService;
        ApplicationRestartRegister = applicationRestartRegister;
        SessionEndTracker = sessionEndTracker;
        DataShareService = dataShareService;
        FunctionalitySupport = functionalitySupport;
        RecentFoldersStorageFactory = recentFoldersStorageFactory;
        ApplicationThemeSelector = applicationThemeSelector;
        AppSwitcher = appSwitcher;
        CelloReferral = celloReferral;
        RecentFilesViewModel = recentFilesViewModel;
    }

    public IEventAggregator Messenger { get; }

    public IMessenger ToolkitMessenger { get; }

    public IBanderolsViewModel BanderolsViewModel { get; }

    public IDispatcher MainDispatcher { get; }

    public IRecoveryFilesManager RecoveryFilesManager { get; }

    public IFileSystem FileSystem { get; }

    public ILogger Logger { get; } = new MiraLor.Logging.Logger();

    public ICollaborationUIInteractions CollaborationUI { get; }

    public IAutoSaveConfigurationProvider AutoSaveConfigProvider { get; }

    public IDialogsService DialogsService { get; }

    public IRateUsConfigurationProvider RateUsConfigProvider { get; }

    public Func<IRateProductService> ProductRatingServiceFactory { get; }

    public IUserResearchService UserResearchService { get; }

    public IEngagementDialogsSessionState EngagementDialogsSessionState { get; }

    public IHappyFlowProcessor HappyFlowProcessor { get; }

    public IFeedbackUploadCoordinator FeedbackUploads { get; set; }

    public FeedbackFileSweeper FeedbackSweeper { get; set; }

    public IFileFirstOpenEventSender FileFirstOpenEventSender { get; set; }

    public AvatarViewModel UserProfileViewModel { get; }

    public IPopupSettingsService InfoPopupSettingsService { get; }

    public ISharedSettingsRepository SettingsRepository { get; }

    public IUpdateChannelStore UpdateChannelStore { get; }

    public IAbandonedCartActivator CartActivator { get; }

    public IWinbackActivator WinbackActivator { get; }

    public IPromoPlansActivator PromoPlansActivator { get; }

    public IDeploymentContext DeploymentContext { get; }

    public ITelemetry Telemetry { get; }

    public ICloudDataManager CloudDataManager { get; }

    public ISurveyDuringUsageSettingsProvider SurveySettingsProvider { get; }

    public ISurveyDuringUsageDisplayManager SurveyDisplayManager { get; }

    public IGA4Analytics GA4Analytics { get; }

    public Func<IProfileImages> ProfileImages { get; }

    public IHttpFileTransfer FileTransfer { get; }

    public ITelreZoIntegration TelreZoIntegration { get; }

    public BrivoViaAppInfo AppInfo { get; }

    public IInstallDataRegistries InstallRegistries { get; }

    public IOfficeSuiteUrlBuilder UrlBuilder { get; }

    public IViewModeConfigurationProvider ViewModeConfigProvider { get; }

    public IThemesManager ThemeManager { get; }

    public IApplicationModeViewModel ApplicationMode { get; }

    public IApplicationMode ApplicationModeService { get; }

    public IBrivoViaService BrivoViaService { get; }

    public Func<UserInfo> CurrentUserFactory { get; }

    public IDeviceIdService DeviceIdService { get; }

    public HelpCenterViewModel HelpCenterViewModel { get; }

    public IOfficeSuiteAppsLinksConfigProvider OfficeSuiteAppsLinks { get; }

    public IApplicationRestartRegister ApplicationRestartRegister { get; }

    public ISessionEndTracker SessionEndTracker { get; }

    public Func<IDataShareService> DataShareService { get; }

    public IFunctionalitySupport FunctionalitySupport { get; }

    public Func<IRecentFoldersStorage> RecentFoldersStorageFactory { get; }

    public Func<IApplicationThemeSelector> ApplicationThemeSelector { get; }

    public Func<IAppSwitcher> AppSwitcher { get; }

    public Func<CelloReferralViewModel> CelloReferral { get; }

    public RecentFilesViewModel RecentFilesViewModel { get; }
}
