/*
 * Lazily builds and caches a group of singletons in fields on na._rootM05D27di. Each Request_
 * method creates its object only when the cached field is still null, and otherwise does nothing.
 * Before calling a constructor, a method first makes sure every argument field has been assigned,
 * either by calling another Request_ method or by an inline check-and-create. Every method except
 * the uninstall-handler one takes na._lockM05D27di and checks the field both before and after
 * acquiring it. PackageUpdateContext builds the uninstall handler while it already holds that
 * lock.
 */
using QuareFen.PackageUpdater.Service;
using QuareFen.Telemetry;
using System;
using System.Runtime.CompilerServices;
namespace Synchronizer.ServiceHost
{
    internal partial class Composition : IDisposable
    {
        private sealed partial class ae
        {
            /// <summary>
            /// Ensures the singleton UninstallDeprecatedOptionalPackagesHandler (QuareFen.PackageUpdater.Service) exists.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void Request_SingletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112()
            {
                // The outer null check is the only guard in this method and no lock is taken here.
                // When it is reached from Request_SingletonPackageUpdateContextM05D27di107, it
                // runs under that caller's lock.
                if (na._rootM05D27di._singletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112 is null)
                {
                    if (na._rootM05D27di._singletonTimeProviderM05D27di108 is null)
                    {
                        // Stores the shared TimeProvider.System instance rather than a new object,
                        // so every later consumer of this field gets that same reference.
                        na._rootM05D27di._singletonTimeProviderM05D27di108 = global::System.TimeProvider.System;
                    }
                    // These Request_ calls and the inline blocks below must all run before the
                    // constructor at the end, because that constructor reads every one of these
                    // fields. Skipping one would pass whatever the field currently holds, possibly
                    // null.
                    Request_SingletonILoggerM05D27di58();
                    Request_SingletonUpdateUriProviderM05D27di75();
                    if (na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 is null)
                    {
                        na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109 = new global::QuareFen.Windows.Packages.AppInstallerDownloader("QuareFen-PackageUpdater/1.0");
                    }
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                    {
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new global::QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                    }
                    Request_SingletonPackageContainerShutdownGuardM05D27di111();
                    if (na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 is null)
                    {
                        na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86 = new global::QuareFen.Windows.Packages.PackageUpdateRepository();
                    }
                    // DeploymentContext is created only when the configuration is missing, because
                    // here it serves only as the configuration's constructor argument. If the
                    // configuration already exists, the deployment context field is left
                    // untouched.
                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                    {
                        if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                        {
                            na._rootM05D27di._singletonDeploymentContextM05D27di56 = new global::QuareFen.Windows.DeploymentContext();
                        }
                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new global::Synchronizer.ServiceHost.ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                    }
                    Request_SingletonSentryIOTelemetryM05D27di54();
                    if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                    {
                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new global::QuareFen.Windows.LocalAppSettings();
                    }
                    // Ten arguments are passed, all read from the fields ensured above. The
                    // handler field is assigned last, so in this method it becomes non-null only
                    // after all ten have been filled.
                    na._rootM05D27di._singletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112 = new global::QuareFen.PackageUpdater.Service.UninstallDeprecatedOptionalPackagesHandler(na._rootM05D27di._singletonTimeProviderM05D27di108, na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonUpdateUriProviderM05D27di75, na._rootM05D27di._singletonAppInstallerDownloaderM05D27di109, na._rootM05D27di._singletonAppInfoProviderM05D27di200, na._rootM05D27di._singletonPackageContainerShutdownGuardM05D27di111, na._rootM05D27di._singletonPackageUpdateRepositoryM05D27di86, na._rootM05D27di._singletonServiceHostConfigurationM05D27di197, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, na._rootM05D27di._singletonLocalAppSettingsM05D27di158);
                }
            }
            /// <summary>
            /// Ensures the singleton PackageUpdateContext (QuareFen.PackageUpdater.Service) exists.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void Request_SingletonPackageUpdateContextM05D27di107()
            {
                // The first check runs without locking, so the common already-built case returns
                // at once. The second check inside the lock stops two threads that both saw null
                // from each constructing an instance.
                if (na._rootM05D27di._singletonPackageUpdateContextM05D27di107 is null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonPackageUpdateContextM05D27di107 is null)
                        {
                            // The PackageUpdateManager is requested only when this handler still
                            // has to be built, because here it is needed solely as the handler's
                            // constructor argument.
                            if (na._rootM05D27di._singletonCheckForUpdateStateHandlerM05D27di103 is null)
                            {
                                Request_SingletonPackageUpdateManagerM05D27di92();
                                na._rootM05D27di._singletonCheckForUpdateStateHandlerM05D27di103 = new global::QuareFen.PackageUpdater.Service.CheckForUpdateStateHandler(na._rootM05D27di._singletonPackageUpdateManagerM05D27di92);
                            }
                            if (na._rootM05D27di._singletonUpdateRegisteredStateHandlerM05D27di106 is null)
                            {
                                na._rootM05D27di._singletonUpdateRegisteredStateHandlerM05D27di106 = new global::QuareFen.PackageUpdater.Service.UpdateRegisteredStateHandler();
                            }
                            Request_SingletonRegisterStagedUpdateStateHandlerM05D27di105();
                            Request_SingletonFinalizePreviousPackageUpdateStateHandlerM05D27di104();
                            Request_SingletonCheckForPackageUpdateIntervalProviderM05D27di77();
                            // This runs while na._lockM05D27di is held, so on this path the
                            // uninstall handler's own unlocked construction also happens under the
                            // lock.
                            Request_SingletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112();
                            // Building the uninstall handler also fills this field, so this check
                            // usually finds it set. It still guarantees the field is assigned
                            // before the constructor below reads it, whichever earlier path filled
                            // it.
                            if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                            {
                                na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new global::QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                            }
                            // Seven arguments are passed. The AppInfoProvider here is the same
                            // instance the uninstall handler received, because both read the one
                            // cached field and it is only ever assigned while null.
                            na._rootM05D27di._singletonPackageUpdateContextM05D27di107 = new global::QuareFen.PackageUpdater.Service.PackageUpdateContext(na._rootM05D27di._singletonCheckForUpdateStateHandlerM05D27di103, na._rootM05D27di._singletonUpdateRegisteredStateHandlerM05D27di106, na._rootM05D27di._singletonRegisterStagedUpdateStateHandlerM05D27di105, na._rootM05D27di._singletonFinalizePreviousPackageUpdateStateHandlerM05D27di104, na._rootM05D27di._singletonCheckForPackageUpdateIntervalProviderM05D27di77, na._rootM05D27di._singletonUninstallDeprecatedOptionalPackagesHandlerM05D27di112, na._rootM05D27di._singletonAppInfoProviderM05D27di200);
                        }
                    }
                }
            }
            /// <summary>
            /// Ensures the singleton TestConfiguration (QuareFen.Configuration) exists.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void Request_SingletonTestConfigurationM05D27di71()
            {
                if (na._rootM05D27di._singletonTestConfigurationM05D27di71 is null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonTestConfigurationM05D27di71 is null)
                        {
                            // The reloading provider has to exist before the next line copies it
                            // into the local.
                            Request_SingletonReloadingXDocumentProviderM05D27di70();
                            // The local is typed as the IXDocumentProvider interface, so
                            // TestConfiguration is handed the reloading provider through that
                            // interface type.
                            global::QuareFen.Configuration.IXDocumentProvider iXDocumentProviderM05D27diLocal6 = na._rootM05D27di._singletonReloadingXDocumentProviderM05D27di70;
                            na._rootM05D27di._singletonTestConfigurationM05D27di71 = new global::QuareFen.Configuration.TestConfiguration(iXDocumentProviderM05D27diLocal6);
                        }
                    }
                }
            }
            /// <summary>
            /// Ensures the singleton ServiceOperationExecutor (QuareFen.Services.Execution) exists.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void Request_SingletonServiceOperationExecutorM05D27di84()
            {
                if (na._rootM05D27di._singletonServiceOperationExecutorM05D27di84 is null)
                {
                    lock (na._lockM05D27di)
                    {
                        if (na._rootM05D27di._singletonServiceOperationExecutorM05D27di84 is null)
                        {
                            // The logger is ensured first. This executor, the fault handler
                            // factory and the uninstall handler all receive the same cached logger
                            // instance.
                            Request_SingletonILoggerM05D27di58();
                            na._rootM05D27di._singletonServiceOperationExecutorM05D27di84 = new global::QuareFen.Services.Execution.ServiceOperationExecutor(na._rootM05D27di._singletonILoggerM05D27di58);
                        }
                    }
                }
            }
            /// <summary>
            /// Ensures the singleton ServiceFaultHandlerFactory (QuareFen.Services.FaultHandling) exists.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void Request_SingletonServiceFaultHandlerFactoryM05D27di85()
            {
                if (na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85 is null)
                {
                    lock (na._lockM05D27di)
                    {
                        // This follows the same double-checked pattern as the context and executor
                        // methods. The outer read skips the lock once the factory exists, and the
                        // inner read under na._lockM05D27di prevents a second construction.
                        if (na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85 is null)
                        {
                            Request_SingletonILoggerM05D27di58();
                            na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85 = new global::QuareFen.Services.FaultHandling.ServiceFaultHandlerFactory(na._rootM05D27di._singletonILoggerM05D27di58);
                        }
                    }
                }
            }
        }
    }
}
