/*
 * Lazily builds and wires shared singletons for several host services: Windows package shortcuts,
 * background task registration, an uninstall service, application restart and the tag manager
 * downloader. Each object is stored in a field reached through na._rootM05D27di. Each Ensure
 * method checks its field and, if it is null, creates the object along with anything it depends
 * on, usually with double-checked locking on na._lockM05D27di. Every per-service logger is built
 * from the ServiceHostConfiguration's settings directory name, so each service writes its own log
 * file. The factory Ensure methods store lambdas that capture dependencies built up front, so
 * every service a factory returns shares them. An Ensure method must run before its field is read;
 * the two shortcut Create methods read root fields without ensuring them first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using QuareFen;
using QuareFen.Core.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Services.Logging;
using QuareFen.Services.MicroServices;
using QuareFen.Telemetry;
using QuareFen.TagManagerDownloader.Service;
using QuareFen.Threading;
using QuareFen.Windows;
using QuareFen.Windows.Appx;
using QuareFen.Windows.BackgroundTasks;
using QuareFen.Windows.Shortcuts;
using QuareFen.Windows.Threading;
using QuareFen.Windows.Timing;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using OfficeSuite.TagManager.GarnoVia.Serialization;

namespace Synchronizer.ServiceHost
{
    internal partial class Composition : IDisposable
    {
        private sealed partial class ae
        {
            /// <summary>
            /// Builds a new WindowsShortcut from the caller's definition, desktop and taskbar file
            /// lists and package info, plus four root singletons: the logger, the registry service,
            /// the path provider and the file service. It runs no Ensure method, so whatever those
            /// fields hold at call time is passed on as it is. The logger is also copied into
            /// overILoggerM05D27di0 before the constructor runs.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal IWindowsShortcut CreateWindowsShortcut(WindowsShortcutDefinition shortcutDefinition, IReadOnlyList<ShortcutFileInfo> desktopShortcutFileInfos, IReadOnlyList<ShortcutFileInfo> taskbarShortcutFileInfos, IRegistryPackageInfo registryPackageInfo, IDesktopShortcutPackageInfo desktopShortcutPackageInfo)
            {
                ILogger logger = na._rootM05D27di._singletonILoggerM05D27di61;
                overILoggerM05D27di0 = logger;
                IWindowsShortcutRegistryService windowsShortcutRegistryService = na._rootM05D27di._singletonWindowsShortcutRegistryServiceM05D27di139;
                IShortcutPathProvider shortcutPathProvider = na._rootM05D27di._singletonShortcutPathProviderM05D27di137;
                IShortcutFileService shortcutFileService = na._rootM05D27di._singletonShortcutFileServiceM05D27di140;
                return new WindowsShortcut(shortcutDefinition, desktopShortcutFileInfos, taskbarShortcutFileInfos, logger, registryPackageInfo, desktopShortcutPackageInfo, windowsShortcutRegistryService, shortcutPathProvider, shortcutFileService);
            }

            /// <summary>
            /// Builds the shortcut manager for one package. The two Func singletons turn the
            /// package into its desktop-shortcut and registry package info, so those two objects
            /// are made on every call, while every other dependency is a shared root singleton.
            /// Like CreateWindowsShortcut, it ensures none of the fields it reads.
            /// </summary>
            internal IWindowsPackageShortcuts CreateWindowsPackageShortcuts(MSPackage package)
            {
                ILogger logger = na._rootM05D27di._singletonILoggerM05D27di61;
                overILoggerM05D27di0 = logger;
                ITelemetry telemetry = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                Func<MSPackage, IDesktopShortcutPackageInfo> desktopShortcutPackageInfoFactory = na._rootM05D27di._singletonFuncM05D27di132;
                Func<MSPackage, IRegistryPackageInfo> registryPackageInfoFactory = na._rootM05D27di._singletonFuncM05D27di131;
                IPackageDesktopShortcutsRegistry packageDesktopShortcutsRegistry = na._rootM05D27di._singletonPackageDesktopShortcutsRegistryM05D27di133;
                IShortcutDefinitionsProvider shortcutDefinitionsProvider = na._rootM05D27di._singletonShortcutDefinitionsProviderM05D27di136;
                IShortcutPathProvider shortcutPathProvider = na._rootM05D27di._singletonShortcutPathProviderM05D27di137;
                IShortcutFileInfoProvider shortcutFileInfoProvider = na._rootM05D27di._singletonShortcutFileInfoProviderM05D27di138;
                IWindowsShortcutRegistryService windowsShortcutRegistryService = na._rootM05D27di._singletonWindowsShortcutRegistryServiceM05D27di139;
                // The shortcut factory is passed on as a delegate without being invoked, so
                // WindowsPackageShortcuts decides when individual shortcuts are created.
                Func<WindowsShortcutDefinition, IReadOnlyList<ShortcutFileInfo>, IReadOnlyList<ShortcutFileInfo>, IRegistryPackageInfo, IDesktopShortcutPackageInfo, IWindowsShortcut> windowsShortcutFactory = na._rootM05D27di._singletonFuncM05D27di135;
                IWindowsVersionDetector windowsVersionDetector = na._rootM05D27di._singletonWindowsVersionDetectorM05D27di141;
                // Both package-info factories are invoked here, once each, before the constructor
                // runs; an exception from either one stops construction.
                return new WindowsPackageShortcuts(logger, telemetry, desktopShortcutPackageInfoFactory(package), registryPackageInfoFactory(package), packageDesktopShortcutsRegistry, shortcutDefinitionsProvider, shortcutPathProvider, shortcutFileInfoProvider, windowsShortcutRegistryService, windowsShortcutFactory, windowsVersionDetector);
            }

            /// <summary>
            /// Creates, once, the logger at _singletonILoggerM05D27di61, which both shortcut Create
            /// methods read. It writes to its own file in the product's logs directory.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureWindowsPackageShortcutsLogger()
            {
                // Fast path: once the logger exists, no lock is taken.
                if (na._rootM05D27di._singletonILoggerM05D27di61 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        // Checked again under the lock because another thread may have created the
                        // logger between the first check and taking the lock; without this check a
                        // second logger could replace the first.
                        if (na._rootM05D27di._singletonILoggerM05D27di61 == null)
                        {
                            // ServiceHostConfiguration
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                            {
                                // DeploymentContext
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                                {
                                    // The configuration is built from the deployment context, so
                                    // the context is created first if it is missing. Both objects
                                    // are shared with every other method here that reads them.
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                                }

                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            nr();
                            // The logs directory comes from MSEnvironment.GetLogsDirectory given
                            // the value under Product:SettingsDirectoryName, and Path.Combine
                            // appends the file name. For a logs directory L, the file is L joined
                            // with windows-package-shortcuts-service.log.txt.
                            IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            IServiceLoggerFactory serviceLoggerFactory = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            // Windows package shortcut service has its own logs and cannot use the same file as Service Host
                            string logsFilePath = Path.Combine(MSEnvironment.GetLogsDirectory(configuration["Product:SettingsDirectoryName"]), "windows-package-shortcuts-service.log.txt");
                            // The field is assigned only after CreateLogger returns, so if it
                            // throws the field stays null and a later call tries again.
                            na._rootM05D27di._singletonILoggerM05D27di61 = serviceLoggerFactory.CreateLogger(logsFilePath);
                        }
                    }
                }
            }

            /// <summary>
            /// Same double-checked pattern for _singletonILoggerM05D27di65, the logger given to the
            /// registration service and managers built below. It writes to
            /// background-task-registration-service.log.txt in the same logs directory.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureBackgroundTaskRegistrationLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di65 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonILoggerM05D27di65 == null)
                        {
                            // ServiceHostConfiguration
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                            {
                                // DeploymentContext
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                                {
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                                }

                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            nr();
                            IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            IServiceLoggerFactory serviceLoggerFactory = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            // BackgroundTaskRegistrationService has its own log file and cannot use the same file as Service Host
                            string logsFilePath = Path.Combine(MSEnvironment.GetLogsDirectory(configuration["Product:SettingsDirectoryName"]), "background-task-registration-service.log.txt");
                            na._rootM05D27di._singletonILoggerM05D27di65 = serviceLoggerFactory.CreateLogger(logsFilePath);
                        }
                    }
                }
            }

            /// <summary>
            /// Creates the shared EnvironmentContext under the lock. ou() runs first, and
            /// _singletonTestConfigurationM05D27di71 is read right after it. Both background task
            /// definition lists and the tag manager configuration provider take this context.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureEnvironmentContext()
            {
                if (na._rootM05D27di._singletonEnvironmentContextM05D27di73 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonEnvironmentContextM05D27di73 == null)
                        {
                            // TestConfiguration
                            ou();
                            na._rootM05D27di._singletonEnvironmentContextM05D27di73 = new EnvironmentContext(na._rootM05D27di._singletonTestConfigurationM05D27di71);
                        }
                    }
                }
            }

            /// <summary>
            /// Stores CreateBackgroundTaskRegistrationService as a delegate in
            /// _singletonFuncM05D27di144. Nothing is built until that delegate is invoked, and each
            /// invocation builds a new service.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureBackgroundTaskRegistrationServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di144 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonFuncM05D27di144 == null)
                        {
                            // A method group bound to this instance, so later invocations use this
                            // object's cached ng, nh, ni and nj delegates.
                            na._rootM05D27di._singletonFuncM05D27di144 = CreateBackgroundTaskRegistrationService;
                        }
                    }
                }
            }

            /// <summary>
            /// Builds the service returned by the factory delegate. The first
            /// BackgroundTaskRegistrationService, made from _singletonILoggerM05D27di58 with ng and
            /// nh, is not kept. The returned one uses the dedicated background-task logger with ni
            /// and nj.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal BackgroundTaskRegistrationService CreateBackgroundTaskRegistrationService()
            {
                ns();
                // Each delegate field is filled on first use and reused after that. These checks
                // take no lock, so concurrent first calls may each assign an equivalent delegate.
                if (ng == null)
                {
                    ng = CreateInitialBackgroundTaskRegistrationManager;
                }

                if (nh == null)
                {
                    nh = CreateInitialBackgroundTaskDefinitions;
                }

                new BackgroundTaskRegistrationService(na._rootM05D27di._singletonILoggerM05D27di58, ng, nh);

                // The logger for the returned service is ensured here, after the first
                // construction.
                EnsureBackgroundTaskRegistrationLogger();
                ILogger logger = na._rootM05D27di._singletonILoggerM05D27di65;
                if (ni == null)
                {
                    ni = CreateBackgroundTaskRegistrationManager;
                }

                if (nj == null)
                {
                    nj = CreateBackgroundTaskDefinitions;
                }

                // The manager and the definitions are passed as delegates, so
                // BackgroundTaskRegistrationService decides when they are built.
                return new BackgroundTaskRegistrationService(logger, ni, nj);
            }

            /// <summary>
            /// Returns a new manager on each call, built from the background-task logger and the
            /// telemetry singleton. nu() runs before _singletonSentryIOTelemetryM05D27di54 is read.
            /// The body matches CreateBackgroundTaskRegistrationManager.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal BackgroundTaskRegistrationManager CreateInitialBackgroundTaskRegistrationManager()
            {
                EnsureBackgroundTaskRegistrationLogger();
                ILogger logger = na._rootM05D27di._singletonILoggerM05D27di65;
                // SentryIOTelemetry
                nu();
                ITelemetry telemetry = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                return new BackgroundTaskRegistrationManager(logger, telemetry);
            }

            /// <summary>
            /// Returns a new read-only list holding exactly one
            /// DisasterRecoveryBackgroundTaskDefinition bound to the shared EnvironmentContext. The
            /// context is ensured first so its field is set before it is read. ReadOnlyCollection
            /// wraps the array, so callers cannot add or remove entries.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal IEnumerable<BackgroundTaskDefinition> CreateInitialBackgroundTaskDefinitions()
            {
                EnsureEnvironmentContext();
                return new ReadOnlyCollection<BackgroundTaskDefinition>(
                    new BackgroundTaskDefinition[]
                    {
                        new DisasterRecoveryBackgroundTaskDefinition(na._rootM05D27di._singletonEnvironmentContextM05D27di73),
                    });
            }

            /// <summary>
            /// Same body as the initial manager method; this is the delegate cached in ni and given
            /// to the returned registration service.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal BackgroundTaskRegistrationManager CreateBackgroundTaskRegistrationManager()
            {
                EnsureBackgroundTaskRegistrationLogger();
                ILogger logger = na._rootM05D27di._singletonILoggerM05D27di65;
                // SentryIOTelemetry
                nu();
                ITelemetry telemetry = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                return new BackgroundTaskRegistrationManager(logger, telemetry);
            }

            /// <summary>
            /// Same list as the initial definitions; this is the delegate cached in nj. Each call
            /// builds a new definition object.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal IEnumerable<BackgroundTaskDefinition> CreateBackgroundTaskDefinitions()
            {
                EnsureEnvironmentContext();
                return new ReadOnlyCollection<BackgroundTaskDefinition>(
                    new BackgroundTaskDefinition[]
                    {
                        new DisasterRecoveryBackgroundTaskDefinition(na._rootM05D27di._singletonEnvironmentContextM05D27di73),
                    });
            }

            /// <summary>
            /// Same double-checked pattern for _singletonILoggerM05D27di62, writing to
            /// appcenter-uninstall-service.log.txt. The uninstall factory calls it while already
            /// holding na._lockM05D27di. The nested lock does not block, because C# lock on the
            /// same object is re-entrant for the owning thread.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureAppCenterUninstallLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di62 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonILoggerM05D27di62 == null)
                        {
                            // ServiceHostConfiguration
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                            {
                                // DeploymentContext
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                                {
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                                }

                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            nr();
                            IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            IServiceLoggerFactory serviceLoggerFactory = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            string logsFilePath = Path.Combine(MSEnvironment.GetLogsDirectory(configuration["Product:SettingsDirectoryName"]), "appcenter-uninstall-service.log.txt");
                            na._rootM05D27di._singletonILoggerM05D27di62 = serviceLoggerFactory.CreateLogger(logsFilePath);
                        }
                    }
                }
            }

            /// <summary>
            /// Stores a factory at _singletonFuncM05D27di154; each invocation creates a new
            /// AppCenterUninstallService.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureAppCenterUninstallServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di154 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonFuncM05D27di154 == null)
                        {
                            EnsureAppCenterUninstallLogger();
                            // The logger is read once here and captured by the lambda, so every
                            // service the factory creates shares this instance and never re-reads
                            // the root field.
                            ILogger logger = na._rootM05D27di._singletonILoggerM05D27di62;
                            na._rootM05D27di._singletonFuncM05D27di154 = () =>
                            {
                                return new AppCenterUninstallService(logger);
                            };
                        }
                    }
                }
            }

            /// <summary>
            /// Same pattern for _singletonILoggerM05D27di63, writing to
            /// application-restart-service.log.txt.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureApplicationRestartLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di63 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonILoggerM05D27di63 == null)
                        {
                            // ServiceHostConfiguration
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                            {
                                // DeploymentContext
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                                {
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                                }

                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            nr();
                            IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            IServiceLoggerFactory serviceLoggerFactory = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            string logsFilePath = Path.Combine(MSEnvironment.GetLogsDirectory(configuration["Product:SettingsDirectoryName"]), "application-restart-service.log.txt");
                            na._rootM05D27di._singletonILoggerM05D27di63 = serviceLoggerFactory.CreateLogger(logsFilePath);
                        }
                    }
                }
            }

            /// <summary>
            /// Factory for ApplicationRestartService. Its logger and the LocalAppSettings singleton
            /// are resolved now and captured, so every service the factory creates shares both.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureApplicationRestartServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di160 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonFuncM05D27di160 == null)
                        {
                            EnsureApplicationRestartLogger();
                            ILogger logger = na._rootM05D27di._singletonILoggerM05D27di63;

                            // LocalAppSettings
                            if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 == null)
                            {
                                // This lock is on the object the thread already holds, so re-entry
                                // succeeds at once; the inner null check still keeps
                                // LocalAppSettings to a single instance.
                                lock (na._lockM05D27di)
                                {
                                    if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 == null)
                                    {
                                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new LocalAppSettings();
                                    }
                                }
                            }

                            ILocalAppSettings localAppSettings = na._rootM05D27di._singletonLocalAppSettingsM05D27di158;
                            na._rootM05D27di._singletonFuncM05D27di160 = () =>
                            {
                                return new ApplicationRestartService(logger, localAppSettings);
                            };
                        }
                    }
                }
            }

            /// <summary>
            /// Builds the tag manager DownloaderConfiguration once. Unlike the logger methods it
            /// takes no lock itself; in this code it runs only from EnsureTagManagerDownloadTask,
            /// which holds na._lockM05D27di at that point.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureDownloaderConfiguration()
            {
                if (na._rootM05D27di._singletonDownloaderConfigurationM05D27di172 == null)
                {
                    // ServiceHostConfiguration
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        // DeploymentContext
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                        {
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                        }

                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }

                    // TagManagerAppConfigurationProvider
                    if (na._rootM05D27di._singletonTagManagerAppConfigurationProviderM05D27di171 == null)
                    {
                        // The provider needs both the environment context and the test
                        // configuration, so both are made ready before its constructor reads them.
                        EnsureEnvironmentContext();
                        ou();
                        na._rootM05D27di._singletonTagManagerAppConfigurationProviderM05D27di171 = new TagManagerAppConfigurationProvider(na._rootM05D27di._singletonEnvironmentContextM05D27di73, na._rootM05D27di._singletonTestConfigurationM05D27di71);
                    }

                    IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                    ITagManagerAppConfigurationProvider tagManagerAppConfigurationProvider = na._rootM05D27di._singletonTagManagerAppConfigurationProviderM05D27di171;
                    // The URL and the sync interval in minutes come from the provider, and the
                    // container id comes from TagManagerSettings:ContainerId. The four paths share
                    // one tag manager directory derived from Product:SettingsDirectoryName: for a
                    // directory T they are T joined with TagManager.json, TagManager.tmp,
                    // TagManager.zip and .lock. They are all strings, so swapping two of them
                    // would still compile; the order must match the constructor.
                    na._rootM05D27di._singletonDownloaderConfigurationM05D27di172 = new DownloaderConfiguration(
                        tagManagerAppConfigurationProvider.GetTagManagerUrl(),
                        configuration["TagManagerSettings:ContainerId"],
                        Path.Combine(MSEnvironment.GetTagManagerDirectory(configuration["Product:SettingsDirectoryName"]), "TagManager.json"),
                        Path.Combine(MSEnvironment.GetTagManagerDirectory(configuration["Product:SettingsDirectoryName"]), "TagManager.tmp"),
                        Path.Combine(MSEnvironment.GetTagManagerDirectory(configuration["Product:SettingsDirectoryName"]), "TagManager.zip"),
                        tagManagerAppConfigurationProvider.GetSyncTagManagerInMinutes(),
                        Path.Combine(MSEnvironment.GetTagManagerDirectory(configuration["Product:SettingsDirectoryName"]), ".lock"));
                }
            }

            /// <summary>
            /// Creates the downloader logger at _singletonILoggerM05D27di64 without a lock of its
            /// own. Its callers here, EnsureTagManagerDownloadTask and
            /// EnsureTagManagerDownloaderServiceFactory, call it while holding na._lockM05D27di.
            /// Once the field is set, later calls only re-check it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureTagManagerDownloaderLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di64 == null)
                {
                    // ServiceHostConfiguration
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        // DeploymentContext
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                        {
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                        }

                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }

                    nr();
                    IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                    IServiceLoggerFactory serviceLoggerFactory = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                    // Tag manager downloader service has its own logs and cannot use the same file as Service Host
                    string logsFilePath = Path.Combine(MSEnvironment.GetLogsDirectory(configuration["Product:SettingsDirectoryName"]), "tag-manager-downloader-service.log.txt");
                    na._rootM05D27di._singletonILoggerM05D27di64 = serviceLoggerFactory.CreateLogger(logsFilePath);
                }
            }

            /// <summary>
            /// Creates the SharedSettingsRepository over shared-settings.dat in the product
            /// directory, again without its own lock. Here it is called only from
            /// EnsureTagManagerDownloadTask under the lock.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureSharedSettingsRepository()
            {
                if (na._rootM05D27di._singletonSharedSettingsRepositoryM05D27di53 == null)
                {
                    // ServiceHostConfiguration
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 == null)
                    {
                        // DeploymentContext
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 == null)
                        {
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new DeploymentContext();
                        }

                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }

                    // IProcessRegistry
                    oi();
                    IReadOnlyConfiguration configuration = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                    IProcessRegistry processRegistry = na._rootM05D27di._singletonIProcessRegistryM05D27di52;
                    var sharedSettingsPath = Path.Combine(MSEnvironment.GetProductDirectory(configuration["Product:SettingsDirectoryName"]), "shared-settings.dat");
                    // The repository gets a factory rather than a handler: each name it passes
                    // yields a new CrossProcessEventHandler that shares the process registry
                    // captured here, which is read after oi() runs.
                    na._rootM05D27di._singletonSharedSettingsRepositoryM05D27di53 = new SharedSettingsRepository(sharedSettingsPath, (string name) => new CrossProcessEventHandler(name, processRegistry));
                    // The repository is stored in the root's disposables at the next free index,
                    // and the index is then advanced, so the root can dispose it. The surrounding
                    // null check keeps it from being added twice, and the collection needs room
                    // for this entry.
                    na._rootM05D27di._disposablesM05D27di[na._rootM05D27di._disposeIndexM05D27di++] = na._rootM05D27di._singletonSharedSettingsRepositoryM05D27di53;
                }
            }

            /// <summary>
            /// Assembles the singleton TagManagerDownloadTask under the lock from its
            /// configuration, the downloader logger, telemetry, settings storage over the shared
            /// repository, a JSON loader with fallback and a tag manager logger adapter. Each part
            /// is created only if its field is still null.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureTagManagerDownloadTask()
            {
                if (na._rootM05D27di._singletonTagManagerDownloadTaskM05D27di174 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonTagManagerDownloadTaskM05D27di174 == null)
                        {
                            EnsureDownloaderConfiguration();
                            EnsureTagManagerDownloaderLogger();
                            // SentryIOTelemetry
                            nu();

                            // TagManagerSettingsStorage
                            if (na._rootM05D27di._singletonTagManagerSettingsStorageM05D27di169 == null)
                            {
                                // The storage wraps the shared settings repository, so the
                                // repository is ensured first.
                                EnsureSharedSettingsRepository();
                                na._rootM05D27di._singletonTagManagerSettingsStorageM05D27di169 = new TagManagerSettingsStorage(na._rootM05D27di._singletonSharedSettingsRepositoryM05D27di53);
                            }

                            // TagManagerJsonLoaderWithFallback
                            if (na._rootM05D27di._singletonTagManagerJsonLoaderWithFallbackM05D27di170 == null)
                            {
                                na._rootM05D27di._singletonTagManagerJsonLoaderWithFallbackM05D27di170 = new TagManagerJsonLoaderWithFallback();
                            }

                            // ServiceTagManagerLogger
                            if (na._rootM05D27di._singletonServiceTagManagerLoggerM05D27di168 == null)
                            {
                                // The adapter is given the same logger instance that the task
                                // itself receives below.
                                EnsureTagManagerDownloaderLogger();
                                ILogger tagManagerLogger = na._rootM05D27di._singletonILoggerM05D27di64;
                                na._rootM05D27di._singletonServiceTagManagerLoggerM05D27di168 = new ServiceTagManagerLogger(tagManagerLogger);
                            }

                            DownloaderConfiguration downloaderConfiguration = na._rootM05D27di._singletonDownloaderConfigurationM05D27di172;
                            ILogger logger = na._rootM05D27di._singletonILoggerM05D27di64;
                            ITelemetry telemetry = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                            ITagManagerSettingsStorage tagManagerSettingsStorage = na._rootM05D27di._singletonTagManagerSettingsStorageM05D27di169;
                            ITagManagerLoader tagManagerLoader = na._rootM05D27di._singletonTagManagerJsonLoaderWithFallbackM05D27di170;
                            ITagManagerLogger serviceTagManagerLogger = na._rootM05D27di._singletonServiceTagManagerLoggerM05D27di168;
                            // The file downloader is not stored in any field. It is made here, and
                            // because this block runs only while the task field is null, normally
                            // just once. It shares the configuration object with the task.
                            var tagManagerFileDownloader = new TagManagerFileDownloader(na._rootM05D27di._singletonDownloaderConfigurationM05D27di172, serviceTagManagerLogger);
                            // Assigned last, after every part exists. If any step above throws,
                            // the field stays null and the next call starts over, reusing whatever
                            // singletons were already created.
                            na._rootM05D27di._singletonTagManagerDownloadTaskM05D27di174 = new TagManagerDownloadTask(downloaderConfiguration, logger, telemetry, tagManagerSettingsStorage, tagManagerLoader, tagManagerFileDownloader);
                        }
                    }
                }
            }

            /// <summary>
            /// Stores a factory for TagManagerDownloaderService at _singletonFuncM05D27di164. The
            /// timer service is built once, here, and captured, so every service the factory
            /// returns uses the same TimerTaskService and the same TagManagerDownloadTask.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureTagManagerDownloaderServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di164 == null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonFuncM05D27di164 == null)
                        {
                            EnsureTagManagerDownloadTask();
                            TagManagerDownloadTask tagManagerDownloadTask = na._rootM05D27di._singletonTagManagerDownloadTaskM05D27di174;

                            // TimeProvider
                            if (na._rootM05D27di._singletonTimeProviderM05D27di108 == null)
                            {
                                lock (na._lockM05D27di)
                                {
                                    if (na._rootM05D27di._singletonTimeProviderM05D27di108 == null)
                                    {
                                        // System.TimeProvider.System is the .NET system clock;
                                        // keeping it in a root field means every consumer shares
                                        // one provider instance.
                                        na._rootM05D27di._singletonTimeProviderM05D27di108 = System.TimeProvider.System;
                                    }
                                }
                            }

                            System.TimeProvider timeProvider = na._rootM05D27di._singletonTimeProviderM05D27di108;
                            EnsureTagManagerDownloaderLogger();
                            ILogger logger = na._rootM05D27di._singletonILoggerM05D27di64;
                            // SentryIOTelemetry
                            nu();
                            ITelemetry telemetry = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                            // Built outside the lambda, so only one instance exists for all
                            // services the factory creates.
                            var timerTaskService = new TimerTaskService<TagManagerDownloadTask>(tagManagerDownloadTask, timeProvider, logger, telemetry);
                            na._rootM05D27di._singletonFuncM05D27di164 = () =>
                            {
                                // Each invocation returns a new service object, but its logger and
                                // timer service are the instances captured above.
                                return new TagManagerDownloaderService(logger, timerTaskService);
                            };
                        }
                    }
                }
            }
        }
    }
}
