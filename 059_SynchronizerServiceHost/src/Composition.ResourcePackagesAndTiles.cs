/*
 * Lazily builds and caches the shared objects a service host needs: two per-service file loggers,
 * a resource package service chosen by deployment type, and two factory delegates that create the
 * resource package installation service and the primary tile pinning service. Most methods test a
 * field on _rootM05D27di for null, take _lockM05D27di, test again, build the missing dependencies,
 * and only then store the new instance, so later calls return after one null test. The methods
 * call one another for shared pieces: a DeploymentContext feeds ServiceHostConfiguration, whose
 * "Product:SettingsDirectoryName" value picks the log directory for both loggers. Two methods take
 * no lock of their own and are reached here only from inside EnsureResourcePackagesService's
 * locked section. The factory methods copy their dependencies into locals, and their delegates
 * capture those locals, so each delegate call makes a new service over the same shared instances.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Synchronizer.ServiceHost
{
    internal partial class Composition : IDisposable
    {
        private sealed partial class ae
        {
            /// <summary>
            /// Creates the logger stored in _singletonILoggerM05D27di66, which
            /// EnsureResourcePackageInstallationServiceFactory later captures. The unlocked outer
            /// test lets callers skip the lock once the logger exists; the inner test under
            /// _lockM05D27di stops two threads that both saw null from each creating a logger for
            /// the same log file.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureResourcePackageInstallationServiceLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di66 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonILoggerM05D27di66 is null)
                        {
                            // The log path below reads the configuration, and the configuration is
                            // built from a DeploymentContext, so both are created first if
                            // missing. This happens inline while the lock is already held,
                            // following the same null-then-create order as
                            // EnsureServiceHostConfiguration.
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                            {
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            // Runs before _singletonServiceLoggerFactoryM05D27di57 is read two
                            // lines down; keep it ahead of that read.
                            nr();
                            QuareFen.Core.Configuration.IReadOnlyConfiguration localConfigurationM05D27di940 = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            var localLoggerFactoryM05D27di941 = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            // The log directory is taken from the "Product:SettingsDirectoryName"
                            // setting, the same key the tile-pinning logger uses, so both log
                            // files go to the same directory.
                            var localStringM05D27di942 = Path.Combine(QuareFen.Windows.MSEnvironment.GetLogsDirectory(localConfigurationM05D27di940["Product:SettingsDirectoryName"]), "resource-package-installation-service.log.txt");
                            // The field is assigned only after CreateLogger returns, so if path
                            // building or logger creation throws, the field stays null, the lock
                            // scope is released by the using, and the next call tries again.
                            na._rootM05D27di._singletonILoggerM05D27di66 = localLoggerFactoryM05D27di941.CreateLogger(localStringM05D27di942);
                        }
            }

            /// <summary>
            /// Creates the shared cross-process data broadcaster factory once under the lock, from
            /// the logger in _singletonILoggerM05D27di58 and the process registry in
            /// _singletonIProcessRegistryM05D27di52.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureCrossProcessDataBroadcasterFactory()
            {
                if (na._rootM05D27di._singletonCrossProcessDataBroadcasterFactoryM05D27di83 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonCrossProcessDataBroadcasterFactoryM05D27di83 is null)
                        {
                            // ns() and oi() run before the constructor below reads those two
                            // fields; keep them in front of it if the dependencies change.
                            ns();
                            oi();
                            na._rootM05D27di._singletonCrossProcessDataBroadcasterFactoryM05D27di83 = new QuareFen.Windows.Threading.CrossProcessDataBroadcasterFactory(na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonIProcessRegistryM05D27di52);
                        }
            }

            /// <summary>
            /// Builds the app-installer resource package provider and the two readers it needs. It
            /// takes no lock and tests each field once; in this file it is called only from
            /// EnsureResourcePackagesService, which already holds _lockM05D27di when it calls it.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureAppInstallerResourcePackagesProvider()
            {
                if (na._rootM05D27di._singletonAppInstallerResourcePackagesProviderM05D27di178 is null)
                {
                    ns();
                    nu();
                    // The package reader factory is created only when its field is null, so an
                    // instance that already exists is reused rather than replaced.
                    if (na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101 is null)
                    {
                        ns();
                        na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101 = new QuareFen.Windows.Packages.AppxPackageReaderFactory(na._rootM05D27di._singletonILoggerM05D27di58);
                    }

                    // The manifest reader takes the async XML loader, so the loader is created
                    // first when missing; both are stored as shared fields and any later reader of
                    // those fields gets the same instances.
                    if (na._rootM05D27di._singletonAppxBundleManifestReaderM05D27di177 is null)
                    {
                        if (na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179 is null)
                            na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179 = new QuareFen.Windows.AsyncXDocumentLoader();
                        na._rootM05D27di._singletonAppxBundleManifestReaderM05D27di177 = new QuareFen.Windows.Packages.AppxBundleManifestReader(na._rootM05D27di._singletonAsyncXDocumentLoaderM05D27di179);
                    }

                    // The logger and telemetry fields are read after ns() and nu() have run, and
                    // the two reader fields were filled just above; the provider is stored last,
                    // so its field stays null until construction succeeds.
                    na._rootM05D27di._singletonAppInstallerResourcePackagesProviderM05D27di178 = new QuareFen.Windows.Packages.AppInstallerResourcePackagesProvider(na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, na._rootM05D27di._singletonAppxPackageReaderFactoryM05D27di101, na._rootM05D27di._singletonAppxBundleManifestReaderM05D27di177);
                }
            }

            /// <summary>
            /// Builds the app URI provider from the test configuration, an update publisher service
            /// and the app info provider. Like EnsureAppInstallerResourcePackagesProvider it has no
            /// lock of its own; in this file it is reached from EnsureResourcePackagesService's
            /// locked section.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureAppUriProvider()
            {
                if (na._rootM05D27di._singletonAppUriProviderM05D27di181 is null)
                {
                    // ou() runs before _singletonTestConfigurationM05D27di71 is handed to the
                    // constructor below.
                    ou();
                    if (na._rootM05D27di._singletonUpdatePublisherServiceM05D27di182 is null)
                        na._rootM05D27di._singletonUpdatePublisherServiceM05D27di182 = new QuareFen.Windows.UpdatePublisherService();
                    // Every place in this file that creates the app info provider passes the same
                    // two fixed string arguments, so whichever method creates it first, all
                    // consumers get an equivalent shared instance.
                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.example.windows.appx.docsuite", "DocSuite.Package");
                    na._rootM05D27di._singletonAppUriProviderM05D27di181 = new QuareFen.Windows.AppUriProvider(na._rootM05D27di._singletonTestConfigurationM05D27di71, na._rootM05D27di._singletonUpdatePublisherServiceM05D27di182, na._rootM05D27di._singletonAppInfoProviderM05D27di200);
                }
            }

            /// <summary>
            /// Chooses the resource package service implementation from the deployment type and
            /// caches it in _singletonIResourcePackagesServiceM05D27di180. Dependencies for both
            /// real implementations are built beforehand, even though only one of them is
            /// constructed, so the switch at the end only selects and constructs.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureResourcePackagesService()
            {
                if (na._rootM05D27di._singletonIResourcePackagesServiceM05D27di180 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonIResourcePackagesServiceM05D27di180 is null)
                        {
                            // The DeploymentContext is needed by the switch at the end; it is
                            // created here if nothing has created it yet.
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            // This call and EnsureAppUriProvider below run while this method holds
                            // the lock, since neither takes it itself.
                            EnsureAppInstallerResourcePackagesProvider();
                            // Makes sure the app info provider exists even when
                            // EnsureAppUriProvider returns at once because its own field is
                            // already set.
                            if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                                na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.example.windows.appx.docsuite", "DocSuite.Package");
                            EnsureAppUriProvider();
                            ns();
                            nu();
                            // The session end tracker and the restart register are passed only to
                            // the store implementation, but they are built whatever the deployment
                            // type turns out to be.
                            if (na._rootM05D27di._singletonServiceHostSessionEndTrackerM05D27di192 is null)
                            {
                                ns();
                                na._rootM05D27di._singletonServiceHostSessionEndTrackerM05D27di192 = new QuareFen.Services.SessionManagement.ServiceHostSessionEndTracker(na._rootM05D27di._singletonILoggerM05D27di58);
                            }

                            if (na._rootM05D27di._singletonLocalSettingsApplicationRestartRegisterM05D27di194 is null)
                            {
                                // Local app settings are one shared instance: this restart
                                // register and the installation and tile-pinning factories all
                                // read _singletonLocalAppSettingsM05D27di158.
                                if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                                    na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new QuareFen.Windows.LocalAppSettings();
                                na._rootM05D27di._singletonLocalSettingsApplicationRestartRegisterM05D27di194 = new QuareFen.Windows.ApplicationRestart.LocalSettingsApplicationRestartRegister(na._rootM05D27di._singletonLocalAppSettingsM05D27di158);
                            }

                            QuareFen.Windows.IDeploymentContext localDeploymentContextM05D27di56 = na._rootM05D27di._singletonDeploymentContextM05D27di56;
                            // Arms are tried in order, so a type for which both checks return true
                            // gets the side-loading service. A type matching neither check gets
                            // NullResourcePackagesService, so a successful run never leaves the
                            // field null. Example: a store deployment fails IsSideLoading, passes
                            // IsMicrosoftStore, and gets the store service with the tracker and
                            // restart register built above.
                            na._rootM05D27di._singletonIResourcePackagesServiceM05D27di180 = localDeploymentContextM05D27di56.DeploymentType switch
                            {
                                var type when type.IsSideLoading()
                                    => new QuareFen.Windows.Packages.SideLoadingResourcePackagesService(na._rootM05D27di._singletonAppInstallerResourcePackagesProviderM05D27di178, na._rootM05D27di._singletonAppInfoProviderM05D27di200, na._rootM05D27di._singletonAppUriProviderM05D27di181, na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54),
                                var type when type.IsMicrosoftStore()
                                    => new QuareFen.Windows.Packages.MicrosoftStoreResourcePackagesService(na._rootM05D27di._singletonAppInfoProviderM05D27di200, na._rootM05D27di._singletonILoggerM05D27di58, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, na._rootM05D27di._singletonServiceHostSessionEndTrackerM05D27di192, na._rootM05D27di._singletonLocalSettingsApplicationRestartRegisterM05D27di194),
                                _ => new QuareFen.Windows.Packages.NullResourcePackagesService()
                            };
                        }
            }

            /// <summary>
            /// Creates the critical-processes object from the process registry once, using the same
            /// double-checked pattern under _lockM05D27di.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureCriticalProcesses()
            {
                if (na._rootM05D27di._singletonCriticalProcessesM05D27di74 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonCriticalProcessesM05D27di74 is null)
                        {
                            // oi() runs before _singletonIProcessRegistryM05D27di52 is read, as it
                            // also does before the broadcaster factory, which reads the same
                            // registry field.
                            oi();
                            na._rootM05D27di._singletonCriticalProcessesM05D27di74 = new QuareFen.Windows.Packages.CriticalProcesses(na._rootM05D27di._singletonIProcessRegistryM05D27di52);
                        }
            }

            /// <summary>
            /// Stores in _singletonFuncM05D27di183 a delegate that makes a new
            /// ResourcePackageInstallationService on each call. The eight dependencies are resolved
            /// once here and copied into locals, so every service the delegate creates shares the
            /// same logger, settings, broadcaster factory, package service, restart helper,
            /// critical processes, telemetry and app info provider.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureResourcePackageInstallationServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di183 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonFuncM05D27di183 is null)
                        {
                            // Each Ensure call is followed by a read of the field it fills; the
                            // read has to come after the call, or the local would hold null and
                            // every service the delegate builds would receive that null.
                            EnsureResourcePackageInstallationServiceLogger();
                            ILogger localLoggerM05D27di944 = na._rootM05D27di._singletonILoggerM05D27di66;
                            // This inner using enters _lockM05D27di again while the outer scope on
                            // the same lock is still held by this thread.
                            if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new QuareFen.Windows.LocalAppSettings();
                            QuareFen.Windows.ILocalAppSettings localLocalAppSettingsM05D27di945 = na._rootM05D27di._singletonLocalAppSettingsM05D27di158;
                            EnsureCrossProcessDataBroadcasterFactory();
                            QuareFen.Windows.Threading.ICrossProcessDataBroadcasterFactory localCrossProcessDataBroadcasterFactoryM05D27di946 = na._rootM05D27di._singletonCrossProcessDataBroadcasterFactoryM05D27di83;
                            // The package service chosen by deployment type is fixed into the
                            // delegate here; services created later all get whichever
                            // implementation the switch picked.
                            EnsureResourcePackagesService();
                            QuareFen.Windows.Packages.IResourcePackagesService localResourcePackagesServiceM05D27di947 = na._rootM05D27di._singletonIResourcePackagesServiceM05D27di180;
                            // Same nested check-and-create on the held lock as for local app
                            // settings above, here for the recovery and restart helper.
                            if (na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80 is null)
                                        na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80 = new QuareFen.Windows.ApplicationRecoveryAndRestart();
                            QuareFen.Windows.IApplicationRecoveryAndRestart localApplicationRecoveryAndRestartM05D27di948 = na._rootM05D27di._singletonApplicationRecoveryAndRestartM05D27di80;
                            EnsureCriticalProcesses();
                            QuareFen.Windows.Packages.ICriticalProcesses localCriticalProcessesM05D27di949 = na._rootM05D27di._singletonCriticalProcessesM05D27di74;
                            // nu() runs before the telemetry field is read on the next line.
                            nu();
                            QuareFen.Telemetry.ITelemetry localTelemetryM05D27di950 = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                            // Repeats the app info provider creation with the same fixed
                            // arguments, in case EnsureResourcePackagesService returned early
                            // without reaching its own creation step.
                            if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                                        na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new QuareFen.Windows.Packages.AppInfoProvider("com.example.windows.appx.docsuite", "DocSuite.Package");
                            QuareFen.Windows.Packages.IAppInfoProvider localAppInfoProviderM05D27di951 = na._rootM05D27di._singletonAppInfoProviderM05D27di200;
                            // The lambda captures the locals, not the fields, so setting a field
                            // to another instance later does not change what this delegate passes;
                            // the delegate itself takes no lock and builds nothing shared.
                            na._rootM05D27di._singletonFuncM05D27di183 = () => new QuareFen.Services.MicroServices.ResourcePackageInstallationService(localLoggerM05D27di944, localLocalAppSettingsM05D27di945, localCrossProcessDataBroadcasterFactoryM05D27di946, localResourcePackagesServiceM05D27di947, localApplicationRecoveryAndRestartM05D27di948, localCriticalProcessesM05D27di949, localTelemetryM05D27di950, localAppInfoProviderM05D27di951);
                        }
            }

            /// <summary>
            /// Stores in _singletonFuncM05D27di187 a delegate that creates
            /// PrimaryTilePinningService instances over shared dependencies. The body runs the
            /// DeploymentContext and ServiceHostConfiguration checks many times; once the first
            /// pair has run both fields are set, so each later pair does only its outer null test
            /// and nothing else.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsurePrimaryTilePinningServiceFactory()
            {
                if (na._rootM05D27di._singletonFuncM05D27di187 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonFuncM05D27di187 is null)
                        {
                            // The configuration is built from the DeploymentContext, so in each
                            // pair the context check comes before the configuration check.
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            nr();
                            // Builds the same logger as EnsurePrimaryTilePinningServiceLogger,
                            // with the same file name; whichever runs first fills
                            // _singletonILoggerM05D27di67 and the other finds it set.
                            if (na._rootM05D27di._singletonILoggerM05D27di67 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonILoggerM05D27di67 is null)
                                    {
                                        QuareFen.Core.Configuration.IReadOnlyConfiguration localConfigurationM05D27di196 = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                                        var localLoggerFactoryM05D27di962 = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                                        // If GetLogsDirectory returns a directory D, the file is D
                                        // joined with "primary-tile-pinning-service.log.txt",
                                        // beside the installation-service log, since both read the
                                        // same configuration key.
                                        var localLogFileNameM05D27di196 = Path.Combine(QuareFen.Windows.MSEnvironment.GetLogsDirectory(localConfigurationM05D27di196["Product:SettingsDirectoryName"]), "primary-tile-pinning-service.log.txt");
                                        na._rootM05D27di._singletonILoggerM05D27di67 = localLoggerFactoryM05D27di962.CreateLogger(localLogFileNameM05D27di196);
                                    }

                            ILogger localLoggerM05D27di0 = na._rootM05D27di._singletonILoggerM05D27di67;
                            // overILoggerM05D27di0 is set before the PrimaryTileService check
                            // below, which passes it to the constructor, so a tile service created
                            // here logs through the tile-pinning logger rather than
                            // _singletonILoggerM05D27di58.
                            overILoggerM05D27di0 = localLoggerM05D27di0;
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            nr();
                            ns();
                            nt();
                            nu();
                            // The telemetry local is taken after nu() has run, matching the order
                            // used by the other methods before reading this field.
                            QuareFen.Telemetry.ITelemetry localTelemetryM05D27di1020 = na._rootM05D27di._singletonSentryIOTelemetryM05D27di54;
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                                        na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            nr();
                            ns();
                            nt();
                            nu();
                            // If _singletonPrimaryTileServiceM05D27di191 is already set, that
                            // instance is kept as is, whatever logger it was built with;
                            // overILoggerM05D27di0 only affects a service created here.
                            if (na._rootM05D27di._singletonPrimaryTileServiceM05D27di191 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonPrimaryTileServiceM05D27di191 is null)
                                        na._rootM05D27di._singletonPrimaryTileServiceM05D27di191 = new QuareFen.Windows.PrimaryTileService(overILoggerM05D27di0, na._rootM05D27di._singletonSentryIOTelemetryM05D27di54);
                            QuareFen.Windows.IPrimaryTileService localPrimaryTileServiceM05D27di1021 = na._rootM05D27di._singletonPrimaryTileServiceM05D27di191;
                            if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonLocalAppSettingsM05D27di158 is null)
                                        na._rootM05D27di._singletonLocalAppSettingsM05D27di158 = new QuareFen.Windows.LocalAppSettings();
                            QuareFen.Windows.ILocalAppSettings localLocalAppSettingsM05D27di1022 = na._rootM05D27di._singletonLocalAppSettingsM05D27di158;
                            // The Windows version detector is shared through its field and passed
                            // to every PrimaryTilePinningService the delegate builds.
                            if (na._rootM05D27di._singletonWindowsVersionDetectorM05D27di141 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonWindowsVersionDetectorM05D27di141 is null)
                                        na._rootM05D27di._singletonWindowsVersionDetectorM05D27di141 = new QuareFen.Windows.WindowsVersionDetector();
                            QuareFen.Windows.IWindowsVersionDetector localWindowsVersionDetectorM05D27di1023 = na._rootM05D27di._singletonWindowsVersionDetectorM05D27di141;
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                        na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            // The XML document loader is given a new NullLogger rather than any
                            // shared logger; it is filled here but is not among the locals the
                            // delegate captures.
                            if (na._rootM05D27di._singletonXDocumentLoaderM05D27di69 is null)
                                using (na._lockM05D27di.EnterScope())
                                    if (na._rootM05D27di._singletonXDocumentLoaderM05D27di69 is null)
                                        na._rootM05D27di._singletonXDocumentLoaderM05D27di69 = new QuareFen.Configuration.XDocumentLoader(new QuareFen.Logging.NullLogger());
                            // nx() and ou() run before _singletonTestConfigurationM05D27di71 is
                            // read on the following line.
                            nx();
                            ou();
                            QuareFen.Configuration.ITestConfiguration localTestConfigurationM05D27di1024 = na._rootM05D27di._singletonTestConfigurationM05D27di71;
                            // Six locals are captured; each delegate call makes a fresh
                            // PrimaryTilePinningService, but the logger, telemetry, tile service,
                            // settings, version detector and test configuration are the same
                            // shared instances for all of them.
                            na._rootM05D27di._singletonFuncM05D27di187 = () => new QuareFen.Services.MicroServices.PrimaryTilePinningService(localLoggerM05D27di0, localTelemetryM05D27di1020, localPrimaryTileServiceM05D27di1021, localLocalAppSettingsM05D27di1022, localWindowsVersionDetectorM05D27di1023, localTestConfigurationM05D27di1024);
                        }
            }

            /// <summary>
            /// Creates the tile-pinning logger on its own, with the same steps and file name as the
            /// inline block in EnsurePrimaryTilePinningServiceFactory, so either path leaves one
            /// shared logger in _singletonILoggerM05D27di67.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsurePrimaryTilePinningServiceLogger()
            {
                if (na._rootM05D27di._singletonILoggerM05D27di67 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonILoggerM05D27di67 is null)
                        {
                            // The configuration, and the DeploymentContext it is built from, are
                            // created inline under the held lock because the log path below reads
                            // the configuration.
                            if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                            {
                                if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                    na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                                na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            // Runs before the logger factory field is read on the lines below;
                            // keep this call first.
                            nr();
                            QuareFen.Core.Configuration.IReadOnlyConfiguration localConfigurationM05D27di195 = na._rootM05D27di._singletonServiceHostConfigurationM05D27di197;
                            var localLoggerFactoryM05D27di961 = na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            var localStringM05D27di195 = Path.Combine(QuareFen.Windows.MSEnvironment.GetLogsDirectory(localConfigurationM05D27di195["Product:SettingsDirectoryName"]), "primary-tile-pinning-service.log.txt");
                            // The field is set only after CreateLogger returns, so a failure
                            // leaves it null and a later call retries.
                            na._rootM05D27di._singletonILoggerM05D27di67 = localLoggerFactoryM05D27di961.CreateLogger(localStringM05D27di195);
                        }
            }

            /// <summary>
            /// Creates ServiceHostConfiguration from the shared DeploymentContext once under
            /// _lockM05D27di; the two logger methods and the tile-pinning factory repeat these two
            /// steps inline, so every path builds the configuration over the same DeploymentContext
            /// instance.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            internal void EnsureServiceHostConfiguration()
            {
                if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                    using (na._lockM05D27di.EnterScope())
                        if (na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                        {
                            // The context is created inside the configuration's locked section,
                            // with no separate lock of its own, and is reused if it already
                            // exists.
                            if (na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                na._rootM05D27di._singletonDeploymentContextM05D27di56 = new QuareFen.Windows.DeploymentContext();
                            na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new ServiceHostConfiguration(na._rootM05D27di._singletonDeploymentContextM05D27di56);
                        }
            }
        }
    }
}
