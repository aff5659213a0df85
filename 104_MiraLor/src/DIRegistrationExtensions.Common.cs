/*
 * Builds the set of dependency registrations that the suite's processes share, through one
 * extension method on the suite's own IServiceCollection. The method mixes direct type mappings,
 * factory lambdas and calls into registration helpers of the same partial class, then returns the
 * collection so calls can be chained. Factory lambdas run only when a service is resolved, not
 * while registering, so a lambda may resolve services that are added further down. Several
 * interfaces are forwarded to one concrete singleton by resolving it inside a lambda. This lets
 * the analytics chain, the network monitor and session-end tracking each share an instance. A few
 * branches, for Cello credentials and for the package update repository, are decided once, at
 * registration time, from configuration or the deployment type.
 */
using System;
using System.Net;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen;
using QuareFen.Account.Session;
using QuareFen.Account.Startup;
using QuareFen.Account.Analytics;
using QuareFen.Account.Product;
using MiraLor.ABTests;
using MiraLor.Cloud;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.DeviceIdentification;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using QuareFen.Configuration.Installer;
using OfficeSuite.Localization;
using QuareFen.Localization;
using QuareFen.Logging;
using QuareFen.Modules;
using MiraLor.AutoUpdate;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.BrivoVia.InAppEvents;
using OfficeSuite;
using QuareFen.Monetization;
using QuareFen.Monetization.Premium;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.AppMode;
using MiraLor.Authentication;
using MiraLor.Banderols;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.Login.OneOff;
using QuareFen.Wpf.AccentMarks;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Themes;
using MiraLor.Settings;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.UserResearch;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.About;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.Controls.FileMenuWindow.Print;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.Dialogs;
using MiraLor.Dialogs.ViewModels.LanguageChange;
using MiraLor.FileDialogs;
using MiraLor.FileSystemInteractions;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Products;
using MiraLor.FileSystemIO;
using QuareFen.GA4Analytics;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using Microsoft.Win32;
using QuareFen.UetAnalytics;
using MiraLor.Partners.EvdeRel;
using MiraLor.Printing;
using MiraLor.QuickInvoice;
using MiraLor.Referral;
using MiraLor.Referral.Cello;
using MiraLor.ShareFiles;
using MiraLor.Storages;
using MiraLor.Themes;
using MiraLor.UserProductResearchService;
using MiraLor.UserProductResearchService.UserProductResearchSettingsProvider;
using MiraLor.ViewModels;
using MiraLor.ViewModels.AppSwitcher;
using MiraLor.ApplicationLifetime;
using MiraLor.SessionManagement;
using MiraLor.SingleSign;
using MiraLor.Localization;
using MiraLor.RateService;
using QuareFen.Diagnostics;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Translation;
using QuareFen.Utils;
using QuareFen.WebView;
using QuareFen.Windows.Installations;
using QuareFen.Windows.Network;
using OfficeSuite.DependencyInjection;
using OfficeSuite.BrivoVia.FileTransfer;
using IServiceCollection = OfficeSuite.DependencyInjection.IServiceCollection;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;
using QuareFen.Windows.Diagnostics;
using MiraLor.DialogServices;
using MiraLor.SignInToEdit;
using MiraLor.Commands;
using MiraLor.LockedFeatures;
using MiraLor.TagManager.Providers.Collaboration;
using QuareFen.Windows.SessionManagement;
using MiraLor.Utils.ProductName;
using MiraLor.EULA;
using QuareFen.Wpf;

namespace MiraLor
{
    #nullable enable
    public static partial class DIRegistrationExtensions
    {
        /// <summary>
        /// Registers the services shared by every process of the suite and returns the same
        /// collection so calls can be chained. The processType is handed only to the common library
        /// registration; analyticsModuleName (the process type's name unless given) becomes the internal name
        /// reported by AnalyticsClient.
        /// </summary>
        public static IServiceCollection RegisterCommonDependencies(this IServiceCollection services, ProcessType processType, string? analyticsModuleName = null)
        {
            // The common library registrations come first and are the only ones to receive
            // processType; everything below is keyed only on the collection and static
            // configuration.
            RegisterCommonLibraryDependencies(services, processType);
            // The system's idle time, which the happy flow's prompt waits for (096's Windows registrations).
            QuareFen.Windows.RegistrationExtensions.RegisterElranexSystemWindowsDependencies(services);
            // The document applications look their strings up through this at start (OfficeDocumentApplication).
            services.AddLocalizations(new IResourceManager[] { new SharedResourceManager(), new InternationalResourceManager() });

            // Install-state checking, Prism's event aggregator and the messenger are process-wide
            // singletons, so publishers and subscribers resolved anywhere meet on the same
            // instance.
            services.AddSingleton<IAppInstallStateChecker, MiraLor.Installations.InstallationChecker>();
            services.AddSingleton<Prism.Events.IEventAggregator, Prism.Events.EventAggregator>();
            // The messenger is registered as an existing instance, WeakReferenceMessenger.Default,
            // so code that uses the static Default directly and code that resolves IMessenger talk
            // to the same messenger.
            services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);

            RegisterDispatcher(services);
            RegisterApplicationRestartRegister(services);
            RegisterBanderolsPresenter(services);

            services.AddTransient<ISaveFilePicker, MiraLor.FileDialogs.SaveFilePicker>();
            RegisterGoogleClientId(services);

            services.AddTransient<IGeneralPremiumFeatures, GeneralPremiumFeatures>();

            services.AddTransient<IApplicationModeSettings, MiraLor.AppMode.ApplicationModeSettings>();
            
            services.AddTransient<IDimensionChannelNameProvider, DimensionChannelNameProvider>();

            // The identity is built eagerly as an instance. When analyticsModuleName is null, the
            // name of the processType enum member is used, and AnalyticsClient later reads
            // InternalName from this one object.
            services.AddSingleton(new EldaNixIdentity(analyticsModuleName ?? processType.ToString()));
            services.AddSingleton<IFileFirstOpenEventSender, FileFirstOpenEventSender>();
            services.AddSingleton<IDeviceIdService, QuareFen.Windows.DeviceIdentification.DeviceIdProvider>();
            services.AddSingleton<IDeviceIdProvider, QuareFen.Windows.DeviceIdentification.DeviceIdProvider>();
            services.AddTransient<IDeviceInfoLoader, MiraLor.BrivoVia.DeviceInfoLoader>();

            // The GA4 service stores its data under the application data directory. NetworkMonitor
            // is resolved here even though it is registered further down, which works because this
            // lambda runs only on the first resolution.
            services.AddSingleton<QuareFen.GA4Analytics.IAnalyticsService>(sp =>
            {
                var logger = sp.GetService<ILogger>();
                var networkMonitor = sp.GetService<NetworkMonitor>();
                return new QuareFen.GA4Analytics.AnalyticsService(PathConstants.ApplicationDataDirectory, logger, networkMonitor);
            });
            
            // The lambda runs once for the singleton, so GetDaysSinceFirstStartUp is evaluated at
            // that moment. The day count passed in stays fixed for the life of the process even if
            // it runs past midnight.
            services.AddSingleton(sp => new AnalyticsClient(
                sp.GetService<ILogger>(),
                sp.GetService<IGoogleAnalyticsConfig>(),
                sp.GetService<EldaNixIdentity>().InternalName,
                sp.GetService<QuareFen.GA4Analytics.IAnalyticsService>(),
                sp.GetService<IReferrerProvider>(),
                sp.GetService<IABTestGroup>(),
                sp.GetService<IDimensionChannelNameProvider>(),
                sp.GetService<IFirstStartUpDateProvider>().GetDaysSinceFirstStartUp(),
                sp.GetService<IUpdateChannel>(),
                sp.GetService<IInstallDataRegistries>(),
                sp.GetService<IPremiumState>(), 
                sp.GetService<IBrivoViaService>(), 
                sp.GetService<IDeviceInfoLoader>(),
                sp.GetService<IDeviceIdProvider>(),
                sp.GetService<QuareFen.Windows.IDeploymentContext>(),
                sp.GetService<ICountryCodeProvider>(),
                sp.GetService<BrivoViaAppInfo>(),
                AppConfiguration.GA4DebugView));

            // NavigationAwareAnalyticsClient wraps the single AnalyticsClient. The next two
            // forwards make INavigationAnalyticsTracker and IAnalyticsTracker resolve to this
            // wrapper, so every tracker call passes through it.
            services.AddSingleton(sp => new NavigationAwareAnalyticsClient(sp.GetService<AnalyticsClient>()));
            
            services.AddSingleton<MiraLor.Utils.Analytics.INavigationAnalyticsTracker>(sp => sp.GetService<NavigationAwareAnalyticsClient>());
            
            // IAnalyticsTracker is forwarded through INavigationAnalyticsTracker rather than
            // straight to the wrapper. Remapping INavigationAnalyticsTracker therefore also
            // changes what IAnalyticsTracker callers get.
            services.AddSingleton<IAnalyticsTracker>(sp => sp.GetService<INavigationAnalyticsTracker>());

            // MSGA4AnalyticsImpl sits on top of the tracker chain. IGA4Analytics, and through it
            // IAccountAnalytics and IActivateWithKeyAnalytics, all end at this one instance.
            services.AddSingleton(sp => new MSGA4AnalyticsImpl(
                sp.GetService<IAnalyticsTracker>(),
                sp.GetService<ILogger>(),
                AppConfiguration.LogTimeMeasurement));
            services.AddSingleton<IGA4Analytics>(sp => sp.GetService<MSGA4AnalyticsImpl>());
            
            // UET tracking is bound to a null implementation in these shared registrations.
            services.AddSingleton<IUetTracker, NullUetTracker>();

            services.AddSingleton<NetworkMonitor>();
            // The concrete NetworkMonitor singleton and the INetworkMonitor interface resolve to
            // the same object, so the GA4 service above and interface consumers observe one
            // monitor.
            services.AddSingleton<INetworkMonitor>(sp => sp.GetService<NetworkMonitor>());

            // A new UILanguageDefinitions is created once, together with the singleton store, and
            // language settings are resolved at that time.
            services.AddSingleton<IUILanguageStore>(sp => new UILanguageStore(new UILanguageDefinitions(), sp.GetService<LanguageSettings>()));

            services.AddSingleton<IUserDataLoader>(sp =>
                new BrivoViaUserDataLoader(sp.GetService<IBrivoViaService>()));

            services.AddTransient<IProductId, OfficeSuiteProductId>();
            services.AddTransient<ISmartPassUrl, OfficeSuiteSmartPassUrl>();
            services.AddTransient<IFeatureLocker, FeatureLocker>();
            // The profile pictures of the account's avatar and of the file's owner on the Info page.
            services.AddTransient<MiraLor.Cloud.IProfileImages, MiraLor.Services.ProfileImages>();
            // The file menu's print page takes the program's print view model, from its factory creator.
            services.AddTransient<System.Func<FileMenuPrintViewModel>>(sp =>
                () => MSFactoryCreater.FactoryCreater.CreateFileMenuPrintViewModel(sp.GetService<IApplicationModeViewModel>()));
            services.AddTransient<ILockedFeatureDialogService, LockedFeaturesDialogService>();
            // The Func lets callers pass their own ILockedFeatures. DependencyOverride.With
            // supplies that value to the dialog service's constructor in place of whatever the
            // container would resolve for it.
            services.AddTransient<Func<ILockedFeatures, ILockedFeatureDialogService>>(provider => lockedFeatures => provider.GetService<ILockedFeatureDialogService>(DependencyOverride.With(lockedFeatures)));

            // The Func is a singleton that captures the provider. Each call still creates a new
            // SharedFileOpener bound to the given file menu and resolves the BrivoVia service and
            // logger on that call.
            services.AddSingleton<Func<IFileMenu, ISharedFileOpener>>(sp =>
            {
                return fileMenu => new SharedFileOpener(sp.GetService<IBrivoViaService>(), fileMenu,
                    sp.GetService<ILogger>());
            });

            services.AddTransient<IFirstStartUpDateProvider, FirstStartUpDateProvider>();
            services.AddSingleton<MiraLor.Account.IManageAccount, MiraLor.Account.ManageAccount>();

            // ILogger is transient, so each consumer gets its own Logger instance. The singleton
            // factories above capture whichever instance they resolved first.
            services.AddTransient<ILogger, MiraLor.Logging.Logger>();

            services.AddTransient<IRateProductSettingsProvider, RateProductSettingsProvider>();
            services.AddTransient<IUserResearchSettingsProvider, UserResearchSettingsProvider>();
            // Both session-state objects are singletons, so the transient user research service
            // and the dialogs created per use all read and update one shared state for the
            // process.
            services.AddSingleton<IUserResearchSessionState, UserResearchSessionState>();
            services.AddSingleton<IEngagementDialogsSessionState, EngagementDialogsSessionState>();
            services.AddTransient<IUserResearchService, UserResearchService>();

            services.AddTransient<UserResearchDialogViewModel>();

            services.AddTransient<G2ReviewInvitationLinkProvider>();
            services.AddTransient<TrustpilotReviewInvitationLinkProvider>();
            services.AddTransient<IReviewStatusService, ReviewStatusService>();
            // The resolver receives the G2 and Trustpilot link providers in that order as a
            // collection, together with the BrivoVia service. Each resolution builds new providers
            // because all of them are transient.
            services.AddTransient(sp => new ReviewLinkResolver(
                [sp.GetService<G2ReviewInvitationLinkProvider>(), sp.GetService<TrustpilotReviewInvitationLinkProvider>()],
                sp.GetService<IBrivoViaService>()
            ));
            // The rate-us router is assembled from the deployment context, the BrivoVia service,
            // the review link resolver above and the store rate-us configuration provider.
            services.AddTransient<IRateUsDestinationRouter>(sp => new RateUsDestinationRouter(
                sp.GetService<QuareFen.Windows.IDeploymentContext>(),
                sp.GetService<IBrivoViaService>(),
                sp.GetService<ReviewLinkResolver>(),
                sp.GetService<MiraLor.TagManager.Providers.RateUs.IStoreRateUsConfigurationProvider>()
            ));

            services.AddTransient<ISurveyDuringUsageSettingsProvider, SurveyDuringUsageSettingsProvider>();

            services.AddTransient<IApplicationThemeStorage, ApplicationThemeStorage>();

            services.AddSingleton<IDispatcher, MainThreadDispatcher>();
            services.AddSingleton<IPopupSettingsService, MiraLor.Settings.InfoPopupSettingsService>();

            RegisterBrivoVia(services);

            services.AddTransient<ILoginDataHandler, LoginDataHandler>();

            services.AddTransient<IServerLogoutNotice, WpfServerLogoutNotice>();
            // The startup login journal is a StartupLoginSettings object over the shared settings
            // repository, created again on each resolution.
            services.AddTransient<IStartupLoginJournal>(sp =>
                new StartupLoginSettings(sp.GetService<OfficeSuite.Settings.ISharedSettingsRepository>()));
            services.AddTransient<IAccountAnalytics>(sp => sp.GetService<IGA4Analytics>());

            services.AddTransient<ILibrariesUsedProvider, OfficeSuiteLibrariesUsedProvider>();
            services.AddTransient<IUpdateMessages, OSUpdateMessages>();

            RegisterSingleSignStore(services);

            services.AddTransient<IProcessStarter, ProcessStarter>();
            // The registration is transient, but the factory returns the static
            // MsTelemetry.Instance, so every resolution yields that same object.
            services.AddTransient<QuareFen.Telemetry.ITelemetry>(_ => QuareFen.Telemetry.MsTelemetry.Instance);
            services.AddTransient<ITelreZoIntegration, TelreZoIntegration>();
            services.AddSingleton<ITelreZoLocations, TelreZoLocations>();

            // The manager keeps this app's recovery files under its open-files folder and tells
            // processes of the current app from other processes when deciding which belong to it.
            services.AddSingleton<ILocalAppData>(_ => new LocalAppData(ApplicationEx.AppRegistryName));
            services.AddSingleton<IRecoveryFilesManager>(sp =>
                new RecoveryFilesManager(sp.GetService<ILocalAppData>()));
            services.AddTransient<MiraLor.RecentFiles.RecentFileStorages.LocalStorage.IRecentFoldersStorage, MiraLor.RecentFiles.RecentFileStorages.LocalStorage.RecentFoldersStorage>();
            // The recent files list is the document application's own (its CreateRecentFilesViewModel), one for its
            // window and its file menu's pages.
            services.AddTransient(_ => ((OfficeDocumentApplication)System.Windows.Application.Current).RecentFilesViewModel);

            services.AddSingleton<IFileSystem, FileSystem>();
            RegisterConvertOnOpen(services);
            // CommonDialogService is registered as a concrete singleton and then mapped to many
            // dialog interfaces. These are direct type mappings rather than the lambda forwards
            // used for analytics above.
            services.AddSingleton<CommonDialogService>();
            services.AddSingleton<IDialogsService, CommonDialogService>();
            services.AddSingleton<IMultiplePlansDialogService, CommonDialogService>();
            services.AddSingleton<IMessageBoxDialogService, CommonDialogService>();
            services.AddSingleton<IUpdateDialogService, CommonDialogService>();
            services.AddSingleton<IDocumentDialogService, CommonDialogService>();
            services.AddSingleton<ISignInToEditInteractionService, SignInToEditInteractionService>();
            services.AddSingleton<IEditCommandFactory, EditCommandFactory>();
            services.AddSingleton<IActivateKeyDialogService, CommonDialogService>();
            services.AddSingleton<IPaymentDialogService, CommonDialogService>();
            services.AddSingleton<IKeyRequiredRetailDialogService, CommonDialogService>();
            services.AddSingleton<ILoginDialogService, CommonDialogService>();
            services.AddSingleton<IShowFileVersionsDialog, CommonDialogService>();
            RegisterIssueReportingDependencies(services);
            RegisterRecordFeedbackDependencies(services);
            services.AddSingleton<ILoginAgainDialogService, CommonDialogService>();
            services.AddTransient<BrivoViaReauthenticationService>();
            // The cloud data manager is built with no dependencies and shared process-wide.
            services.AddSingleton<MiraLor.Cloud.DataStorage.ICloudDataManager>(sp =>
               new MiraLor.Cloud.DataStorage.CloudDataManager());
            services.AddSingleton<IPendingPopupService, PendingPopupService>();
            services.AddSingleton<IPopupService<CalloutPopupSettings>, PopupService>();

            services.AddTransient<IOneOffPlans, OfficeSuiteOneOffDetails>();
            services.AddTransient<IPaidTemplates, PaidTemplates>();
            services.AddTransient<IAutoSaveConfigurationProvider, DefaultAutoSaveConfigurationProvider>();
            services.AddSingleton<AccentMarksInputService>();

            RegisterViewModels(services);

            services.AddTransient<IProductNameProvider, OfficeSuiteProductNameProvider>();
            services.AddTransient<IWebUrlBuilder, WebUrlBuilder>();
            // The synchronization primitive names are derived from the app id of BrivoViaAppInfo,
            // and a new object is created on each resolution.
            services.AddTransient(sp => new SynchronizationPrimitivesNames(sp.GetService<BrivoViaAppInfo>().AppId));

            services.AddTransient<IEmailConsentDialogProvider, EmailConsentDialogProvider>();

            services.AddSingleton<IHttpFileTransfer>(sp =>
            {
                // The product name and current application version are read once, when the
                // singleton is first resolved, and form the user agent header for every HTTP file
                // transfer.
                var productName = new ProductIdentifier().Identify().ProductName;
                var productVersion = ApplicationVersion.GetCurrentApplicationVersion().ToString();
                return new Synchronizer.Drive.HttpFileTransfer(sp.GetService<ILogger>(), new HttpRequestHeaderUserAgent(productName, productVersion));
            });

            services.AddSingleton<QuareFen.Core.Contracts.Interfaces.IAutoSaveSessionsStorage>(sp =>
            {
                // When an auto-save sessions file path can be obtained, sessions are stored in
                // that file. Otherwise a fallback storage with no file path is used. The choice is
                // made once for the singleton.
                if (PathConstants.TryGetAutoSaveSessionsFilePath(out var filePath))
                {
                    return new AutoSaveSessionsStorage(filePath, sp.GetService<ILogger>());
                }
                else
                {
                    return new AutoSaveSessionFallbackStorage();
                }
            });

            QuareFen.Diagnostics.RegistrationExtensions.RegisterQuarefenDiagnosticsDependencies(services);

            RegisterTagManagerProxyFactory(services);

            // The Func reads EldaNix.ApplicationID each time it is invoked, not when
            // registration runs. Callers therefore see the value current at call time.
            services.AddTransient(_ => new Func<ApplicationID>(() => EldaNix.ApplicationID));

            services.AddTransient<IWebViewErrorHandler, WebViewErrorHandler>();

            // The sandbox check runs while registering, so the credentials provider type is fixed
            // for the process. Changing CelloSandbox afterwards does not switch an already built
            // collection.
            if (AppConfiguration.CelloSandbox.IsConfigured)
            {
                // The sandbox provider receives the sandbox configuration itself and resolves
                // IUserProvider on each creation.
                services.AddTransient<ICelloCredentialsProvider>(sp =>
                    new CelloSandboxCredentialsProvider(AppConfiguration.CelloSandbox, sp.GetService<IUserProvider>()));
            }
            else
            {
                services.AddTransient<ICelloCredentialsProvider, BrivoViaCelloCredentialsProvider>();
            }

            services.AddTransient<QuareFen.Wpf.Windows.IWindowFlashingService, QuareFen.Wpf.Windows.WindowFlashingService>();
            services.AddTransient<QuareFen.Wpf.Windows.IWindowActivatingService, QuareFen.Wpf.Windows.WindowActivatingService>();

            services.AddTransient<IFileDownloader, MiraLor.Cloud.FileDownloader>();
            services.AddTransient<QuareFen.Wpf.Themes.IThemesManager, ApplicationThemesManagerWrapper>();
            // The themes wrapper serves IThemesManager as a transient but the application,
            // user-preference and document theme interfaces as singletons, so those three
            // lifetimes differ from the first.
            services.AddSingleton<QuareFen.Wpf.Themes.IApplicationThemesManager, ApplicationThemesManagerWrapper>();
            services.AddSingleton<QuareFen.Wpf.Themes.IUserPreferenceThemesManager, ApplicationThemesManagerWrapper>();
            services.AddSingleton<QuareFen.Wpf.Themes.IDocumentThemesManager, ApplicationThemesManagerWrapper>();
            services.AddSingleton<IApplicationThemeSelector, ApplicationThemeSelector>();
            // The app switcher view model is a singleton, so every resolution of IAppSwitcher
            // shares its state.
            services.AddSingleton<MiraLor.ViewModels.AppSwitcher.IAppSwitcher, AppSwitcherViewModel>();
            services.AddTransient<CelloReferralViewModel>();
            // The window's help centre, on the help links of the UI language that the start has set.
            services.AddTransient(sp => new HelpCenterViewModel(sp.GetService<IDialogsService>(), sp.GetService<IUserResearchService>(),
                sp.GetService<IIssueReportDialogService>(), sp.GetService<IRecordFeedbackDialogService>(), sp.GetService<MiraLor.Feedback.IRecordFeedbackSession>(),
                sp.GetService<MiraLor.TagManager.Providers.HelpCenter.IHelpCenterConfigProvider>(),
                sp.GetService<MiraLor.TagManager.Providers.HelpCenter.ISendDiagnosticLogsConfigProvider>(), sp.GetService<MiraLor.Help.HelpCenter>(),
                sp.GetService<IUriOpener>(), OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code));
            // The EULA admission, browser launcher, URI opener and its failure display are
            // transient. The URI opener resolved by the help centre above is a new instance each
            // time.
            services.AddTransient<IEulaAdmission, EulaAdmission>();
            services.AddTransient<QuareFen.Account.Authorization.IBrowserLauncher, QuareFen.Account.Authorization.ShellBrowserLauncher>();
            services.AddTransient<IUriOpenFailureDisplay, MessageBoxUriOpenFailureDisplay>();
            services.AddTransient<IUriOpener, UriOpener>();
            services.AddTransient<IQuickInvoicePromo, QuickInvoicePromo>();
            services.AddTransient<MiraLor.QuickInvoice.IQuickInvoicePromoProvider, MiraLor.QuickInvoice.QuickInvoicePromoProvider>();
            services.AddTransient<IMsiInstallationChecker, OfficeSuiteMsiInstallationChecker>();
            services.AddTransient<MiraLor.BrivoVia.Features.IProductRelevantFeatures, MiraLor.BrivoVia.Features.OfficeSuiteRelevantFeatures>();
            services.AddTransient<MiraLor.Controls.Dialogs.GalleTraPromo.ILoyaltyPromoProductPremiumFeatures, MiraLor.Controls.Dialogs.GalleTraPromo.LoyaltyPromoProductPremiumFeatures>();
            services.AddSingleton<BrivoVia.UserInfo>();
            services.AddTransient<ICountryCodeProvider, MiraLor.ABTests.CountryCodeProvider>();

            services.AddTransient<Settings.StandaloneTrial.IStandaloneTrialSettingsService, Settings.StandaloneTrial.StandaloneTrialSettingsService>();

            // Both interfaces map to EldaNixLifetime as transients, so each resolution gets
            // a separate instance.
            services.AddTransient<MiraLor.ApplicationLifetime.IApplicationLifetime, MiraLor.ApplicationLifetime.EldaNixLifetime>();
            services.AddTransient<MiraLor.ApplicationLifetime.IMainWindowActivity, MiraLor.ApplicationLifetime.EldaNixLifetime>();


            // The translator is a singleton that captures the API client and the singleton HTTP
            // file transfer registered above.
            services.AddSingleton<OfficeSuite.Translation.ITranslator>(sp =>
                new OfficeSuite.Translation.BrivoViaTranslator(
                    sp.GetService<OfficeSuite.BrivoVia.Contracts.EldaNixsApi>(),
                    sp.GetService<IHttpFileTransfer>()));
            services.AddSingleton<ISessionEndManager, SessionEndManager>();

            // ISessionEndTracker is forwarded to the ISessionEndManager singleton, so tracking and
            // managing session end share one object.
            services.AddSingleton<QuareFen.Windows.SessionManagement.ISessionEndTracker>(sp =>
                sp.GetService<ISessionEndManager>());

            services.AddSingleton<QuareFen.Wpf.Windows.IWindowsMessageHook, QuareFen.Wpf.Windows.WindowsMessageHook>();

            services.AddSingleton<QuareFen.Windows.ILocalAppSettings, QuareFen.Windows.LocalAppSettings>();

            RegisterDateTimeProvider(services);
            RegisterFirstStartupSeed(services);

            services.AddSingleton<IQuarefenRegistries, QuarefenRegistries>();
            // Casts the IQuarefenRegistries singleton so that ProductRegistries resolves to that
            // same instance. The cast throws if IQuarefenRegistries is ever mapped to a type that
            // is not QuarefenRegistries.
            services.AddSingleton<QuareFen.Windows.Registries.ProductRegistries>(
                sp => (QuarefenRegistries)sp.GetService<IQuarefenRegistries>());

            services.AddSingleton<QuareFen.Windows.ITaskbarPinningService, QuareFen.Windows.TaskbarPinningService>();

            services.AddSingleton<MiraLor.PinToTaskbar.IPinToTaskbarOnClosePrompter, MiraLor.PinToTaskbar.PinToTaskbarOnClosePrompter>();

            services.AddTransient<QuareFen.Windows.ABTests.IPermileProvider, QuareFen.Windows.ABTests.PermileProvider>();
            services.AddTransient<QuareFen.Windows.IClientVersionProvider, QuareFen.Windows.ClientVersionProvider>();
            // This factory identifies the product again on every resolution, unlike the file
            // transfer singleton, which does it only once.
            services.AddTransient<QuareFen.Windows.IUpdateChannelTypeProvider>(_ =>
                new QuareFen.Windows.UpdateChannelTypeProvider(new ProductIdentifier().Identify().ProductName));
            services.AddTransient<QuareFen.Windows.IUpdateUriProvider, QuareFen.Windows.UpdateUriProvider>();
            services.AddSingleton<IClickAnalyticsRegistrar, ClickAnalyticsRegistrar>();
            services.AddTransient<QuareFen.Windows.IAppUriProvider, QuareFen.Windows.AppUriProvider>();
            services.AddTransient<QuareFen.Windows.IUpdatePublisherService, QuareFen.Windows.UpdatePublisherService>();

            //Packages update dependencies
            // The suite's package (the Organizer names the same); a program of another package registers its own.
            services.AddTransient<QuareFen.Windows.Packages.IAppInfoProvider>(_ => new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.drarator", "DraraTor.Package"));
            // The deployment type is checked once during registration. Side-loaded installs get a
            // repository rooted at the base registry key path for that deployment type, and every
            // other deployment gets the null repository.
            if(QuareFen.Windows.DeploymentTypeExtensions.IsSideLoading(QuareFen.Windows.DeploymentTypeDetector.DeploymentType))
            {
                services.AddTransient<QuareFen.Windows.Packages.IPackageUpdateRepository>(sp =>
                    new QuareFen.Windows.Packages.PackageUpdateRepository(sp.GetService<ILogger>(),
                        new QuareFen.Windows.Appx.DefaultMsRegistryKeyNameProvider(QuareFen.Windows.DeploymentTypeDetector.DeploymentType)
                            .GetBaseKeyPath()));
            }
            else
            {
                services.AddTransient<QuareFen.Windows.Packages.IPackageUpdateRepository, QuareFen.Windows.Packages.NullPackageUpdateRepository>();
            }

            services.AddTransient<IPackageUpdateStatusProvider, PackageUpdateStatusProvider>();
            services.AddTransient<QuareFen.Windows.Packages.IAppInstallerResourcePackagesProvider, QuareFen.Windows.Packages.AppInstallerResourcePackagesProvider>();
            services.AddTransient<QuareFen.Windows.IAsyncXDocumentLoader, QuareFen.Windows.AsyncXDocumentLoader>();
            services.AddTransient<QuareFen.Windows.Packages.IAppxPackageReaderFactory, QuareFen.Windows.Packages.AppxPackageReaderFactory>();
            services.AddTransient<QuareFen.Windows.Packages.IAppxBundleManifestReader, QuareFen.Windows.Packages.AppxBundleManifestReader>();


            // Like the locked-features Func, this lets a caller supply a DisplayLanguageDetails,
            // which may be null, injected through DependencyOverride when each
            // LanguageChangeViewModel is built.
            services.AddTransient<Func<DisplayLanguageDetails?, LanguageChangeViewModel>>(
                provider => x => provider.GetService<LanguageChangeViewModel>(DependencyOverride.With(x)));

            RegisterSideLoadingAndDesktopFunctionalitySupport(services);

            //Registers Active Window Handle
            services.AddTransient<QuareFen.Core.Contracts.Interfaces.IOwnerWindowHandle, QuareFen.Wpf.ActiveWindowHandle>();

            services.AddTransient<QuareFen.Windows.IDataShareService, QuareFen.Windows.DataShareService>();
            services.AddTransient<ICloudFileDownloader, WpfCloudFileDownloader>();
            services.AddTransient<IShareFileService, ShareFileService>();

            // The startup signal is one shared instance for the process.
            services.AddSingleton<QuareFen.Diagnostics.IStartupSignal, EventWaitHandleStartupSignal>();

            services.AddSingleton<IPrintingRegistryProvider, PrintingRegistryProvider>();
            services.AddTransient<IShareFileService, ShareFileService>();

            services.AddTransient<IFileLocationFactory, FileLocationFactory>();
            services.AddTransient<IWebPaywallService, WebPaywallService>();

            // The singleton returns the static FourLetterLanguageProvider.Instance, the same
            // object the help centre factory above reads Code from directly.
            services.AddSingleton<QuareFen.Core.Contracts.Interfaces.IFourLetterLanguageProvider>(sp => OfficeSuite.Localization.FourLetterLanguageProvider.Instance);

            // One class serves both IReturnToApp and IBackToAppProtocolService, each resolved as
            // its own transient instance.
            services.AddTransient<QuareFen.Core.Contracts.Interfaces.IReturnToApp, DraraTorBackToAppProtocolService>();
            services.AddTransient<IBackToAppProtocolService, DraraTorBackToAppProtocolService>();

            services.AddTransient<MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey.IKeyActivator, MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey.KeyActivator>();
            // IActivationKeyWriter maps directly to QuarefenRegistries as a type, not through the
            // IQuarefenRegistries forward used for ProductRegistries.
            services.AddSingleton<QuareFen.BrivoVia.IActivationKeyWriter, QuarefenRegistries>();
            // Key-activation analytics resolve to the same GA4 analytics chain as account
            // analytics.
            services.AddTransient<MiraLor.Utils.Analytics.IActivateWithKeyAnalytics>(sp => sp.GetService<MiraLor.Utils.Analytics.IGA4Analytics>());

            RegisterFileOpeners(services);

            // The same collection is returned so that further registration calls can be chained
            // after this one.
            return services;
        }
    }
    #nullable restore
}
