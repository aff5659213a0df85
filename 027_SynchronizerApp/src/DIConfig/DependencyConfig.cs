/*
 * Fills a Unity container with every service the synchroniser app resolves, and installs that
 * container as the CommonServiceLocator provider so code that uses the static locator reads from
 * the same registrations. Storage, repositories, the sync engine, dialogs, settings and telemetry
 * are registered on every run, while runningAsUwp picks the store or desktop edition's purchases,
 * tag manager providers, application mode and analytics, and isUwpOneOff splits the store edition
 * further. Setup builds no service itself: entries are mappings, factories or existing instances,
 * so objects are made on first resolve and a factory may name a service registered further down.
 * Several interfaces map onto one singleton concrete type so that they share its state.
 * SetupCloudMessaging picks the push listener last, from the value the messagingType delegate
 * returns.
 */
using CommonServiceLocator;
using Firebase.Cloud.Messaging;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Engine;
using MiraLor;
using MiraLor.Account;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode.ViewModeConfigProvider;
using MiraLor.AppsFlyerTracker;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Login.SubscriptionLinker;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.BrivoVia.Features;
using MiraLor.OfficeSuiteUrl;
using MiraLor.OfficeSuiteUrl.PlansUrl;
using MiraLor.Partners;
using MiraLor.SingleSign;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.AppMode;
using MiraLor.WindowsStore.InApps;
using MiraLor.WindowsStore.Settings;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;
using MiraLor.TagManager.Providers.Save;
using Quarefen.PublisherStorage.Settings;
using QuareFen.Core.Contracts;
using QuareFen.Telemetry;
using QuareFen.Windows.SingleSign;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Storage.SQLite;
using QuareFen.Storage.SQLite.Migrations;
using OfficeSuite.BrivoVia.Contracts;
using PubnubApi;
using Synchronizer.Common.Events;
using Synchronizer.Common.ReservedNames;
using Synchronizer.Core;
using Synchronizer.Core.Comparison;
using Synchronizer.Core.NameAdjustment;
using Synchronizer.Core.Notifications;
using Synchronizer.Core.Pending;
using Synchronizer.Core.ReservedNames;
using Synchronizer.Core.Storage;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Threading;
using Synchronizer.Drive;
using Synchronizer.Drive.Notification;
using Synchronizer.FileSystem;
using Synchronizer.FileSystem.CoreImplementation;
using Synchronizer.Storage;
using Synchronizer.Storage.Configuration;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using Synchronizer.WCF.Contracts;
using Synchronizer.WCF.Services;
using Synchronizer.WindowsIntegration.FileExplorer;
using SynchronizerApp.Configurations;
using SynchronizerApp.DialogServices;
using SynchronizerApp.DriveNotifications.Firebase;
using SynchronizerApp.Events;
using SynchronizerApp.Log;
using SynchronizerApp.Login;
using SynchronizerApp.Logging;
using SynchronizerApp.Media;
using SynchronizerApp.Services;
using SynchronizerApp.SystemRegistry;
using SynchronizerApp.UWP;
using SynchronizerApp.Upgrade.ViewModels;
using SynchronizerApp.ViewModels;
using SynchronizerApp.Windows.Login;
using System;
using System.Windows;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using Unity.ServiceLocation;
using Listener = Synchronizer.Drive.Notification.PubNubListener;

namespace SynchronizerApp.DIConfig;

/// <summary>
/// Holds no state; all registrations go into the container passed to Setup, which callers must
/// invoke once before resolving anything.
/// </summary>
public static class DependencyConfig
{
    /// <summary>
    /// The push channel is asked for last, once everything that the edition's tag manager provider takes is registered.
    /// </summary>
    public static void Setup(IUnityContainer container, bool runningAsUwp, bool isUwpOneOff, Func<MessagingType> messagingType)
    {
        // Runs first so that any ServiceLocator.Current lookup made while the container is still
        // being filled already reaches it; the provider lambda wraps the same container in a new
        // UnityServiceLocator each time it is asked.
        ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        // The window service is made on the running WPF Application when it is first resolved (App's start does, once the
        // Application object exists); the container can be built where WPF is not loaded (the tests under Mono).
        _ = container.RegisterFactory<WidgetWindowService>(static _ => new WidgetWindowService(Application.Current), new ContainerControlledLifetimeManager());
        // AppData is a singleton, and the two interface mappings below name it, so database
        // configuration and app configuration are read from the one object.
        _ = container.RegisterSingleton<AppData>();
        _ = container.RegisterType<IDbConfiguration, AppData>();
        _ = container.RegisterType<IAppConfig, AppData>();
        // The log factory and the logger are both single instances for the whole container, so
        // every consumer writes through the same logger.
        _ = container.RegisterSingleton<ILogFactory, LogFactory>();
        _ = container.RegisterSingleton<ILogger, Logger>();
        // Registered without a lifetime, so each resolve builds a fresh discovery object.
        _ = container.RegisterType<IDriveDiscovery, DriveDiscovery>();
        _ = container.RegisterType<ILocalDiscovery, LocalDiscovery>();
        _ = container.RegisterType<IGoogleClientId, SynchronizerGoogleClientId>();
        // The container hands out the existing static BrivoVia.Instance rather than building its
        // own. Every consumer shares the object that code outside the container also uses.
        _ = container.RegisterFactory(typeof(MiraLor.BrivoVia.BrivoVia), static _ => MiraLor.BrivoVia.BrivoVia.Instance, new ContainerControlledLifetimeManager());
        // IBrivoViaService also resolves to the BrivoVia singleton above rather than to a separate
        // client.
        _ = container.RegisterFactory(typeof(QuareFen.BrivoVia.IBrivoViaService), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>(), new ContainerControlledLifetimeManager());
        // Each of these interfaces resolves to the Api property of the one shared BrivoVia. They
        // are all views onto the same object, not separate clients.
        _ = container.RegisterFactory(typeof(IFiles), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterFactory(typeof(IFilesSync), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterFactory(typeof(IBrivoVia), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterFactory(typeof(IConnect), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterFactory(typeof(IProfile), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterFactory(typeof(IApplications), static c => c.Resolve<MiraLor.BrivoVia.BrivoVia>().Api, new ContainerControlledLifetimeManager());
        _ = container.RegisterSingleton<IAnalytics, MiraLor.Utils.Analytics.Analytics>();
        // The comparers, the command executor, the node tree generator and the core operations are
        // singletons, so the sync pipeline shares one instance of each.
        _ = container.RegisterSingleton<IFileSystemFacade, FileSystemFacade>();
        _ = container.RegisterSingleton<IConnectionChecker, GoogleConnectionChecker>();
        _ = container.RegisterSingleton<FileShareService>();
        _ = container.RegisterSingleton<IFileShareService, FileShareService>();
        _ = container.RegisterSingleton<ToastNotificationsService>();
        // Transfers and file system watchers are transient: each consumer that takes one gets its
        // own watcher and transfer object.
        _ = container.RegisterType<IHttpFileTransfer, HttpFileTransfer>();
        _ = container.RegisterType<IFileSystemWatcher, FileSystemWatcherWrapper>();
        _ = container.RegisterSingleton<ICloudSynchronizationComparer, CloudSynchronizationComparer>();
        _ = container.RegisterSingleton<IFileSystemSynchronizationComparer, FileSystemSynchronizationComparer>();
        _ = container.RegisterSingleton<ICommandsExecutor, CommandsExecutor>();
        _ = container.RegisterSingleton<NodeTreeGenerator>();
        _ = container.RegisterSingleton<FileSystemCoreOperations>();
        _ = container.RegisterType<WindowsFileNameAdjustment>();
        _ = container.RegisterType<IMigrationsScriptLoader, SyncMigrationsScriptLoader>();
        _ = container.RegisterType<IDbMigrationConnectionProvider, SQLiteDbMigrationConnectionProvider>();
        _ = container.RegisterType<IMigrationService, MigrationService>();
        _ = container.RegisterType<IDatabaseDefinitionsProvider, SynchronizerDatabaseDefinitionsProvider>();
        _ = container.RegisterType<IMigrationsExecutor, MigrationsExecutor>();
        // Each database (sync, settings, GCM) has its own context factory; these are registered on
        // every run, whichever push channel is chosen at the end.
        _ = container.RegisterType<IDbContextFactory<SyncDbContext>, SyncDbContextFactory>();
        _ = container.RegisterType<IDbContextFactory<SettingsDbContext>, SettingsDbContextFactory>();
        _ = container.RegisterType<IDbContextFactory<GcmDbContext>, GcmDbContextFactory>();
        // Repositories are transient, so each resolve gets a new repository object working through
        // the context factories above.
        _ = container.RegisterType<ISyncedNodeRepository, SyncedNodeObservableRepository>();
        _ = container.RegisterType<IUploadSessionRepository, UploadSessionRepository>();
        _ = container.RegisterType<ILimitedRecentRepository, LimitedRecentRepository>();
        _ = container.RegisterType<IPendingNodeRepository, PendingNodeRepository>();
        _ = container.RegisterType<IWriteOperationsCountRepository, WriteOperationsCountRepository>();
        _ = container.RegisterType<ICloudStorageRepository, CloudStorageRepository>();
        _ = container.RegisterType<IAccountInfoRepository, AccountInfoRepository>();
        _ = container.RegisterType<IDBCleaner, DBCleaner>();
        _ = container.RegisterType<ISettingsRepository, SettingsRepository>();
        _ = container.RegisterType<IApplicationModeSettings, ApplicationModeSettings>();
        _ = container.RegisterType<MiraLor.Utils.Pdf.PdfDetector.IPdfExtraDetector, MiraLor.Utils.Pdf.PdfDetector.PdfEditorIdentifier>();
        _ = container.RegisterType<ILoginBag, LoginBag>();
        // Converters are registered as their concrete types with no interface, so consumers take
        // them by class.
        _ = container.RegisterType<DbSyncedNodeConverter>();
        _ = container.RegisterType<DbUploadSessionConverter>();
        _ = container.RegisterType<IFileResultConverter, FileResultConverter>();
        _ = container.RegisterType<IPlansUrlProvider, OfficeSuitePlansUrlProvider>();
        _ = container.RegisterType<IInAppProvider, OfficeSuiteInAppProvider>();
        // View mode and multiple plans are mapped to the disabled providers in both editions.
        _ = container.RegisterType<IViewModeConfigurationProvider, DisabledViewModeConfigProvider>();
        _ = container.RegisterType<IMultiplePlansConfigProvider, DisabledMultiplePlansConfigProvider>();
        // Picks the edition: the store build registers the Microsoft Store purchase, link and tag
        // manager services, and the desktop build registers the sideloaded counterparts in the
        // else branch.
        if (runningAsUwp)
        {
            // The store edition uses the null partner provider; the desktop edition reads the
            // partner from the registry instead.
            _ = container.RegisterType<IPartnerProvider, NullUwpPartnerProvider>();
            _ = container.RegisterType<IProductNameProvider, SynchronizerProductNameProvider>();
            // The store URL builder; the desktop branch registers a different builder for the same
            // interface.
            _ = container.RegisterType<IOfficeSuiteUrlBuilder, MicrosoftStoreDraraTorUrlBuilder>();
            _ = container.RegisterType<IAppInfo, MicrosoftStoreSynchronizerAppInfo>();
            _ = container.RegisterType<ISubscriptionLinker, WindowsStoreConnect>();
            _ = container.RegisterType<ITagManagerSynchronizationInfo, TagManagerSynchronizationInfo>();
            // The main window starts the suite's store tag manager synchroniser, which stores the install's A/B test
            // parameters (country code and permile) in the store's install-data registries.
            _ = container.RegisterSingleton<ITagManagerSynchronizer, UwpOfficeSuiteTagManagerSynchronizer>();
            _ = container.RegisterType<MiraLor.ABTests.ICountryCodeProvider, MiraLor.ABTests.CountryCodeProvider>();
            _ = container.RegisterType<QuareFen.Configuration.Installer.IInstallDataRegistries, QuareFen.Windows.Registries.MicrosoftStoreInstallDataRegistries>();
            // The store's synchroniser configuration: its plans (the upgrade service's), featured in-app, links, carts and personal promo.
            _ = container.RegisterSingleton<SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<SynchronizerApp.TagManager.IMicrosoftStoreSynchronizerMTMConfigProvider, SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.InApps.IFeaturedInApp, SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<Synchronizer.Apps.Common.TagManager.ISynchronizerAppLinksConfigProvider, SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.AppLinks.ICartLinksConfigProvider, SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<IPersonalPromoConfigProvider, SynchronizerApp.TagManager.MicrosoftStoreSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider, UwpTagManagerConfigProvider>();
            // The upgrade service here is the store one; the desktop branch maps the same
            // interface to the WPF upgrade service.
            _ = container.RegisterType<IUpgradeService, UwpUpgradeService>();
            // The store application mode is a container-controlled singleton built from five
            // dependencies; it is made on first resolve, so ITagManagerSetup (registered below)
            // and IDispatcher (registered later in Setup) only need to exist by then.
            _ = container.RegisterFactory(typeof(ApplicationMode), c => new UwpApplicationMode(c.Resolve<IApplicationModeSettings>(), c.Resolve<IViewModeConfigurationProvider>(), c.Resolve<ITagManagerSetup>(), c.Resolve<IPurchaseVerifier>(), c.Resolve<IDispatcher>()), new ContainerControlledLifetimeManager());
            // The supported subscription ids are read from AppConfiguration when this singleton is
            // first resolved, not when Setup runs.
            _ = container.RegisterFactory(typeof(IUwpInAppIdsProvider), c => new SynchronizerInAppIds(AppConfiguration.SupportedOfficeSuiteSubscriptionIds), new ContainerControlledLifetimeManager());
            // MicrosoftStore is not registered here, so Unity builds it on first resolve; this
            // singleton keeps that one store object, and ITrialAvailability below returns the same
            // object through IMicrosoftStore.
            _ = container.RegisterFactory(typeof(IMicrosoftStore), c => c.Resolve<MicrosoftStore>(), new ContainerControlledLifetimeManager());
            _ = container.RegisterFactory(typeof(ITrialAvailability), c => c.Resolve<IMicrosoftStore>(), new ContainerControlledLifetimeManager());
            _ = container.RegisterType<IWindowsStoreSettings, WindowsStoreSettings>();
            _ = container.RegisterType<PaymentCreator, PaymentCreator>();
            // Makes WindowsStoreConnect a singleton, so the ISubscriptionLinker mapping above
            // shares one connect object.
            _ = container.RegisterSingleton<WindowsStoreConnect>();
            // The factory has no lifetime manager but returns the ApplicationMode singleton; the
            // cast holds because this branch's ApplicationMode factory always builds a
            // UwpApplicationMode. For example, a second resolve runs the factory again and gets
            // the same object.
            _ = container.RegisterFactory(typeof(IStorePurchaseUpdater), static c => (UwpApplicationMode)c.Resolve<ApplicationMode>());
            _ = container.RegisterType<IAppsFlyerAppId, OfficeSuiteAppId>();
            _ = container.RegisterType<UwpDriveGoPremiumWizardViewModel>();
            // No lifetime manager, so a new analytics config is made on each resolve; the store
            // edition passes a null web analytics config in the second position, where the desktop
            // edition passes its web config.
            _ = container.RegisterFactory<IAnalyticsGeneralConfig>(static c => new AnalyticsGeneralConfig(AnalyticsConfigFactory.GetUwpOfficeSuiteMSAnalyticsConfig(false), new NullMSAnalyticsConfig()));
            // Resolving MainWindowViewModel in the store edition yields the store view model.
            _ = container.RegisterType<MainWindowViewModel, UwpMainWindowViewModel>();
            _ = container.RegisterType<IServicesConfigurations, UwpServicesConfigurations>();
            _ = container.RegisterType<IAutoStart, UwpAutoStart>();
            // The concrete provider is a singleton. ITagManagerSetup (the application mode's) and
            // IABTestGroup are mapped onto that concrete type.
            _ = container.RegisterFactory<UwpTagManagerConfigProvider>(c => new UwpTagManagerConfigProvider(AppConfiguration.EnableViewModeInDebug, c.Resolve<Func<Owned<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>>>(), c.Resolve<IDispatcher>()), new ContainerControlledLifetimeManager());
            _ = container.RegisterType<ITagManagerSetup, UwpTagManagerConfigProvider>();
            _ = container.RegisterType<IABTestGroup, UwpTagManagerConfigProvider>();
            // The one-off flag changes only the purchase verifier and the default in-app features;
            // IAppInfo maps to the same type in both sub-branches.
            if (isUwpOneOff)
            {
                _ = container.RegisterType<IPurchaseVerifier, UwpOfficeSuiteOneOffPurchaseVerifier>();
                _ = container.RegisterType<IInAppDefaultFeatures, OneOffOfficeSuiteInAppDefaultFeatures>();
                _ = container.RegisterType<IAppInfo, MicrosoftStoreSynchronizerAppInfo>();
            }
            else
            {
                _ = container.RegisterType<IPurchaseVerifier, UwpPurchaseVerifier>();
                _ = container.RegisterType<IInAppDefaultFeatures, OfficeSuiteInAppDefaultFeatures>();
                _ = container.RegisterType<IAppInfo, MicrosoftStoreSynchronizerAppInfo>();
            }
        }
        else
        {
            // The desktop partner comes from the registry, and DraraTorTagManagerConfigProvider
            // below takes it as its last constructor argument.
            _ = container.RegisterType<IPartnerProvider, PartnerRegistryProvider>();
            _ = container.RegisterType<IProductNameProvider, SynchronizerProductNameProvider>();
            _ = container.RegisterType<IOfficeSuiteUrlBuilder, DraraTorUrlBuilder>();
            // Trial availability in the desktop edition is the WPF one, whereas the store edition
            // returns the store object.
            _ = container.RegisterType<ITrialAvailability, WpfTrialAvailability>();
            _ = container.RegisterType<IAppInfo, SideloadingSynchronizerAppInfo>();
            _ = container.RegisterType<ISubscriptionLinker, NullSubscriptionLinker>();
            // The synchroniser's own verifier (043's); PurchaseVerifier is the abstract base of the editions' verifiers.
            _ = container.RegisterType<IPurchaseVerifier, Synchronizer.Apps.Common.SynchronizerPurchaseVerifier>();
            // The desktop application mode takes seven dependencies, two more than the store one:
            // the date-time provider and the save configuration provider, which below resolves to
            // the DraraTor tag manager provider.
            _ = container.RegisterFactory(typeof(ApplicationMode), c => new ApplicationMode(c.Resolve<IApplicationModeSettings>(), c.Resolve<IViewModeConfigurationProvider>(), c.Resolve<ITagManagerSetup>(), c.Resolve<IPurchaseVerifier>(), c.Resolve<IDispatcher>(), c.Resolve<IDateTimeProvider>(), c.Resolve<ISaveConfigurationProvider>()), new ContainerControlledLifetimeManager());
            // A new config is made on each resolve; both the desktop analytics configs take the
            // production-environment flag from AppConfiguration.
            _ = container.RegisterFactory<IAnalyticsGeneralConfig>(static c => new AnalyticsGeneralConfig(AnalyticsConfigFactory.GetWpfOfficeSuiteMSAnalyticsConfig(false, AppConfiguration.IsProductionEnvironment), AnalyticsConfigFactory.GetWpfOfficeSuiteWebAnalyticsConfig(false, AppConfiguration.IsProductionEnvironment)));
            _ = container.RegisterType<IServicesConfigurations, WpfServicesConfigurations>();
            _ = container.RegisterType<IAutoStart, AutoStartRegistry>();
            _ = container.RegisterType<IManageAccount, ManageAccount>();
            _ = container.RegisterType<PaymentDialogViewModel>();
            // The desktop provider also takes the EnableViewModeInDebug flag; the winback status it
            // reads is the application mode's. Its interfaces below map onto this singleton concrete type.
            _ = container.RegisterFactory<DraraTorTagManagerConfigProvider>(c => new DraraTorTagManagerConfigProvider(new PromoFilter(), AppConfiguration.EnableViewModeInDebug, c.Resolve<Func<Owned<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>>>(), c.Resolve<IDispatcher>(), () => c.Resolve<ApplicationMode>(), c.Resolve<IPartnerProvider>()), new ContainerControlledLifetimeManager());
            // These ten mappings, and the three after the install data line, all name the
            // singleton registered above, so one provider instance answers promo, trial, A/B test,
            // save, in-app, purchase notification, cart and link questions.
            _ = container.RegisterType<IPersonalPromoConfigProvider, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<ITrialConfigurationProvider, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<IABTestGroup, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<ITagManagerSetup, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<ISaveConfigurationProvider, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.InApps.IInApps, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<IPersonalPromoAdmission, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.PurchaseNotification.IAbandonedPurchaseConfigProvider, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.AppLinks.IWebCartWaitingConfig, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.FallbackPromo.IFallbackOfferConfigProvider, DraraTorTagManagerConfigProvider>();
            // The install data that the URL builders, the device info and the partner read (on the synchroniser's product
            // key and analytics product, below).
            _ = container.RegisterType<QuareFen.Configuration.Installer.IInstallDataRegistries, QuareFen.Windows.Registries.DesktopInstallDataRegistries>();
            // The main window's featured in-app and cart links, and the links its URL builder reads (the
            // synchroniser's own from 043's provider).
            _ = container.RegisterType<MiraLor.TagManager.Providers.InApps.IFeaturedInApp, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.AppLinks.ICartLinksConfigProvider, DraraTorTagManagerConfigProvider>();
            _ = container.RegisterType<MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider, DraraTorTagManagerConfigProvider>();
            // Links for the synchroniser itself come from the sideloading provider registered as a
            // singleton below, not from the DraraTor provider.
            _ = container.RegisterType<Synchronizer.Apps.Common.TagManager.ISynchronizerAppLinksConfigProvider, Synchronizer.Apps.Common.TagManager.SideLoadingSynchronizerMTMConfigProvider>();
            // The synchroniser's configuration (its plans, which the upgrade service offers) on one provider.
            _ = container.RegisterSingleton<Synchronizer.Apps.Common.TagManager.SideLoadingSynchronizerMTMConfigProvider>();
            _ = container.RegisterType<IWpfSynchronizerConfigProvider, Synchronizer.Apps.Common.TagManager.SideLoadingSynchronizerMTMConfigProvider>();
            // Desktop upgrades go through the WPF upgrade service.
            _ = container.RegisterType<IUpgradeService, WpfUpgradeService>();
        }
        // The synchroniser's product key and analytics product (TelreZo's), under which each edition keeps its install data.
        _ = container.RegisterInstance(QuareFen.Windows.Constants.WindowsRegistryConstants.TelreZoPair);
        _ = container.RegisterInstance(QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.TelreZo);
        // The tag manager's proxies, which the editions' configuration providers read their rules through (as 104's
        // RegisterTagManagerProxyFactory makes them): on the rules that the updater downloads into the suite's data folder
        // and this install's setup variables; the permile's lock is the synchroniser package's (as 059's composition names it).
        _ = container.RegisterFactory<QuareFen.Windows.Packages.IAppInfoProvider>(static _ => new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package"), new ContainerControlledLifetimeManager());
        // Transient; each consumer gets its own permile provider.
        _ = container.RegisterType<QuareFen.Windows.ABTests.IPermileProvider, QuareFen.Windows.ABTests.PermileProvider>();
        // No lifetime manager, but the factory always returns the shared static language provider.
        _ = container.RegisterFactory<IFourLetterLanguageProvider>(static _ => OfficeSuite.Localization.FourLetterLanguageProvider.Instance);
        _ = container.RegisterType<MiraLor.Installations.ISingleAppChecker, MiraLor.Installations.NullSingleAppChecker>();
        // A singleton; the configuration path is worked out from the detected deployment type when
        // it is first resolved.
        _ = container.RegisterFactory<QuareFen.Configuration.ITestConfiguration>(static _ => new QuareFen.Configuration.TestConfiguration(new QuareFen.Configuration.ReloadingXDocumentProvider(
            new QuareFen.Configuration.XDocumentLoader(new QuareFen.Logging.NullLogger()), QuareFen.Windows.TestConfigurationPathProvider.GetConfigurationPath(QuareFen.Windows.DeploymentTypeDetector.DeploymentType))), new ContainerControlledLifetimeManager());
        _ = container.RegisterSingleton<QuareFen.Windows.TagManager.TagManagerProxyFactory>();
        // Consumers receive the delegate, and each call to it asks the singleton proxy factory for
        // a new proxy on the suite data directory and wraps it with Ownership.Transfer.
        _ = container.RegisterFactory<Func<Owned<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>>>(static c => new Func<Owned<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>>(() =>
            Ownership.Transfer<OfficeSuite.TagManager.GarnoVia.Types.ITagManagerProxy>(c.Resolve<QuareFen.Windows.TagManager.TagManagerProxyFactory>().Create(PathConstants.OfficeSuiteDataDirectory))));
        // The upgrade offer's cached statuses.
        _ = container.RegisterType<IDbContextFactory<CacheDbContext>, CacheDbContextFactory>();
        _ = container.RegisterType<ICacheRepository, CacheRepository>();
        // What the help center, the trial availability, the application mode's settings and the web links take: the
        // classes that 104 registers for the other programs, on the synchroniser's own settings file (App's) and the
        // suite's shared one (AppData's).
        _ = container.RegisterType<IHelpCenterUrlBuilder, SynchronizerApp.Web.SynchronizerUrlBuilder>();
        // One dialog service answers the suite's dialogs, message boxes and key activation (as 104's registrations share it).
        _ = container.RegisterSingleton<MiraLor.DialogServices.CommonDialogService>();
        _ = container.RegisterType<MiraLor.DialogServices.IDialogsService, MiraLor.DialogServices.CommonDialogService>();
        _ = container.RegisterType<MiraLor.DialogServices.IMessageBoxDialogService, MiraLor.DialogServices.CommonDialogService>();
        _ = container.RegisterType<MiraLor.DialogServices.IActivateKeyDialogService, MiraLor.DialogServices.CommonDialogService>();
        // What the payment and sharing dialogs take.
        _ = container.RegisterFactory<QuareFen.BrivoVia.IUserProvider>(static c => c.Resolve<QuareFen.BrivoVia.IBrivoViaService>());
        _ = container.RegisterType<MiraLor.Controls.Dialogs.FallbackPromo.IFallbackPromoAvailability, MiraLor.Controls.Dialogs.FallbackPromo.FallbackPromoAvailability>();
        // Window flashing, data sharing and the owner window handle are transient.
        _ = container.RegisterType<QuareFen.Wpf.Windows.IWindowFlashingService, QuareFen.Wpf.Windows.WindowFlashingService>();
        _ = container.RegisterType<QuareFen.Windows.IDataShareService, QuareFen.Windows.DataShareService>();
        _ = container.RegisterType<QuareFen.Core.Contracts.Interfaces.IOwnerWindowHandle, QuareFen.Wpf.ActiveWindowHandle>();
        // The suite's registry keys: ProductRegistries is the same QuarefenRegistries.
        _ = container.RegisterSingleton<MiraLor.Utils.QuarefenRegistries>();
        _ = container.RegisterType<QuareFen.Core.Contracts.Interfaces.IQuarefenRegistries, MiraLor.Utils.QuarefenRegistries>();
        _ = container.RegisterType<QuareFen.Windows.Registries.ProductRegistries, MiraLor.Utils.QuarefenRegistries>();
        _ = container.RegisterType<MiraLor.Utils.IUriOpener, MiraLor.Utils.UriOpener>();
        _ = container.RegisterType<MiraLor.WebServices.ICheckoutService, MiraLor.WebServices.CheckoutService>();
        _ = container.RegisterType<ITrialAvailabilityCache, WpfTrialAvailabilitySettings>();
        _ = container.RegisterType<IPersonalPromoMonitoring, PersonalPromoMonitoring>();
        // The device id provider is a singleton, so one id service serves the whole process.
        _ = container.RegisterSingleton<QuareFen.BrivoVia.DeviceIdentification.IDeviceIdService, QuareFen.Windows.DeviceIdentification.DeviceIdProvider>();
        _ = container.RegisterType<QuareFen.BrivoVia.IDeviceInfoLoader, DeviceInfoLoader>();
        // The settings files signal their changes through named cross-process events, on this process's entry in the
        // cross-process registry (as App's language set-up opens them).
        _ = container.RegisterFactory<QuareFen.Diagnostics.IProcessRegistry>(static _ => new QuareFen.Windows.Diagnostics.ProcessRegistryFactory().CreateProcessRegistry(
            QuareFen.Windows.Diagnostics.ProcessIdentificationFactory.CreateProcessIdentification(QuareFen.Windows.Diagnostics.ProcessType.TelreZo)), new ContainerControlledLifetimeManager());
        // Each call builds a new event handler for the given name on the singleton process
        // registry; the handler is passed to Owned as both of its arguments.
        _ = container.RegisterFactory<Func<string, Owned<QuareFen.Threading.ICrossProcessEventHandler>>>(static c => new Func<string, Owned<QuareFen.Threading.ICrossProcessEventHandler>>(name =>
        {
            var handler = new QuareFen.Windows.Threading.CrossProcessEventHandler(name, c.Resolve<QuareFen.Diagnostics.IProcessRegistry>());
            return new Owned<QuareFen.Threading.ICrossProcessEventHandler>(handler, handler);
        }), new ContainerControlledLifetimeManager());
        // The app settings repository is a singleton on the synchroniser's settings file and gets
        // the handler factory above for its change events.
        _ = container.RegisterFactory<OfficeSuite.Settings.IApplicationSettingsRepository>(static c => new OfficeSuite.Settings.ApplicationSettingsRepository(PathConstants.SynchronizerSettingFile,
            c.Resolve<Func<string, Owned<QuareFen.Threading.ICrossProcessEventHandler>>>()), new ContainerControlledLifetimeManager());
        // The shared settings repository is a singleton whose file path is read from the AppData
        // singleton at first resolve.
        _ = container.RegisterFactory<OfficeSuite.Settings.ISharedSettingsRepository>(static c => new OfficeSuite.Settings.SharedSettingsRepository(c.Resolve<AppData>().SharedSettingsDataFile,
            c.Resolve<Func<string, Owned<QuareFen.Threading.ICrossProcessEventHandler>>>()), new ContainerControlledLifetimeManager());
        // A single dispatcher instance, which both application modes and both tag manager
        // providers take.
        _ = container.RegisterSingleton<IDispatcher, MainThreadDispatcher>();
        _ = container.RegisterType<SynchronizerApp.Windows.Login.ISyncFolder, SynchronizerApp.Windows.Login.SyncFolder>();
        _ = container.RegisterType<IConflictPathGenerator, ConflictPathGenerator>();
        _ = container.RegisterType<IAutoResetPinger, AutoResetPinger>();
        _ = container.RegisterType<IDiscovery, Discovery>();
        // The sync engine and discovery are transient; their shared parts (comparers, executor,
        // scheduler) are singletons.
        _ = container.RegisterType<ISyncEngine, SyncEngine>();
        _ = container.RegisterType<IClock, Clock>();
        // One date-time provider for the whole container; the desktop application mode takes it.
        _ = container.RegisterSingleton<IDateTimeProvider, QuareFen.DateTimeProvider>();
        // Each call makes a new child container holding the given user and a command factory, then
        // resolves MainSyncFolder from it, so the folder and anything built for it receive that
        // user while parent singletons are still shared.
        _ = container.RegisterFactory<Func<ISyncUser, MainSyncFolder>>(c => new Func<ISyncUser, MainSyncFolder>(syncUser =>
        {
            var subContainer = container.CreateChildContainer();
            _ = subContainer.RegisterInstance(syncUser);
            _ = subContainer.RegisterType<ICommandsFactory, CommandsFactory>();
            return subContainer.Resolve<MainSyncFolder>();
        }));
        // One event publisher for the container, so publishers and subscribers meet on the same
        // object.
        _ = container.RegisterSingleton<IEventPublisher, EventPublisher>();
        // Each call resolves a new view model and passes the given user for its ISyncUser
        // constructor parameter through a ParameterOverride.
        _ = container.RegisterFactory<Func<ISyncUser, RecentFilesViewModel>>(c => new Func<ISyncUser, RecentFilesViewModel>(syncUser
            => c.Resolve<RecentFilesViewModel>(new ParameterOverride(typeof(ISyncUser), syncUser))));
        _ = container.RegisterType<IPendingInspector, PendingInspector>();
        _ = container.RegisterType<IFileAssociatedIconExtractor, FileAssociatedIconExtractor>();
        _ = container.RegisterType<IProcessStarter, ProcessStarter>();
        _ = container.RegisterType<AsyncProcessStarter>();
        // Both notification and general dialog interfaces map to the same DialogService type; no
        // lifetime is given, so each resolve builds its own.
        _ = container.RegisterType<INotificationDialogService, DialogService>();
        _ = container.RegisterType<IDialogService, DialogService>();
        _ = container.RegisterType<IProductId, OfficeSuiteProductId>();
        _ = container.RegisterType<IWebUrlBuilder, WebUrlBuilder>();
        _ = container.RegisterType<SynchronizerApp.Web.ISynchronizerUrlBuilder, SynchronizerApp.Web.SynchronizerUrlBuilder>();
        // What the web links and the sign-in wizard's steps take: the way back to this app, its (empty) e-mail consent,
        // the edition's application mode and the analytics clients.
        _ = container.RegisterType<MiraLor.BrivoVia.Upgrade.IBackToAppProtocolService, SynchronizerApp.Upgrade.TelreZoBackToAppProtocolService>();
        _ = container.RegisterType<IReturnToApp, SynchronizerApp.Upgrade.TelreZoBackToAppProtocolService>();
        _ = container.RegisterType<MiraLor.Controls.Dialogs.EmailConsent.IEmailConsentDialogProvider, SynchronizerEmailConsentProvider>();
        // No lifetime manager, but it returns the ApplicationMode singleton of the current
        // edition, so the interface and the class share one mode.
        _ = container.RegisterFactory<IApplicationMode>(static c => c.Resolve<ApplicationMode>());
        // A singleton GA4 client; the UET tracker below is the null one.
        _ = container.RegisterFactory<IGA4Analytics>(static _ => new MSGA4AnalyticsImpl(), new ContainerControlledLifetimeManager());
        _ = container.RegisterType<QuareFen.UetAnalytics.IUetTracker, QuareFen.UetAnalytics.NullUetTracker>();
        // The app's string tables, the suite's shared and international ones and the drive's (the UI language is chosen on them).
        _ = container.RegisterFactory<IAppResourcesProvider>(static _ => new QuareFen.Core.AppResourcesProvider(new QuareFen.Core.IResourceManager[] { new OfficeSuite.Localization.SharedResourceManager(), new OfficeSuite.Localization.InternationalResourceManager(), new DriveResourceManager() }), new ContainerControlledLifetimeManager());
        // The process's telemetry, which RenriNia starts.
        _ = container.RegisterFactory<ITelemetry>(static _ => MsTelemetry.Instance);
        // One scheduler for the process; the InjectionConstructor makes Unity call the constructor
        // that takes a single string, with this thread name.
        _ = container.RegisterSingleton<Synchronizer.Core.Threading.SingleThreadTaskScheduler>(new InjectionConstructor("Main Synchronization Thread"));
        // The service is a singleton, and both interfaces below map onto it, so notification
        // listening and the service contract reach the same object.
        _ = container.RegisterSingleton<SynchronizerService>();
        _ = container.RegisterType<INotificationServiceListener, SynchronizerService>();
        _ = container.RegisterType<ITelreZoService, SynchronizerService>();
        _ = container.RegisterType<IContextMenuService, ContextMenuService>();
        _ = container.RegisterType<IFolderCustomSettings, FolderCustomSettings>();
        // Reserved names, folder settings and icon loading are transient.
        _ = container.RegisterType<IReservedFileSystemNames, ReservedFileSystemNames>();
        _ = container.RegisterType<IIconLoader, IconLoader>();
        // The publisher's settings store is shared; each resolve of the single sign-on store opens it anew on it.
        _ = container.RegisterFactory<IPublisherSettingsStore>(static _ => new PublisherSettingsStore(), new ContainerControlledLifetimeManager());
        // Without a lifetime manager, each resolve calls SingleSignStoreFactory.Create with the
        // shared settings store, the logger and the telemetry.
        _ = container.RegisterFactory<ISingleSignStore>(c => SingleSignStoreFactory.Create(c.Resolve<IPublisherSettingsStore>(), c.Resolve<ILogger>(), c.Resolve<ITelemetry>()));
        _ = container.RegisterType<IProductRelevantFeatures, OfficeSuiteRelevantFeatures>();
        _ = container.RegisterType<IInAppProvider, OfficeSuiteInAppProvider>();
        // Each call builds a new SingleSign from the root container: the edition's IAppInfo
        // supplies the app id, and a store factory is passed rather than a store.
        _ = container.RegisterFactory<Func<SingleSign>>(c => new Func<SingleSign>(() =>
        {
            var appInfo = container.Resolve<IAppInfo>();
            var logger = container.Resolve<ILogger>();
            // Every call to this factory opens the single sign-on store anew.
            Func<ISingleSignStore> factory = () => container.Resolve<ISingleSignStore>();
            var brivoViaApiMethods = container.Resolve<QuareFen.BrivoVia.IBrivoViaService>();
            var loginDataHandler = container.Resolve<LoginDataHandler>();
            var dispatcher = container.Resolve<IDispatcher>();
            return new SingleSign(factory, brivoViaApiMethods, loginDataHandler, dispatcher, logger, container.Resolve<ITelemetry>(), appInfo.AppId);
        }));
        // The delegate is invoked only here, so the messaging choice is read after every other
        // registration is in place.
        SetupCloudMessaging(container, messagingType());
    }

    /// <summary>
    /// Registers the chosen channel's dependencies and a singleton IMSCNotificationListener; PubNub
    /// and Firebase each register one channel, and any other value registers both channels with the
    /// composite listener.
    /// </summary>
    private static void SetupCloudMessaging(IUnityContainer container, MessagingType messagingType)
    {
        switch (messagingType)
        {
            case MessagingType.PubNub:
                SetupPubNub(container);
                _ = container.RegisterSingleton<IMSCNotificationListener, Listener>();
                return;
            case MessagingType.Firebase:
                SetupFirebase(container);
                _ = container.RegisterSingleton<IMSCNotificationListener, FirebaseListener>();
                return;
            // For example, a value that is neither PubNub nor Firebase registers the loggers and
            // configuration of both channels, so the composite listener can resolve both.
            default:
                SetupPubNub(container);
                SetupFirebase(container);
                container.RegisterSingleton<IMSCNotificationListener, SynchronizerApp.DriveNotifications.CompositeListener>();
                return;
        }
    }

    /// <summary>
    /// Sets up the GCM client stack; the log, task runner and store are singletons, while the token
    /// sender, configuration and key provider are transient.
    /// </summary>
    private static void SetupFirebase(IUnityContainer container)
    {
        _ = container.RegisterSingleton<IFirebaseLog, FirebaseLogger>();
        _ = container.RegisterType<IGCMTokenSender, FirebaseTokenSender>();
        _ = container.RegisterType<IGCMClientConfiguration, FirebaseConfiguration>();
        // The GCM client subscribes for the FCM sender (the one FirebaseConfiguration authorises) and hands its token to the
        // account service, as the updater's Subscribe mode does; the pushes it receives carry FCM keys.
        _ = container.RegisterType<ISenderId, MiraLor.Firebase.GcmClientConfiguration>();
        // No lifetime manager, so each resolve builds a new subscriber, with the sender id read
        // from the ISenderId mapping and the shared BrivoVia instance.
        _ = container.RegisterFactory<Firebase.Cloud.Messaging.Register.IRegister>(static c => new MiraLor.Firebase.FcmSubscribe(c.Resolve<ISenderId>().SenderId, c.Resolve<MiraLor.BrivoVia.BrivoVia>()));
        _ = container.RegisterType<Firebase.Cloud.Messaging.Components.GcmDriver.Crypto.IKeyProvider, Firebase.Cloud.Messaging.Components.GcmDriver.Crypto.FcmKeyProvider>();
        // One task runner and one GCM store for the process, so every GCM component works on the
        // same store.
        _ = container.RegisterSingleton<SequencedTaskRunner>();
        _ = container.RegisterSingleton<IGCMStore, GCMStore>();
    }

    /// <summary>
    /// Only the logger and the configuration are registered here, both as singletons; the PubNub
    /// listener itself is registered by the caller.
    /// </summary>
    private static void SetupPubNub(IUnityContainer container)
    {
        _ = container.RegisterSingleton<IPubnubLog, PubNubLogger>();
        _ = container.RegisterSingleton<IPubNubConfiguration, PubNubConfiguration>();
    }
}
