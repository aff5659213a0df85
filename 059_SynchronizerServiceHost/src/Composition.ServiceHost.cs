/*
 * Assembles the service host's object graph on demand. @nl lazily creates shared objects on the
 * root under double-checked locks and picks a factory for each of nine named services from the
 * deployment type. It wraps each pair of descriptors in a runner and passes the runner list to a
 * new ServiceHost. Fields on @na._rootM05D27di are shared by every call and are written only while
 * @na._lockM05D27di is held, so the first caller creates them and later callers reuse them. @nm,
 * @nn and @no are the factory methods that the chosen delegates point to, so they run whenever
 * those delegates are invoked.
 */
namespace Synchronizer.ServiceHost
{
    internal partial class Composition : global::System.IDisposable
    {
        private sealed partial class ae
        {
            /// <summary>
            /// Builds a new ServiceHost on each call, but its dependencies are shared root fields
            /// filled in lazily the first time any call needs them. The calls to the other
            /// two-letter methods are interleaved with the construction steps, and this method
            /// keeps them in the sequence shown.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            internal global::QuareFen.Services.IServiceHost @nl()
            {
                @nu();
                // Double-checked locking: the lock is taken only while the field is still null.
                // After the first initialization, later calls skip the lock entirely.
                if (@na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                {
                    // EnterScope returns a Lock.Scope whose Dispose releases the lock, so the
                    // using block frees it even if a constructor throws.
                    using (global::System.Threading.Lock.Scope scope = @na._lockM05D27di.EnterScope())
                    {
                        // Checks again under the lock because another thread may have created the
                        // context between the unlocked check and acquiring the lock; without this
                        // re-check two contexts could be created.
                        if (@na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                        {
                            @na._rootM05D27di._singletonDeploymentContextM05D27di56 = new global::QuareFen.Windows.DeploymentContext();
                        }
                    }
                }

                // ??= stores the method-group delegate in the field on the first call and reuses
                // it afterwards. Invoking it runs @nm and builds a new PackageUpdaterService each
                // time. The line below does the same for @no.
                global::System.Func<global::QuareFen.PackageUpdater.Service.PackageUpdaterService> packageUpdaterServiceFactory = @nc ??= @nm;
                global::System.Func<global::QuareFen.Services.NullService> notificationsServiceFactory = @nd ??= @no;
                // Mobile is the only deployment type that gets the real updater factory. Every
                // other type gets the @no factory, which builds a NullService.
                global::System.Func<global::QuareFen.Services.IService> packageUpdaterRunnerFactory = null;
                if (@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType == global::QuareFen.Platform.DeploymentType.Mobile)
                {
                    packageUpdaterRunnerFactory = packageUpdaterServiceFactory;
                }
                else
                {
                    packageUpdaterRunnerFactory = notificationsServiceFactory;
                }

                // This descriptor becomes the runner's own descriptor, the third ServiceRunner
                // argument. The worker gets a separate descriptor below with the same name and an
                // equivalent factory.
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor = new global::QuareFen.Services.ServiceDescriptor("PackageUpdaterService", packageUpdaterRunnerFactory);
                @ns();
                // Repeats the same Mobile test to produce a second, independent descriptor for the
                // execution worker.
                global::System.Func<global::QuareFen.Services.IService> packageUpdaterWorkerFactory = null;
                if (@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType == global::QuareFen.Platform.DeploymentType.Mobile)
                {
                    packageUpdaterWorkerFactory = packageUpdaterServiceFactory;
                }
                else
                {
                    packageUpdaterWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor2 = new global::QuareFen.Services.ServiceDescriptor("PackageUpdaterService", packageUpdaterWorkerFactory);
                @nv();
                @ov();
                @ow();
                // Only an alias; the worker receives the second descriptor, and the runner
                // receives the first.
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor3 = serviceDescriptor2;

                // Every runner in this method shares logger 58, operation executor 84 and fault
                // handler factory 85. Only the worker's logger differs per service: 59 here, then
                // 60, 61, 65, 62, 63, 64, 66 and 67 for the runners that follow.
                global::QuareFen.Services.IServiceRunner serviceRunner = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di59, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor3), serviceDescriptor);

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor4;
                // The notifications descriptors always use the NullService factory, whatever the
                // deployment type, so this service never depends on the Mobile or IsPackage tests.
                global::System.Func<global::QuareFen.Services.IService> notificationsRunnerFactory = notificationsServiceFactory;
                serviceDescriptor4 = new global::QuareFen.Services.ServiceDescriptor("NotificationsService", notificationsRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> notificationsWorkerFactory = notificationsServiceFactory;
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor5 = new global::QuareFen.Services.ServiceDescriptor("NotificationsService", notificationsWorkerFactory);
                // Logger 60 is the only per-service logger that this method creates itself. Its
                // configuration dependency is built on demand inside the same locked region.
                if (@na._rootM05D27di._singletonILoggerM05D27di60 is null)
                {
                    using (global::System.Threading.Lock.Scope scope2 = @na._lockM05D27di.EnterScope())
                    {
                        if (@na._rootM05D27di._singletonILoggerM05D27di60 is null)
                        {
                            // The configuration is created only if it is still missing. It wraps
                            // the deployment context, which is therefore ensured first.
                            if (@na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 is null)
                            {
                                // The context was already ensured at the top of this method, so
                                // this branch runs only if the field is null again at this point;
                                // either way the configuration never receives null.
                                if (@na._rootM05D27di._singletonDeploymentContextM05D27di56 is null)
                                {
                                    @na._rootM05D27di._singletonDeploymentContextM05D27di56 = new global::QuareFen.Windows.DeploymentContext();
                                }
                                @na._rootM05D27di._singletonServiceHostConfigurationM05D27di197 = new global::Synchronizer.ServiceHost.ServiceHostConfiguration(@na._rootM05D27di._singletonDeploymentContextM05D27di56);
                            }

                            // @nr is called before the logger factory field is read on the next
                            // line.
                            @nr();
                            global::QuareFen.Services.Logging.IServiceLoggerFactory serviceLoggerFactory = @na._rootM05D27di._singletonServiceLoggerFactoryM05D27di57;
                            // The file name is fixed, and only the folder comes from
                            // configuration. For example, a "Product:SettingsDirectoryName" value
                            // of Foo gives Path.Combine(GetLogsDirectory("Foo"),
                            // "notifications-service.log.txt").
                            global::System.String text = global::System.IO.Path.Combine(global::QuareFen.Windows.MSEnvironment.GetLogsDirectory(@na._rootM05D27di._singletonServiceHostConfigurationM05D27di197["Product:SettingsDirectoryName"]), "notifications-service.log.txt");
                            // The field is assigned only after CreateLogger returns. If creation
                            // throws, it stays null and the next call retries inside the lock.
                            @na._rootM05D27di._singletonILoggerM05D27di60 = serviceLoggerFactory.CreateLogger(text);
                        }
                    }
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor6 = serviceDescriptor5;
                // Same shape as the first runner, but the worker logs through logger 60 that was
                // just ensured above.
                global::QuareFen.Services.IServiceRunner serviceRunner2 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di60, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor6), serviceDescriptor4);
                @ox();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor7;
                global::System.Func<global::QuareFen.Services.IService> shortcutsRunnerFactory = null;
                // From here on, each service uses IsPackage rather than the Mobile test. A package
                // deployment gets the service's own factory from a root Func field, and any other
                // type falls back to NullService.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    // Func field 121 is only read here and is not lazily created in this method,
                    // unlike the fields guarded by the lock.
                    shortcutsRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di121;
                }
                else
                {
                    shortcutsRunnerFactory = notificationsServiceFactory;
                }

                // Runner descriptor for the shortcuts service; the pair below is built the same
                // way for the worker.
                serviceDescriptor7 = new global::QuareFen.Services.ServiceDescriptor("WindowsPackageShortcutsService", shortcutsRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> shortcutsWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    shortcutsWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di121;
                }
                else
                {
                    shortcutsWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor8 = new global::QuareFen.Services.ServiceDescriptor("WindowsPackageShortcutsService", shortcutsWorkerFactory);
                @pa();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor9 = serviceDescriptor8;
                // The shortcuts worker logs through logger 61.
                global::QuareFen.Services.IServiceRunner serviceRunner3 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di61, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor9), serviceDescriptor7);
                @pd();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor10;
                global::System.Func<global::QuareFen.Services.IService> backgroundTaskRunnerFactory = null;
                // Same IsPackage rule, with Func field 144 as the packaged factory for the
                // background task registration service.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    backgroundTaskRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di144;
                }
                else
                {
                    backgroundTaskRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor10 = new global::QuareFen.Services.ServiceDescriptor("BackgroundTaskRegistrationService", backgroundTaskRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> backgroundTaskWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    backgroundTaskWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di144;
                }
                else
                {
                    backgroundTaskWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor11 = new global::QuareFen.Services.ServiceDescriptor("BackgroundTaskRegistrationService", backgroundTaskWorkerFactory);
                @pb();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor12 = serviceDescriptor11;
                // The worker uses logger 65; the runner uses the shared logger 58.
                global::QuareFen.Services.IServiceRunner serviceRunner4 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di65, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor12), serviceDescriptor10);
                @pk();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor13;
                global::System.Func<global::QuareFen.Services.IService> uninstallRunnerFactory = null;
                // Same IsPackage rule, with Func field 154 as the packaged factory for the
                // uninstall service. On a non-package deployment it runs a NullService like the
                // others.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    uninstallRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di154;
                }
                else
                {
                    uninstallRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor13 = new global::QuareFen.Services.ServiceDescriptor("AppCenterUninstallService", uninstallRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> uninstallWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    uninstallWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di154;
                }
                else
                {
                    uninstallWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor14 = new global::QuareFen.Services.ServiceDescriptor("AppCenterUninstallService", uninstallWorkerFactory);
                @pj();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor15 = serviceDescriptor14;
                // The uninstall worker logs through logger 62.
                global::QuareFen.Services.IServiceRunner serviceRunner5 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di62, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor15), serviceDescriptor13);
                @pm();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor16;
                global::System.Func<global::QuareFen.Services.IService> restartRunnerFactory = null;
                // Same IsPackage rule, with Func field 160 as the packaged factory for the
                // application restart service.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    restartRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di160;
                }
                else
                {
                    restartRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor16 = new global::QuareFen.Services.ServiceDescriptor("ApplicationRestartService", restartRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> restartWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    restartWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di160;
                }
                else
                {
                    restartWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor17 = new global::QuareFen.Services.ServiceDescriptor("ApplicationRestartService", restartWorkerFactory);
                @pl();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor18 = serviceDescriptor17;
                // The restart worker logs through logger 63.
                global::QuareFen.Services.IServiceRunner serviceRunner6 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di63, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor18), serviceDescriptor16);
                @pr();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor19;
                global::System.Func<global::QuareFen.Services.IService> tagManagerRunnerFactory = null;
                // Same IsPackage rule, with Func field 164 as the packaged factory for the tag
                // manager downloader service.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    tagManagerRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di164;
                }
                else
                {
                    tagManagerRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor19 = new global::QuareFen.Services.ServiceDescriptor("TagManagerDownloaderService", tagManagerRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> tagManagerWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    tagManagerWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di164;
                }
                else
                {
                    tagManagerWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor20 = new global::QuareFen.Services.ServiceDescriptor("TagManagerDownloaderService", tagManagerWorkerFactory);
                @po();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor21 = serviceDescriptor20;
                // The tag manager worker logs through logger 64.
                global::QuareFen.Services.IServiceRunner serviceRunner7 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di64, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor21), serviceDescriptor19);
                @py();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor22;
                global::System.Func<global::QuareFen.Services.IService> resourcePackageRunnerFactory = null;
                // Same IsPackage rule, with Func field 183 as the packaged factory for the
                // resource package installation service.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    resourcePackageRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di183;
                }
                else
                {
                    resourcePackageRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor22 = new global::QuareFen.Services.ServiceDescriptor("ResourcePackageInstallationService", resourcePackageRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> resourcePackageWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    resourcePackageWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di183;
                }
                else
                {
                    resourcePackageWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor23 = new global::QuareFen.Services.ServiceDescriptor("ResourcePackageInstallationService", resourcePackageWorkerFactory);
                @ps();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor24 = serviceDescriptor23;
                // The resource package worker logs through logger 66.
                global::QuareFen.Services.IServiceRunner serviceRunner8 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di66, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor24), serviceDescriptor22);
                @pz();

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor25;
                global::System.Func<global::QuareFen.Services.IService> tilePinningRunnerFactory = null;
                // Same IsPackage rule, with Func field 187 as the packaged factory for the tile
                // pinning service. If a deployment type is neither a package nor Mobile, all nine
                // runners end up using NullService.
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    tilePinningRunnerFactory = @na._rootM05D27di._singletonFuncM05D27di187;
                }
                else
                {
                    tilePinningRunnerFactory = notificationsServiceFactory;
                }

                serviceDescriptor25 = new global::QuareFen.Services.ServiceDescriptor("PrimaryTilePinningService", tilePinningRunnerFactory);
                global::System.Func<global::QuareFen.Services.IService> tilePinningWorkerFactory = null;
                if (global::QuareFen.Windows.DeploymentTypeExtensions.IsPackage(@na._rootM05D27di._singletonDeploymentContextM05D27di56.DeploymentType))
                {
                    tilePinningWorkerFactory = @na._rootM05D27di._singletonFuncM05D27di187;
                }
                else
                {
                    tilePinningWorkerFactory = notificationsServiceFactory;
                }

                global::QuareFen.Services.ServiceDescriptor serviceDescriptor26 = new global::QuareFen.Services.ServiceDescriptor("PrimaryTilePinningService", tilePinningWorkerFactory);
                @qa();
                global::QuareFen.Services.ServiceDescriptor serviceDescriptor27 = serviceDescriptor26;
                // The tile pinning worker logs through logger 67.
                global::QuareFen.Services.IServiceRunner serviceRunner9 = new global::QuareFen.Services.ServiceRunner(@na._rootM05D27di._singletonILoggerM05D27di58, new global::QuareFen.Services.Execution.ServiceExecutionWorker(@na._rootM05D27di._singletonILoggerM05D27di67, @na._rootM05D27di._singletonServiceOperationExecutorM05D27di84, @na._rootM05D27di._singletonServiceFaultHandlerFactoryM05D27di85, serviceDescriptor27), serviceDescriptor25);
                // The runners are fixed in this order: updater, notifications, shortcuts,
                // background task, uninstall, restart, tag manager, resource package, tile
                // pinning. ReadOnlyCollection wraps the array, so the host cannot add or remove
                // entries through the collection.
                global::System.Collections.Generic.IReadOnlyCollection<global::QuareFen.Services.IServiceRunner> readOnlyCollection = new global::System.Collections.ObjectModel.ReadOnlyCollection<global::QuareFen.Services.IServiceRunner>(new global::QuareFen.Services.IServiceRunner[] { serviceRunner, serviceRunner2, serviceRunner3, serviceRunner4, serviceRunner5, serviceRunner6, serviceRunner7, serviceRunner8, serviceRunner9 });
                // Cached method-group delegate, built the same way as the service factories above;
                // the host receives the delegate itself, not a loop instance.
                global::System.Func<global::QuareFen.Windows.IWindowsMessageLoop> windowsMessageLoopFactory = @ne ??= @np;
                @pt();
                @oa();
                // Func field 159 is filled once under the lock with the delegate from @nf ??= @nq
                // and is then passed to the host as its last argument.
                if (@na._rootM05D27di._singletonFuncM05D27di159 is null)
                {
                    using (global::System.Threading.Lock.Scope scope3 = @na._lockM05D27di.EnterScope())
                    {
                        if (@na._rootM05D27di._singletonFuncM05D27di159 is null)
                        {
                            @na._rootM05D27di._singletonFuncM05D27di159 = @nf ??= @nq;
                        }
                    }
                }

                // A new host is built on each call, while the telemetry, logger, broadcaster
                // factory and install configuration manager arguments are the shared root fields.
                return new global::QuareFen.Services.ServiceHost(@na._rootM05D27di._singletonSentryIOTelemetryM05D27di54, readOnlyCollection, @na._rootM05D27di._singletonILoggerM05D27di58, windowsMessageLoopFactory, @na._rootM05D27di._singletonCrossProcessDataBroadcasterFactoryM05D27di83, @na._rootM05D27di._singletonPackageInstallConfigurationManagerM05D27di153, @na._rootM05D27di._singletonFuncM05D27di159);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            internal global::QuareFen.PackageUpdater.Service.PackageUpdaterService @nm()
            {
                @nw();
                // The MutexFactory is created once and then reused by every updater instance built
                // afterwards.
                if (@na._rootM05D27di._singletonMutexFactoryM05D27di81 is null)
                {
                    using (global::System.Threading.Lock.Scope scope = @na._lockM05D27di.EnterScope())
                    {
                        if (@na._rootM05D27di._singletonMutexFactoryM05D27di81 is null)
                        {
                            @na._rootM05D27di._singletonMutexFactoryM05D27di81 = new global::QuareFen.Core.MutexFactory();
                        }
                    }
                }

                // The updater receives a delegate rather than a context, so it calls @nn whenever
                // it needs one.
                global::System.Func<global::QuareFen.PackageUpdater.Service.PackageUpdateContext> packageUpdateContextFactory = @nb ??= @nn;
                if (@na._rootM05D27di._singletonTimeProviderM05D27di108 is null)
                {
                    using (global::System.Threading.Lock.Scope scope2 = @na._lockM05D27di.EnterScope())
                    {
                        if (@na._rootM05D27di._singletonTimeProviderM05D27di108 is null)
                        {
                            // TimeProvider.System is the framework's clock based on real system
                            // time, stored so every updater shares the same provider.
                            @na._rootM05D27di._singletonTimeProviderM05D27di108 = global::System.TimeProvider.@System;
                        }
                    }
                }

                if (@na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                {
                    using (global::System.Threading.Lock.Scope scope3 = @na._lockM05D27di.EnterScope())
                    {
                        if (@na._rootM05D27di._singletonAppInfoProviderM05D27di200 is null)
                        {
                            // Both constructor arguments are fixed string literals, so every
                            // updater built here gets the same app identity.
                            @na._rootM05D27di._singletonAppInfoProviderM05D27di200 = new global::QuareFen.Windows.Packages.AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package");
                        }
                    }
                }

                // @ou runs just before the constructor reads the logger field 88 and the test
                // configuration field 71.
                @ou();
                // The last argument is the root field 71, passed as it stands without a null check
                // here.
                return new global::QuareFen.PackageUpdater.Service.PackageUpdaterService(@na._rootM05D27di._singletonPackageUpdaterLoggerM05D27di88, @na._rootM05D27di._singletonMutexFactoryM05D27di81, packageUpdateContextFactory, @na._rootM05D27di._singletonTimeProviderM05D27di108, @na._rootM05D27di._singletonAppInfoProviderM05D27di200, @na._rootM05D27di._singletonTestConfigurationM05D27di71);
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            internal global::QuareFen.PackageUpdater.Service.PackageUpdateContext @nn()
            {
                @ot();
                // The method returns whatever reference the root field holds at this moment, so
                // callers get the shared instance rather than a new object.
                return @na._rootM05D27di._singletonPackageUpdateContextM05D27di107;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            internal global::QuareFen.Services.NullService @no()
            {
                @ns();
                // Every NullService built here logs through the same shared logger 58 that the
                // runners use.
                return new global::QuareFen.Services.NullService(@na._rootM05D27di._singletonILoggerM05D27di58);
            }
        }
    }
}
