/*
 * Builds the service host's shared objects on first request and keeps each one in a `_singleton…`
 * field of the partial `Composition` class. Later calls return or reuse the stored instance.
 * Several methods share one `_lock` object. Each of those checks its field before taking the lock
 * and checks it again inside, so concurrent first calls create one instance. Almost every chain
 * starts from a `DeploymentContext` and a `ServiceHostConfiguration`. From these come a logger
 * factory, per-file loggers, telemetry, install-configuration services and the Windows message
 * loop with its handlers. Some created objects are also stored in `_disposables` at
 * `_disposeIndex`, which advances by one per entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Logging;
using QuareFen.PackageUpdater.Service;
using QuareFen.Services;
using QuareFen.Services.Configuration;
using QuareFen.Services.Logging;
using QuareFen.Services.SessionManagement;
using QuareFen.Services.StartupSteps;
using QuareFen.Telemetry;
using QuareFen.Telemetry.SentryIO;
using QuareFen.Windows;
using QuareFen.Windows.Appx;
using QuareFen.Windows.Installer;
using QuareFen.Windows.Shortcuts;
using Sentry;

namespace Synchronizer.ServiceHost
{
	internal partial class Composition : IDisposable
	{
		/// <summary>
		/// Builds the message loop once, together with the two handlers it is given. Those are a
		/// shortcut cleaner for package uninstall, assembled from a detector, eraser, discovery,
		/// registry service and package info, and a session-end tracker. The loop receives the
		/// service-host logger, local app settings and both handlers.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal IWindowsMessageLoop Record_ServiceHostWindowsMessageLoop()
		{
			// The first null check skips the lock once the loop exists. The second, inside the
			// lock, stops a thread that waited on the lock from building a second loop.
			if (_singletonServiceHostWindowsMessageLoop is null)
			{
				lock (_lock)
				{
					if (_singletonServiceHostWindowsMessageLoop is null)
					{
						// `Record_Logger` also locks `_lock`. The C# `lock` statement can be
						// re-entered by the thread that already holds it, so this nested call does
						// not block.
						Record_Logger();
						if (_singletonLocalAppSettings is null)
						{
							_singletonLocalAppSettings = new LocalAppSettings();
						}

						// The cleaner's whole dependency graph is built only while the cleaner
						// itself is missing. If the cleaner already exists, none of these fields
						// are touched here.
						if (_singletonPackageUninstallShortcutCleaner is null)
						{
							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonServiceHostConfiguration is null)
							{
								_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
							}

							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonServiceHostConfiguration is null)
							{
								_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
							}

							Record_ILoggerFactory();
							Record_Logger();
							ILogger overILogger0 = _singletonILogger;
							var overILogger1 = overILogger0;
							// The uninstall detector is the one object in this method recorded in
							// `_disposables`. It is recorded only when it is created, so repeated
							// calls add no duplicate entries.
							if (_singletonPackageCatalogPackageUninstallDetector is null)
							{
								_singletonPackageCatalogPackageUninstallDetector = new PackageCatalogPackageUninstallDetector(overILogger1);
								_disposables[_disposeIndex++] = _singletonPackageCatalogPackageUninstallDetector;
							}

							var singletonIPackageUninstallDetector = _singletonPackageCatalogPackageUninstallDetector;
							if (_singletonShortcutFileEraser is null)
							{
								_singletonShortcutFileEraser = new ShortcutFileEraser(overILogger1);
							}

							var singletonIShortcutFileEraser = _singletonShortcutFileEraser;
							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonServiceHostConfiguration is null)
							{
								_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
							}

							string directoryPath;
							// The shortcut directory comes from the icons directory for the
							// configured `Product:SettingsDirectoryName`. It is resolved only the
							// first time the provider is created.
							if (_singletonShortcutPathProvider is null)
							{
								directoryPath = MSEnvironment.GetIconsDirectory(_singletonServiceHostConfiguration["Product:SettingsDirectoryName"]);
								string shortcutDirectoryPath = Path.Combine(directoryPath);
								_singletonShortcutPathProvider = new ShortcutPathProvider(shortcutDirectoryPath);
							}

							if (_singletonShortcutFileService is null)
							{
								_singletonShortcutFileService = new ShortcutFileService(overILogger1);
							}

							if (_singletonShortcutFileInfoProvider is null)
							{
								_singletonShortcutFileInfoProvider = new ShortcutFileInfoProvider(_singletonShortcutFileService);
							}

							// `_singletonFunc` maps a package to a `RegistryPackageInfo` keyed by
							// the package's `Id.FullName`. It is applied once to
							// `MSPackage.Current`, so all consumers share the info for the running
							// package.
							if (_singletonFunc is null)
							{
								_singletonFunc =
									package =>

										new RegistryPackageInfo(package.Id.FullName);
							}

							if (_singletonIRegistryPackageInfo is null)
							{
								var func = _singletonFunc;
								_singletonIRegistryPackageInfo = func(MSPackage.Current);
							}

							if (_singletonPackageShortcutDiscovery is null)
							{
								_singletonPackageShortcutDiscovery = new PackageShortcutDiscovery(overILogger1, _singletonShortcutPathProvider, _singletonShortcutFileInfoProvider, _singletonIRegistryPackageInfo);
							}

							var singletonIPackageShortcutDiscovery = _singletonPackageShortcutDiscovery;
							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonServiceHostConfiguration is null)
							{
								_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
							}

							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							if (_singletonServiceHostConfiguration is null)
							{
								_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
							}

							Record_ILoggerFactory();

							// `_singletonILogger4` is read as it stands; nothing in this method
							// assigns it. The registry key path is the `DesktopShortcuts` sub-key
							// chosen by the deployment type. It is opened with `isLocalMachine:
							// false`.
							Record_MsRegistryService();
							if (_singletonPackageDesktopShortcutsRegistry is null)
							{
								var deploymentContext = _singletonDeploymentContext;
								var logger = _singletonILogger4;
								string path = new DefaultMsRegistryKeyNameProvider(deploymentContext.DeploymentType).GetSubKeyPath("DesktopShortcuts");
								_singletonPackageDesktopShortcutsRegistry =
									new PackageDesktopShortcutsRegistry(
										new MsRegistryKey(path, isLocalMachine: false),
										logger
									);
							}

							if (_singletonWindowsShortcutRegistryService is null)
							{
								_singletonWindowsShortcutRegistryService = new WindowsShortcutRegistryService(overILogger1, _singletonPackageDesktopShortcutsRegistry);
							}

							var singletonIWindowsShortcutRegistryService = _singletonWindowsShortcutRegistryService;
							// The same function and package info are checked again here. Both were
							// already set above, so the stored instances are reused.
							if (_singletonFunc is null)
							{
								_singletonFunc =
									package =>

										new RegistryPackageInfo(package.Id.FullName);
							}

							if (_singletonIRegistryPackageInfo is null)
							{
								var func = _singletonFunc;
								_singletonIRegistryPackageInfo = func(MSPackage.Current);
							}

							var singletonIRegistryPackageInfo = _singletonIRegistryPackageInfo;
							// `overILogger0` and `overILogger1` both hold `_singletonILogger`. The
							// cleaner therefore logs to the same service-host log as its
							// dependencies.
							_singletonPackageUninstallShortcutCleaner =
								new PackageUninstallShortcutCleaner(
									overILogger0,
									singletonIPackageUninstallDetector,
									singletonIShortcutFileEraser,
									singletonIPackageShortcutDiscovery,
									singletonIWindowsShortcutRegistryService,
									singletonIRegistryPackageInfo
								);
						}

						// `_singletonServiceHostSessionEndTracker2` is set to the very same
						// instance as `_singletonServiceHostSessionEndTracker`, not to a second
						// tracker.
						if (_singletonServiceHostSessionEndTracker2 is null)
						{
							if (_singletonServiceHostSessionEndTracker is null)
							{
								Record_Logger();
								_singletonServiceHostSessionEndTracker = new ServiceHostSessionEndTracker(_singletonILogger);
							}

							var singletonServiceHostSessionEndTracker = _singletonServiceHostSessionEndTracker;
							_singletonServiceHostSessionEndTracker2 = singletonServiceHostSessionEndTracker;
						}

						// The handlers are handed over in a fixed order: the shortcut cleaner
						// first, then the session-end tracker.
						var messageLoopHandlers = new ReadOnlyCollection<IWindowsMessageHandler>([_singletonPackageUninstallShortcutCleaner, _singletonServiceHostSessionEndTracker2]);
						_singletonServiceHostWindowsMessageLoop = new ServiceHostWindowsMessageLoop(_singletonILogger, _singletonLocalAppSettings, messageLoopHandlers);
					}
				}
			}

			return _singletonServiceHostWindowsMessageLoop;
		}

		#region Steps

		/// <summary>
		/// Unlike the other methods, this one is not cached. Each call returns a new pipeline
		/// tagged with `tag`. The steps inside it are built eagerly from the shared singletons.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal IStartupPipeline Record_DefaultStartupPipeline(string tag)
		{
			Record_Logger();
			// The logger is captured before the other calls. It is passed to the pipeline itself,
			// separately from the loggers given to the steps.
			ILogger localILogger = _singletonILogger;
			Record_PackageInstallConfigurationManager();

			var localCreateConfigurationDataFactory = new CreateConfigurationData(_singletonPackageInstallConfigurationManager);
			// The local factory function always returns the single step instance created above; it
			// never builds a new one per call.
			IStartupStep CreateConfigurationDataFactory() => localCreateConfigurationDataFactory;

			Record_SentryIOTelemetry();
			Record_Logger();
			Record_ServiceHostConfiguration();

			var localRaiseInitializationCompletedEvent = new RaiseInitializationCompletedEvent(_singletonSentryIOTelemetry, _singletonILogger, _singletonServiceHostConfiguration);
			IStartupStep RaiseInitializationCompletedEventFactory() => localRaiseInitializationCompletedEvent;

			Record_SentryIOTelemetry();

			Record_Logger();
			var localRaiseMsixMigrationFinishedEvent = new RaiseMsixMigrationFinishedEvent(_singletonSentryIOTelemetry, _singletonILogger);
			IStartupStep RaiseMsixMigrationFinishedEventFactory() => localRaiseMsixMigrationFinishedEvent;

			// Step order is fixed: create configuration data, then raise the
			// initialization-completed event, then raise the MSIX-migration-finished event.
			var steps = new ReadOnlyCollection<Func<IStartupStep>>([CreateConfigurationDataFactory, RaiseInitializationCompletedEventFactory, RaiseMsixMigrationFinishedEventFactory]);
			return new StartupPipeline(tag, steps, localILogger);
		}

		#endregion

		#region Logging

		/// <summary>
		/// Creates the logger factory from the host configuration. It first creates the deployment
		/// context and configuration if either is missing. This method takes no lock of its own; in
		/// this file it is reached from `Record_Logger` while `_lock` is held, and also from the
		/// message-loop builder and `Record_PackageUpdaterLogger`.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_ILoggerFactory()
		{
			if (_singletonServiceLoggerFactory is null)
			{
				if (_singletonServiceHostConfiguration is null)
				{
					if (_singletonDeploymentContext is null)
					{
						_singletonDeploymentContext = new DeploymentContext();
					}

					_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
				}

				_singletonServiceLoggerFactory = new ServiceLoggerFactory(_singletonServiceHostConfiguration);
			}
		}

		/// <summary>
		/// Creates the main service-host logger with a double-checked lock. The configuration and
		/// factory are ensured first, because the log path needs the configuration.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_Logger()
		{
			if (_singletonILogger is null)
			{
				lock (_lock)
				{
					if (_singletonILogger is null)
					{
						if (_singletonServiceHostConfiguration is null)
						{
							if (_singletonDeploymentContext is null)
							{
								_singletonDeploymentContext = new DeploymentContext();
							}

							_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
						}

						Record_ILoggerFactory();
						var serviceHostConfiguration = _singletonServiceHostConfiguration;
						var loggerFactory = _singletonServiceLoggerFactory;
						// For example, if `GetLogsDirectory` returns directory D for the
						// `Product:SettingsDirectoryName` value, this logger writes to
						// `D\service-host.log.txt`.
						var logPath = Path.Combine(MSEnvironment.GetLogsDirectory(serviceHostConfiguration["Product:SettingsDirectoryName"]), "service-host.log.txt");
						_singletonILogger = loggerFactory.CreateLogger(logPath);
					}
				}
			}
		}

		/// <summary>
		/// Creates the telemetry runtime once. Its parameters are the `Product:ApplicationId` and
		/// `Product:TelemetryHost` settings plus the deployment type's name. The runtime is
		/// recorded in `_disposables`.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_TelemetryRuntime()
		{
			if (_singletonTelemetryRuntime is null)
			{
				if (_singletonDeploymentContext is null)
				{
					_singletonDeploymentContext = new DeploymentContext();
				}

				if (_singletonServiceHostConfiguration is null)
				{
					if (_singletonDeploymentContext is null)
					{
						_singletonDeploymentContext = new DeploymentContext();
					}

					_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
				}

				Record_Logger();
				var deploymentContext = _singletonDeploymentContext;
				var configuration = _singletonServiceHostConfiguration;
				// The logger is ensured and read, but it is not passed into the runtime
				// parameters.
				var _ = _singletonILogger;
				// The final argument is a predicate that returns true for every input.
				var runtimeParameters = new TelemetryRuntimeParameters(configuration["Product:ApplicationId"],
					configuration["Product:TelemetryHost"],
					deploymentContext.DeploymentType.GetDeploymentTypeName(),
					_ => true);
				_singletonTelemetryRuntime = new TelemetryRuntime(runtimeParameters);
				_disposables[_disposeIndex++] = _singletonTelemetryRuntime;
			}
		}

		/// <summary>
		/// Creates the `SentryIOTelemetry` wrapper under the shared lock. Its constructor takes no
		/// arguments, so the telemetry runtime is created first, inside the same lock, to keep that
		/// order.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_SentryIOTelemetry()
		{
			if (_singletonSentryIOTelemetry is null)
			{
				lock (_lock)
				{
					if (_singletonSentryIOTelemetry is null)
					{
						Record_TelemetryRuntime();
						var _ = _singletonTelemetryRuntime;
						_singletonSentryIOTelemetry = new SentryIOTelemetry();
					}
				}
			}
		}

		/// <summary>
		/// Creates a second logger, `_singletonILogger2`, from the same factory. It writes to
		/// `package-updater-service.log.txt` in the same logs directory. It takes no lock itself;
		/// the client proxy below calls it while holding `_lock`.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_PackageUpdaterLogger()
		{
			if (_singletonILogger2 is null)
			{
				if (_singletonServiceHostConfiguration is null)
				{
					if (_singletonDeploymentContext is null)
					{
						_singletonDeploymentContext = new DeploymentContext();
					}

					_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
				}

				Record_ILoggerFactory();
				var serviceHostConfiguration = _singletonServiceHostConfiguration;
				var loggerFactory = _singletonServiceLoggerFactory;
				var logPath = Path.Combine(MSEnvironment.GetLogsDirectory(serviceHostConfiguration["Product:SettingsDirectoryName"]), "package-updater-service.log.txt");
				_singletonILogger2 = loggerFactory.CreateLogger(logPath);
			}
		}

		/// <summary>
		/// Combines the package-updater logger with the shared telemetry into one
		/// `PackageUpdaterLogger`. It uses a double-checked lock, like `Record_Logger`.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_PackageUpdaterLoggerClientProxy()
		{
			if (_singletonPackageUpdaterLogger is null)
			{
				lock (_lock)
				{
					if (_singletonPackageUpdaterLogger is null)
					{
						Record_PackageUpdaterLogger();
						Record_SentryIOTelemetry();
						var logger = _singletonILogger2;
						var telemetry = _singletonSentryIOTelemetry;
						_singletonPackageUpdaterLogger = new PackageUpdaterLogger(logger, telemetry);
					}
				}
			}
		}
		#endregion


		#region Configuration

		/// <summary>
		/// Creates a reloading XML document provider. The configuration path is chosen by
		/// `TestConfigurationPathProvider` from the deployment type.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_ReloadingXDocumentProvider()
		{
			if (_singletonReloadingXDocumentProvider is null)
			{
				if (_singletonDeploymentContext is null)
				{
					_singletonDeploymentContext = new DeploymentContext();
				}

				if (_singletonXDocumentLoader is null)
				{
					// The XML loader is given a `NullLogger` rather than the service-host logger.
					// It is therefore created without first needing configuration or a log path.
					_singletonXDocumentLoader = new XDocumentLoader(new NullLogger());
				}

				string testConfigPath = TestConfigurationPathProvider.GetConfigurationPath(_singletonDeploymentContext.DeploymentType);
				var xmlLoader = _singletonXDocumentLoader;
				_singletonReloadingXDocumentProvider = new ReloadingXDocumentProvider(xmlLoader, testConfigPath);
			}
		}

		/// <summary>
		/// Creates the update-channel provider from the `Product:Name` configuration value. The
		/// configuration and deployment context are created first if missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_UpdateChannelTypeProvider()
		{
			if (_singletonUpdateChannelTypeProvider is null)
			{
				if (_singletonServiceHostConfiguration is null)
				{
					if (_singletonDeploymentContext is null)
					{
						_singletonDeploymentContext = new DeploymentContext();
					}

					_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
				}

				var configuration = _singletonServiceHostConfiguration;
				_singletonUpdateChannelTypeProvider = new UpdateChannelTypeProvider(configuration["Product:Name"]);
			}
		}
		#endregion

		#region Installer
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_DefaultInstallConfigurationDataGenerator()
		{
			if (_singletonDefaultInstallConfigurationDataGenerator is null)
			{
				// Both module collections start empty, so the generator's default product-modules
				// pair holds no modules.
				IReadOnlyCollection<string> defaultModules = [];
				IReadOnlyCollection<string> defaultProductModules = [];
				_singletonDefaultInstallConfigurationDataGenerator = new DefaultInstallConfigurationDataGenerator(new DefaultProductModulesPair(defaultModules, defaultProductModules));
			}
		}

		/// <summary>
		/// Creates the install-configuration manager. It first ensures, once each, the logger,
		/// telemetry, two factories, the file-backed data store and the app-installer data source.
		/// Then it ensures the host configuration and passes all seven to the manager.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void Record_PackageInstallConfigurationManager()
		{
			if (_singletonPackageInstallConfigurationManager is null)
			{
				Record_Logger();
				Record_SentryIOTelemetry();
				if (_singletonInstallConfigurationDataSourceFactory is null)
				{
					Record_Logger();
					_singletonInstallConfigurationDataSourceFactory = new InstallConfigurationDataSourceFactory(_singletonILogger);
				}

				if (_singletonInstallConfigurationNonTransientDataStoreFactory is null)
				{
					Record_Logger();
					_singletonInstallConfigurationNonTransientDataStoreFactory = new InstallConfigurationNonTransientDataStoreFactory(_singletonILogger);
				}

				if (_singletonFileInstallConfigurationDataStore is null)
				{
					Record_Logger();
					Record_DefaultInstallConfigurationDataGenerator();
					var logger = _singletonILogger;
					var defaultInstallConfigurationDataGenerator = _singletonDefaultInstallConfigurationDataGenerator;
					// The file store reads and writes at
					// `FilePathConstants.InstallConfigurationDataFilePath`. It falls back on the
					// default generator, which holds empty module lists.
					_singletonFileInstallConfigurationDataStore = new FileInstallConfigurationDataStore(logger,
						defaultInstallConfigurationDataGenerator,
						FilePathConstants.InstallConfigurationDataFilePath,
						100,
						10);
				}

				if (_singletonAppInstallerInstallConfigurationDataSource is null)
				{
					Record_Logger();
					Record_SentryIOTelemetry();
					_singletonAppInstallerInstallConfigurationDataSource = new AppInstallerInstallConfigurationDataSource(_singletonILogger, _singletonSentryIOTelemetry);
				}

				if (_singletonServiceHostConfiguration is null)
				{
					if (_singletonDeploymentContext is null)
					{
						_singletonDeploymentContext = new DeploymentContext();
					}

					_singletonServiceHostConfiguration = new ServiceHostConfiguration(_singletonDeploymentContext);
				}

				// By this point every argument has been assigned above in this method, or already
				// existed before the call.
				_singletonPackageInstallConfigurationManager = new PackageInstallConfigurationManager(_singletonILogger,
					_singletonSentryIOTelemetry,
					_singletonInstallConfigurationDataSourceFactory,
					_singletonInstallConfigurationNonTransientDataStoreFactory,
					_singletonFileInstallConfigurationDataStore,
					_singletonAppInstallerInstallConfigurationDataSource,
					_singletonServiceHostConfiguration);
			}
		}
		#endregion
	}
}
