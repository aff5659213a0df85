/*
 * Lazily builds the package-updater part of the service's object graph. Each Build method checks
 * one cached field on _rootM05D27di and returns at once if it is already set; otherwise it creates
 * or builds that object's dependencies and then constructs and stores the object, so every later
 * call reuses the same instance. The methods call one another to satisfy dependencies: the
 * staged-update handler pulls in the update manager, which pulls in the downloader, which pulls in
 * the update URI provider and, through it, the deployment-type choice of install-data registries.
 * Small leaf objects such as the deployment context, app info provider, time provider and service
 * host configuration are created by whichever method first needs them. The shared fields therefore
 * hold one instance whatever entry point runs first. The process registry is also recorded in the
 * root's disposables array.
 */
using QuareFen.Windows;
using System;
using System.Runtime.CompilerServices;

namespace Synchronizer.ServiceHost
{
    partial class Composition : IDisposable
    {
        private sealed partial class ae
        {
            /// <summary>
            /// Creates the install-data registries once, choosing the implementation from the
            /// deployment type of the shared deployment context. All the constructor inputs
            /// (product registry pair, package install configuration manager, default analytics
            /// configuration, logger) are ensured before the branch, so every branch reads fields
            /// that are already set. AggressiveInlining only asks the JIT to inline this method
            /// into its callers and does not change what it does.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildInstallDataRegistries()
            {
                // Later calls return immediately and keep whichever implementation the first call
                // chose.
                if (na._rootM05D27di._singletonIInstallDataRegistriesM05D27di175 == null)
                {
                    // The deployment context is shared with the service host configuration blocks
                    // further down; whichever method runs first creates it, and the rest reuse
                    // that object.
                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                    // The product registry pair and default analytics configuration are taken from
                    // constant members rather than constructed; caching them lets the constructors
                    // below read them from the same root fields.
                    if (na._rootM05D27di._singletonProductRegistryPairM05D27di204 == null)
                        na._rootM05D27di._singletonProductRegistryPairM05D27di204 = QuareFen.Constants.WindowsRegistryConstants.TelreZoPair;
                    // Built before the branch whatever the deployment type, even though only the
                    // side-loading constructor takes it.
                    BuildPackageInstallConfigurationManager();
                    if (na._rootM05D27di._singletonDefaultAnalyticsConfigurationM05D27di205 == null)
                        na._rootM05D27di._singletonDefaultAnalyticsConfigurationM05D27di205 = QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.TelreZo;
                    // The logger must exist before the branch because all three implementations
                    // take it as their last argument.
                    BuildILogger();
                    // The cached context decides the branch, so a context created earlier by
                    // another method is the one consulted here.
                    QuareFen.Windows.IDeploymentContext dep = na._rootM05D27di._singletonDeploymentContextM05D27di56;
                    // Side-loading is tested first, so it takes precedence over the store test.
                    // Only this branch passes the package install configuration manager.
                    if (dep.DeploymentType.IsSideLoading())
                    {
                        var implementation = new QuareFen.Windows.Registries.SideLoadingInstallDataRegistries(
                            na._rootM05D27di._singletonProductRegistryPairM05D27di204, 
                            na._rootM05D27di._singletonPackageInstallConfigurationManagerM05D27di153, 
                            na._rootM05D27di._singletonDefaultAnalyticsConfigurationM05D27di205, 
                            na._rootM05D27di._singletonILoggerM05D27di58);
                        na._rootM05D27di._singletonIInstallDataRegistriesM05D27di175 = implementation;
                    }
                    else if (dep.DeploymentType.IsMicrosoftStore())
                    {
                        var implementation = new QuareFen.Windows.Registries.MicrosoftStoreInstallDataRegistries(
                            na._rootM05D27di._singletonProductRegistryPairM05D27di204, 
                            na._rootM05D27di._singletonDefaultAnalyticsConfigurationM05D27di205, 
                            na._rootM05D27di._singletonILoggerM05D27di58);
                        na._rootM05D27di._singletonIInstallDataRegistriesM05D27di175 = implementation;
                    }
                    else
                    {
                        // Desktop is the fallback for any deployment type that is neither
                        // side-loading nor store; it takes the same arguments as the store branch.
                        var implementation = new QuareFen.Windows.Registries.DesktopInstallDataRegistries(
                            na._rootM05D27di._singletonProductRegistryPairM05D27di204, 
                            na._rootM05D27di._singletonDefaultAnalyticsConfigurationM05D27di205, 
                            na._rootM05D27di._singletonILoggerM05D27di58);
                        na._rootM05D27di._singletonIInstallDataRegistriesM05D27di175 = implementation;
                    }
                }
            }

            /// <summary>
            /// Builds the update URI provider from the test configuration, update channel type
            /// provider, client version provider and PermileProvider. The PermileProvider is the
            /// deepest of these because it needs the install-data registries, so the first call
            /// here can trigger the whole deployment-type selection in BuildInstallDataRegistries.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildUpdateUriProvider()
            {
                if (na._rootM05D27di._singletonUpdateUriProviderM05D27di75 == null)
                {
                    // The test configuration wraps the reloading XDocument provider and is the
                    // same instance BuildCheckForPackageUpdateIntervalProvider uses; whichever
                    // method runs first creates it. BuildReloadingXDocumentProvider runs before
                    // its field is read, so the value passed in reflects that call.
                    if (na._rootM05D27di._singletonTestConfigurationM05D27di71 == null)
                    {
                        BuildReloadingXDocumentProvider();
                        QuareFen.Configuration.IXDocumentProvider documentProvider = na._rootM05D27di._singletonReloadingXDocumentProviderM05D27di70;
                        na._rootM05D27di._singletonTestConfigurationM05D27di71 = new QuareFen.Configuration.TestConfiguration(documentProvider);
                    }
                    BuildUpdateChannelTypeProvider();
                    if (na._rootM05D27di._singletonClientVersionProviderM05D27di76 == null)
                        na._rootM05D27di._singletonClientVersionProviderM05D27di76 = new QuareFen.Windows.ClientVersionProvider();
                    // The install-data registries and app info provider are ensured only when the
                    // PermileProvider is missing, because in this method the PermileProvider is
                    // their only consumer.
                    if (na._rootM05D27di._singletonPermileProviderM05D27di176 == null)
                    {
                        BuildInstallDataRegistries();
                        if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                            na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                        na._rootM05D27di._singletonPermileProviderM05D27di176 = new QuareFen.Windows.ABTests.PermileProvider(na._rootM05D27di._singletonIInstallDataRegistriesM05D27di175, na._rootM05D27di._singletonAppInfoProviderM05D27di200);
                    }
                    // All four dependencies are set by this point. The field is assigned only
                    // after the constructor returns, so an exception from it leaves the field null
                    // and a later call tries again.
                    var implementation = new QuareFen.Windows.UpdateUriProvider(
                        na._rootM05D27di._singletonTestConfigurationM05D27di71, 
                        na._rootM05D27di._singletonUpdateChannelTypeProviderM05D27di72, 
                        na._rootM05D27di._singletonClientVersionProviderM05D27di76, 
                        na._rootM05D27di._singletonPermileProviderM05D27di176);
                    na._rootM05D27di._singletonUpdateUriProviderM05D27di75 = implementation;
                }
            }

            /// <summary>
            /// Builds the update downloader from the URI provider, updater logger, app info
            /// provider, AppInstaller downloader, package update validator, service host
            /// configuration and telemetry. BuildPackageUpdateManager calls it, so it sits in the
            /// middle of the update pipeline's construction.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildUpdateDownloader()
            {
                if (na._rootM05D27di._singletonUpdateDownloaderM05D27di90 == null)
                {
                    // The URI provider and updater logger are ensured first because the downloader
                    // constructor takes them as its first two arguments.
                    BuildUpdateUriProvider();
                    BuildPackageUpdaterLogger();
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    // The AppInstaller downloader takes a fixed identifier string;
                    // BuildFinalizePreviousPackageUpdateStateHandler creates it with the same
                    // string if that method runs first.
                    if (na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 == null)
                        na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 = new QuareFen.Windows.Packages.AppInstallerDownloader("QuareFen-PackageUpdater/1.0");
                    // The validator needs the app info provider and updater logger. Both are
                    // ensured again inside this block so the block stands on its own, although the
                    // lines above have already handled them on this path.
                    if (na._rootM05D27di._singletonPackageUpdateValidatorM05D27di113 == null)
                    {
                        if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                            na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                        BuildPackageUpdaterLogger();
                        na._rootM05D27di._singletonPackageUpdateValidatorM05D27di113 = new QuareFen.PackageUpdater.Service.PackageUpdateValidator(na._rootM05D27di._singletonAppInfoProviderM05D27di200, na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88);
                    }
                    // This service host configuration block appears in four methods; each creates
                    // the deployment context first because the configuration's constructor takes
                    // it.
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    // Telemetry is ensured right before the downloader constructor, its only
                    // consumer in this method.
                    BuildTelemetry();
                    var implementation = new QuareFen.PackageUpdater.Service.UpdateDownloader(
                        na._rootM05D27di._singletonUpdateUriProviderM05D27di75, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200, 
                        na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109, 
                        na._rootM05D27di._singletonPackageUpdateValidatorM05D27di113, 
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197, 
                        na._rootM05D27di._singletonSentryIOTelemetryM05D27di54);
                    na._rootM05D27di._singletonUpdateDownloaderM05D27di90 = implementation;
                }
            }

            /// <summary>
            /// Builds the AppInstaller dependencies provider from the logger, an Appx package
            /// reader factory and an Appx manifest reader. The manifest reader in turn needs an
            /// async XDocument loader, which is created here if no other method has made it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildAppInstallerDependenciesProvider()
            {
                if (na._rootM05D27di._singletonAppInstallerDependenciesProviderM05D27di100 == null)
                {
                    BuildILogger();
                    if (na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101 == null)
                    {
                        BuildILogger();
                        na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101 = new QuareFen.Windows.Packages.AppxPackageReaderFactory(na._rootM05D27di._singletonILoggerM05D27di58);
                    }
                    if (na._rootM05D27di._singletonAppxManifestReaderM05D27di102 == null)
                    {
                        // The async loader has no constructor arguments; caching it means any
                        // later consumer receives the same object.
                        if (na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179 == null)
                            na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179 = new QuareFen.Windows.AsyncXDocumentLoader();
                        na._rootM05D27di._singletonAppxManifestReaderM05D27di102 = new QuareFen.Windows.Packages.AppxManifestReader(na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179);
                    }
                    var implementation = new QuareFen.Windows.Packages.AppInstallerDependenciesProvider(
                        na._rootM05D27di._singletonILoggerM05D27di58, 
                        na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101, 
                        na._rootM05D27di._singletonAppxManifestReaderM05D27di102);
                    na._rootM05D27di._singletonAppInstallerDependenciesProviderM05D27di100 = implementation;
                }
            }

            /// <summary>
            /// Wraps the WebView2 installation detector in the external package installation
            /// detector. The inner detector needs the logger and telemetry, which are ensured only
            /// when the detector has to be created.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildExternalPackageInstallationDetector()
            {
                if (na._rootM05D27di._singletonExternalPackageInstallationDetectorM05D27di95 == null)
                {
                    if (na._rootM05D27di._singletonWebView2InstallationDetectorM05D27di94 == null)
                    {
                        BuildILogger();
                        BuildTelemetry();
                        na._rootM05D27di._singletonWebView2InstallationDetectorM05D27di94 = new QuareFen.Windows.Packages.WebView2InstallationDetector(na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54);
                    }
                    var implementation = new QuareFen.Windows.Packages.ExternalPackageInstallationDetector(na._rootM05D27di._singletonWebView2InstallationDetectorM05D27di94);
                    na._rootM05D27di._singletonExternalPackageInstallationDetectorM05D27di95 = implementation;
                }
            }

            /// <summary>
            /// Builds the external package installer from a COM instance provider, a WebView2
            /// installer, telemetry and the logger. The COM provider and WebView2 installer are
            /// each created at most once and held on the root.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildExternalPackageInstaller()
            {
                if (na._rootM05D27di._singletonExternalPackageInstallerM05D27di97 == null)
                {
                    if (na._rootM05D27di._singletonComInstanceProviderM05D27di98 == null)
                    {
                        BuildILogger();
                        na._rootM05D27di._singletonComInstanceProviderM05D27di98 = new QuareFen.Windows.Packages.ComInstanceProvider(na._rootM05D27di._singletonILoggerM05D27di58);
                    }
                    if (na._rootM05D27di._singletonWebView2InstallerM05D27di93 == null)
                    {
                        BuildILogger();
                        na._rootM05D27di._singletonWebView2InstallerM05D27di93 = new QuareFen.Windows.Packages.WebView2Installer(na._rootM05D27di._singletonILoggerM05D27di58);
                    }
                    // Telemetry and logger are ensured right before the constructor that takes
                    // them. This covers the case where both inner objects already existed and
                    // their blocks, with the calls inside them, were skipped.
                    BuildTelemetry();
                    BuildILogger();
                    var implementation = new QuareFen.Windows.Packages.ExternalPackageInstaller(
                        na._rootM05D27di._singletonComInstanceProviderM05D27di98, 
                        na._rootM05D27di._singletonWebView2InstallerM05D27di93, 
                        na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, 
                        na._rootM05D27di._singletonILoggerM05D27di58);
                    na._rootM05D27di._singletonExternalPackageInstallerM05D27di97 = implementation;
                }
            }

            /// <summary>
            /// Builds the package update manager from nine dependencies: time provider, app info
            /// provider, update downloader, update stager, update repository, updater logger,
            /// telemetry, package dependencies provider and external package installation manager.
            /// The downloader, stager, dependencies provider and installation manager are each
            /// stored on the root before the constructor reads them.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildPackageUpdateManager()
            {
                if (na._rootM05D27di._singletonPackageUpdateManagerM05D27di92 == null)
                {
                    // TimeProvider.System is the .NET system clock; keeping it in the shared field
                    // means the shutdown guard and staged-update handler receive this same
                    // provider.
                    if (na._rootM05D27di._singletonTimeProviderM05D27di108 == null)
                        na._rootM05D27di._singletonTimeProviderM05D27di108 = System.TimeProvider.System;
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    // BuildUpdateDownloader reaches deep into the graph, through the URI provider
                    // and install-data registries, so the first call to this method may create
                    // many singletons.
                    BuildUpdateDownloader();
                    if (na._rootM05D27di._singletonUpdateStagerM05D27di91 == null)
                    {
                        BuildPackageUpdaterLogger();
                        BuildTelemetry();
                        na._rootM05D27di._singletonUpdateStagerM05D27di91 = new QuareFen.PackageUpdater.Service.UpdateStager(na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54);
                    }
                    if (na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 == null)
                        na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 = new QuareFen.Windows.Packages.PackageUpdateRepository();
                    // The logger and telemetry are ensured outside the nested blocks as well,
                    // because those blocks are skipped when the stager and dependencies provider
                    // already exist, yet the manager constructor still needs both.
                    BuildPackageUpdaterLogger();
                    BuildTelemetry();
                    // The package dependencies provider delegates to the AppInstaller dependencies
                    // provider, so that provider is built just before it and its field is set when
                    // passed in.
                    if (na._rootM05D27di._singletonPackageDependenciesProviderM05D27di99 == null)
                    {
                        BuildILogger();
                        BuildTelemetry();
                        BuildAppInstallerDependenciesProvider();
                        na._rootM05D27di._singletonPackageDependenciesProviderM05D27di99 = new QuareFen.PackageUpdater.Service.PackageDependenciesProvider(
                            na._rootM05D27di._singletonILoggerM05D27di58, 
                            na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, 
                            na._rootM05D27di._singletonAppInstallerDependenciesProviderM05D27di100);
                    }
                    // The installation manager combines the detector and installer built by the
                    // two calls inside this block; those calls run only when the manager itself is
                    // missing.
                    if (na._rootM05D27di._singletonExternalPackageInstallationManagerM05D27di96 == null)
                    {
                        BuildExternalPackageInstallationDetector();
                        BuildExternalPackageInstaller();
                        BuildTelemetry();
                        BuildILogger();
                        na._rootM05D27di._singletonExternalPackageInstallationManagerM05D27di96 = new QuareFen.Windows.Packages.ExternalPackageInstallationManager(
                            na._rootM05D27di._singletonExternalPackageInstallationDetectorM05D27di95, 
                            na._rootM05D27di._singletonExternalPackageInstallerM05D27di97, 
                            na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, 
                            na._rootM05D27di._singletonILoggerM05D27di58);
                    }
                    // Every field passed here was set either earlier in this call or by an earlier
                    // call to one of the builders.
                    var implementation = new QuareFen.PackageUpdater.Service.PackageUpdateManager(
                        na._rootM05D27di._singletonTimeProviderM05D27di108, 
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200, 
                        na._rootM05D27di._singletonUpdateDownloaderM05D27di90, 
                        na._rootM05D27di._singletonUpdateStagerM05D27di91, 
                        na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, 
                        na._rootM05D27di._singletonPackageDependenciesProviderM05D27di99, 
                        na._rootM05D27di._singletonExternalPackageInstallationManagerM05D27di96);
                    na._rootM05D27di._singletonPackageUpdateManagerM05D27di92 = implementation;
                }
            }

            /// <summary>
            /// Creates the process registry through the factory, caches it and records it for
            /// disposal.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildProcessRegistry()
            {
                if (na._rootM05D27di._singletonIProcessRegistryM05D27di52 == null)
                {
                    if (na._rootM05D27di._singletonProcessRegistryFactoryM05D27di51 == null)
                        na._rootM05D27di._singletonProcessRegistryFactoryM05D27di51 = new QuareFen.Windows.Diagnostics.ProcessRegistryFactory();
                    QuareFen.Windows.Diagnostics.IProcessRegistryFactory factory = na._rootM05D27di._singletonProcessRegistryFactoryM05D27di51;
                    // The registry is created for the process identification of
                    // ProcessType.PackageUpdaterService, a fixed process type rather than one
                    // supplied by a caller.
                    var process = factory.CreateProcessRegistry(QuareFen.Windows.Diagnostics.ProcessIdentificationFactory.CreateProcessIdentification(QuareFen.Windows.Diagnostics.ProcessType.PackageUpdaterService));
                    na._rootM05D27di._singletonIProcessRegistryM05D27di52 = process;
                    // The post-increment stores the registry at the current index and then
                    // advances the counter. With an index of 3, the registry lands in slot 3 and
                    // the next disposable goes to slot 4. This runs only on first creation,
                    // because the null guard stops the same object from being recorded twice.
                    na._rootM05D27di._disposablesM05D27di[na._rootM05D27di._disposeIndexM05D27di++] = process;
                }
            }

            /// <summary>
            /// Builds the package container shutdown guard from the time provider, updater logger
            /// and a CriticalProcesses object backed by the process registry.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildPackageContainerShutdownGuard()
            {
                if (na._rootM05D27di._singletonPackageContainerShutdownGuardM05D27di111 == null)
                {
                    if (na._rootM05D27di._singletonTimeProviderM05D27di108 == null)
                        na._rootM05D27di._singletonTimeProviderM05D27di108 = System.TimeProvider.System;
                    BuildPackageUpdaterLogger();
                    // CriticalProcesses takes only the process registry, so BuildProcessRegistry
                    // runs inside this block; if CriticalProcesses already exists, this method
                    // does not call BuildProcessRegistry.
                    if (na._rootM05D27di._singletonCriticalProcessesM05D27di74 == null)
                    {
                        BuildProcessRegistry();
                        na._rootM05D27di._singletonCriticalProcessesM05D27di74 = new QuareFen.Windows.Packages.CriticalProcesses(na._rootM05D27di._singletonIProcessRegistryM05D27di52);
                    }
                    var implementation = new QuareFen.PackageUpdater.Service.PackageContainerShutdownGuard(
                        na._rootM05D27di._singletonTimeProviderM05D27di108, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonCriticalProcessesM05D27di74);
                    na._rootM05D27di._singletonPackageContainerShutdownGuardM05D27di111 = implementation;
                }
            }

            /// <summary>
            /// Builds the package update registrar from the updater logger, app info provider and
            /// telemetry, each ensured just before the constructor.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildPackageUpdateRegistrar()
            {
                if (na._rootM05D27di._singletonPackageUpdateRegistrarM05D27di89 == null)
                {
                    BuildPackageUpdaterLogger();
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    BuildTelemetry();
                    var implementation = new QuareFen.PackageUpdater.Service.PackageUpdateRegistrar(na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, na._rootM05D27di._singletonAppInfoProviderM05D27di200, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54);
                    na._rootM05D27di._singletonPackageUpdateRegistrarM05D27di89 = implementation;
                }
            }

            /// <summary>
            /// Builds the handler for registering a staged update from the time provider, shutdown
            /// guard, recovery-and-restart helper, registrar, updater logger, update manager and
            /// app close notifier. Because it calls BuildPackageContainerShutdownGuard and
            /// BuildPackageUpdateManager, its first use can construct most of the graph in this
            /// file, including the process registry and the downloader chain.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildRegisterStagedUpdateStateHandler()
            {
                if (na._rootM05D27di._singletonRegisterStagedUpdateStateHandlerM05D27di105 == null)
                {
                    if (na._rootM05D27di._singletonTimeProviderM05D27di108 == null)
                        na._rootM05D27di._singletonTimeProviderM05D27di108 = System.TimeProvider.System;
                    BuildPackageContainerShutdownGuard();
                    // ApplicationRecoveryAndRestart is created without arguments on first use.
                    if (na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80 == null)
                        na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80 = new QuareFen.Windows.ApplicationRecoveryAndRestart();
                    BuildPackageUpdateRegistrar();
                    BuildPackageUpdaterLogger();
                    BuildPackageUpdateManager();
                    // The SynchronizerAppCloseNotifier takes only the updater logger; its own null
                    // check means repeated calls keep the first notifier.
                    if (na._rootM05D27di._singletonSynchronizerAppCloseNotifierM05D27di196 == null)
                    {
                        BuildPackageUpdaterLogger();
                        na._rootM05D27di._singletonSynchronizerAppCloseNotifierM05D27di196 = new SynchronizerAppCloseNotifier(na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88);
                    }
                    // The time provider passed here is the same object the shutdown guard
                    // received, because both read the one shared field.
                    var implementation = new QuareFen.PackageUpdater.Service.RegisterStagedUpdateStateHandler(
                        na._rootM05D27di._singletonTimeProviderM05D27di108, 
                        na._rootM05D27di._singletonPackageContainerShutdownGuardM05D27di111, 
                        na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80, 
                        na._rootM05D27di._singletonPackageUpdateRegistrarM05D27di89, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonPackageUpdateManagerM05D27di92, 
                        na._rootM05D27di._singletonSynchronizerAppCloseNotifierM05D27di196);
                    na._rootM05D27di._singletonRegisterStagedUpdateStateHandlerM05D27di105 = implementation;
                }
            }

            /// <summary>
            /// Builds the notifications sender from the service host configuration, updater logger
            /// and app info provider. BuildFinalizePreviousPackageUpdateStateHandler calls it
            /// before reading its field.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildNotificationsSender()
            {
                if (na._rootM05D27di._singletonNotificationsSenderM05D27di87 == null)
                {
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    BuildPackageUpdaterLogger();
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    var implementation = new QuareFen.PackageUpdater.Service.NotificationsSender(
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200);
                    na._rootM05D27di._singletonNotificationsSenderM05D27di87 = implementation;
                }
            }

            /// <summary>
            /// Builds the app launcher. Its only dependency is the service host configuration,
            /// which is created here together with its deployment context when no other method has
            /// made it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildAppLauncher()
            {
                if (na._rootM05D27di._singletonAppLauncherM05D27di110 == null)
                {
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    var implementation = new QuareFen.PackageUpdater.Service.AppLauncher(na._rootM05D27di._singletonServiceHostConfigurationM05D27di197);
                    na._rootM05D27di._singletonAppLauncherM05D27di110 = implementation;
                }
            }

            /// <summary>
            /// Builds the handler that finalizes a previous package update from the URI provider,
            /// update repository, AppInstaller downloader, notifications sender, updater logger,
            /// app info provider, service host configuration, app launcher and local app settings.
            /// The repository, downloader and URI provider are shared with the update manager path,
            /// so whichever path is built first creates them and the other reuses them.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildFinalizePreviousPackageUpdateStateHandler()
            {
                if (na._rootM05D27di._singletonFinalizePreviousPackageUpdateStateHandlerM05D27di104 == null)
                {
                    BuildUpdateUriProvider();
                    // The repository is created without arguments, and the shared field means this
                    // handler and the update manager receive the same repository object.
                    if (na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 == null)
                        na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 = new QuareFen.Windows.Packages.PackageUpdateRepository();
                    if (na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 == null)
                        na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 = new QuareFen.Windows.Packages.AppInstallerDownloader("QuareFen-PackageUpdater/1.0");
                    BuildNotificationsSender();
                    BuildPackageUpdaterLogger();
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 == null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    // The service host configuration is set by this point, so BuildAppLauncher
                    // reuses it instead of creating its own.
                    BuildAppLauncher();
                    // LocalAppSettings is a parameterless object created here on first use.
                    if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 == null)
                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new QuareFen.Windows.LocalAppSettings();
                    var implementation = new QuareFen.PackageUpdater.Service.FinalizePreviousPackageUpdateStateHandler(
                        na._rootM05D27di._singletonUpdateUriProviderM05D27di75, 
                        na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86, 
                        na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109, 
                        na._rootM05D27di._singletonNotificationsSenderM05D27di87, 
                        na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, 
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200, 
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197, 
                        na._rootM05D27di._singletonAppLauncherM05D27di110, 
                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158);
                    na._rootM05D27di._singletonFinalizePreviousPackageUpdateStateHandlerM05D27di104 = implementation;
                }
            }

            /// <summary>
            /// Builds the provider of the update-check interval from the service host configuration
            /// and the test configuration, both held in shared fields.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void BuildCheckForPackageUpdateIntervalProvider()
            {
                if (na._rootM05D27di._singletonCheckForPackageUpdateIntervalProviderM05D27di77 == null)
                {
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    // This is the same test configuration block as in BuildUpdateUriProvider.
                    // Whichever method runs first creates it over the reloading XDocument
                    // provider, so the interval provider and the URI provider see one
                    // configuration object.
                    if (na._rootM05D27di._singletonTestConfigurationM05D27di71 == null)
                    {
                        BuildReloadingXDocumentProvider();
                        QuareFen.Configuration.IXDocumentProvider documentProvider = na._rootM05D27di._singletonReloadingXDocumentProviderM05D27di70;
                        na._rootM05D27di._singletonTestConfigurationM05D27di71 = new QuareFen.Configuration.TestConfiguration(documentProvider);
                    }
                    var implementation = new QuareFen.PackageUpdater.Service.CheckForPackageUpdateIntervalProvider(na._rootM05D27di._singletonServiceHostConfigurationM05D27di197, na._rootM05D27di._singletonTestConfigurationM05D27di71);
                    na._rootM05D27di._singletonCheckForPackageUpdateIntervalProviderM05D27di77 = implementation;
                }
            }
        }
    }
}
