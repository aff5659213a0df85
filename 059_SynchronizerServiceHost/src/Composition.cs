/*
 * Supplies the Pure.DI bindings specific to this service host; Pure.DI reads the Setup call at
 * build time to generate the rest of the partial Composition. The graph inherits everything from
 * the shared composition and adds the package updater, the close notifier, configuration, a
 * background task definition, a notifications descriptor, app package info, three startup steps
 * and the registry and analytics constants.
 */
namespace Synchronizer.ServiceHost;

using QuareFen;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core;
using QuareFen.Core.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Notifications.Service;
using QuareFen.PackageUpdater.Service;
using QuareFen.Services;
using QuareFen.Services.Configuration;
using QuareFen.Services.Execution;
using QuareFen.Services.FaultHandling;
using QuareFen.Services.Logging;
using QuareFen.Services.MicroServices;
using QuareFen.Services.SessionManagement;
using QuareFen.Services.StartupSteps;
using QuareFen.Telemetry;
using QuareFen.Telemetry.SentryIO;
using QuareFen.TagManagerDownloader.Service;
using QuareFen.Windows;
using QuareFen.Windows.ABTests;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.Appx;
using QuareFen.Windows.BackgroundTasks;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Installer;
using QuareFen.Windows.Packages;
using QuareFen.Windows.Shortcuts;
using QuareFen.Windows.Threading;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using Pure.DI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using static Pure.DI.Lifetime;

[ExcludeFromCodeCoverage]
internal partial class Composition
{
    /// <summary>
    /// The tags None, 1 and 2 let three Func&lt;IStartupStep&gt; bindings coexist. Each lambda
    /// resolves its step once, when the Func is built, so every call of that Func returns the same
    /// instance.
    /// </summary>
    private void Setup() =>
        DI.Setup("Composition")
        .DependsOn("ServiceHost.SharedComposition")

        // QuareFen.PackageUpdater.Service
        .Bind().As(Transient).To<PackageUpdaterService>()
        .Bind<IAppCloseNotifier>().As(Singleton).To<SynchronizerAppCloseNotifier>()
        .Bind<IReadOnlyConfiguration>().As(Singleton).To<ServiceHostConfiguration>()

        // QuareFen.Windows.BackgroundTasks
        .Bind<BackgroundTaskDefinition>("DisasterRecoveryBackgroundTaskDefinition").To<DisasterRecoveryBackgroundTaskDefinition>()

        // QuareFen.Services
        .Bind("NotificationsServiceDescriptor").To<ServiceDescriptor>(ctx =>
        {
            // Injecting a Func instead of a NullService defers creating the service until the
            // descriptor invokes the factory.
            ctx.Inject(out Func<NullService> nullService);
            // This relies on delegate covariance: NullService must be a reference type
            // implementing IService for this assignment to compile.
            Func<IService> factory = nullService;
            // The "NotificationsService" name is therefore paired with a NullService factory, and
            // the descriptor is reachable only through the "NotificationsServiceDescriptor" tag.
            return new ServiceDescriptor("NotificationsService", factory);
        })

        // QuareFen.Windows.Packages
        .Bind<IAppInfoProvider>().As(Singleton).To<AppInfoProvider>(ctx => new AppInfoProvider("com.quarefen.windows.appx.galletra", "GalleTra.Package"))

        // QuareFen.Services.StartupSteps
        .Bind<Func<IStartupStep>>().To<Func<IStartupStep>>(ctx => { ctx.Inject(out CreateConfigurationData createConfigurationDataFactory); return () => createConfigurationDataFactory; })
        .Bind<Func<IStartupStep>>(1).To<Func<IStartupStep>>(ctx => { ctx.Inject(out RaiseInitializationCompletedEvent factory); return () => factory; })
        .Bind<Func<IStartupStep>>(2).To<Func<IStartupStep>>(ctx => { ctx.Inject(out RaiseMsixMigrationFinishedEvent factory); return () => factory; })

        // MSTelreZo : QuareFen.Constants
        .Bind<ProductRegistryPair>().As(Singleton).To<ProductRegistryPair>(ctx => WindowsRegistryConstants.TelreZoPair)


        // MSTelreZo : QuareFen.Constants.Analytics
        .Bind<DefaultAnalyticsConfiguration>().As(Singleton).To<DefaultAnalyticsConfiguration>(ctx => DefaultAnalyticsConfigurations.TelreZo)
        ;
}
