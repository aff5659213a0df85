/*
 * Bundles the services a window view model depends on into one get-only parameter object, so a
 * consumer receives all of them through a single argument. Most members hand over a ready
 * instance. Eight are Func factories, and the consumer gets those objects only by invoking the
 * delegate. A few members are concrete classes rather than interfaces.
 */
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

public interface IWindowViewModelParams
{
    /// <summary>
    /// Prism event aggregator, kept separate from the CommunityToolkit messenger exposed as
    /// ToolkitMessenger.
    /// </summary>
    IEventAggregator Messenger { get; }
    IMessenger ToolkitMessenger { get; }
    IBanderolsViewModel BanderolsViewModel { get; }
    IDispatcher MainDispatcher { get; }
    IRecoveryFilesManager RecoveryFilesManager { get; }
    IFileSystem FileSystem { get; }
    ILogger Logger { get; }
    ICollaborationUIInteractions CollaborationUI { get; }
    IAutoSaveConfigurationProvider AutoSaveConfigProvider { get; }
    IDialogsService DialogsService { get; }
    IRateUsConfigurationProvider RateUsConfigProvider { get; }
    /// <summary>
    /// A factory rather than an instance: the caller invokes the delegate to obtain the rating
    /// service.
    /// </summary>
    Func<IRateProductService> ProductRatingServiceFactory { get; }
    IUserResearchService UserResearchService { get; }
    IEngagementDialogsSessionState EngagementDialogsSessionState { get; }
    IHappyFlowProcessor HappyFlowProcessor { get; }
    IFeedbackUploadCoordinator FeedbackUploads { get; }
    /// <summary>
    /// A concrete class rather than an interface, so implementations must supply this type or a
    /// subclass of it.
    /// </summary>
    FeedbackFileSweeper FeedbackSweeper { get; }
    IFileFirstOpenEventSender FileFirstOpenEventSender { get; }
    AvatarViewModel UserProfileViewModel { get; }
    IPopupSettingsService InfoPopupSettingsService { get; }
    ISharedSettingsRepository SettingsRepository { get; }
    IUpdateChannelStore UpdateChannelStore { get; }
    IAbandonedCartActivator CartActivator { get; }
    IWinbackActivator WinbackActivator { get; }
    IPromoPlansActivator PromoPlansActivator { get; }
    IDeploymentContext DeploymentContext { get; }
    ITelemetry Telemetry { get; }
    ICloudDataManager CloudDataManager { get; }
    ISurveyDuringUsageSettingsProvider SurveySettingsProvider { get; }
    ISurveyDuringUsageDisplayManager SurveyDisplayManager { get; }
    IGA4Analytics GA4Analytics { get; }
    /// <summary>
    /// Profile images are obtained by invoking this delegate, like the other Func members.
    /// </summary>
    Func<IProfileImages> ProfileImages { get; }
    IHttpFileTransfer FileTransfer { get; }
    ITelreZoIntegration TelreZoIntegration { get; }
    BrivoViaAppInfo AppInfo { get; }
    IInstallDataRegistries InstallRegistries { get; }
    IOfficeSuiteUrlBuilder UrlBuilder { get; }
    IViewModeConfigurationProvider ViewModeConfigProvider { get; }
    IThemesManager ThemeManager { get; }
    /// <summary>
    /// ApplicationMode is the view model, and ApplicationModeService below is the IApplicationMode
    /// service.
    /// </summary>
    IApplicationModeViewModel ApplicationMode { get; }
    IApplicationMode ApplicationModeService { get; }
    IBrivoViaService BrivoViaService { get; }
    /// <summary>
    /// The current user is obtained by invoking this delegate instead of being stored as a UserInfo
    /// value.
    /// </summary>
    Func<UserInfo> CurrentUserFactory { get; }
    IDeviceIdService DeviceIdService { get; }
    HelpCenterViewModel HelpCenterViewModel { get; }
    IOfficeSuiteAppsLinksConfigProvider OfficeSuiteAppsLinks { get; }
    IApplicationRestartRegister ApplicationRestartRegister { get; }
    ISessionEndTracker SessionEndTracker { get; }
    Func<IDataShareService> DataShareService { get; }
    IFunctionalitySupport FunctionalitySupport { get; }
    Func<IRecentFoldersStorage> RecentFoldersStorageFactory { get; }
    /// <summary>
    /// The theme selector, app switcher and referral view model on these lines are all
    /// delegate-supplied, so they are obtained only on invocation.
    /// </summary>
    Func<IApplicationThemeSelector> ApplicationThemeSelector { get; }
    Func<IAppSwitcher> AppSwitcher { get; }
    Func<CelloReferralViewModel> CelloReferral { get; }
    /// <summary>
    /// The recent files view model comes as a ready instance, unlike the recent folders storage,
    /// which comes from a factory.
    /// </summary>
    RecentFilesViewModel RecentFilesViewModel { get; }
}
