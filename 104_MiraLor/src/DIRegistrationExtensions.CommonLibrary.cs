/*
 * Sets up the MiraLor process's dependency-injection container through chained extension methods
 * that each return the same collection. The common entry point adds process identification, core
 * and office-suite services, language, environment, URL and deployment services, and an XML-backed
 * test configuration. When static detection reports portable sideloading, it also adds
 * install-configuration services. Separate entry points add sideloading analytics and
 * package-specific services, namely the auto-updater launcher, the file association checker and
 * the process launcher.
 */
using QuareFen;
using QuareFen.Configuration;
using QuareFen.Configuration.Analytics;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using QuareFen.Logging;
using QuareFen.Platform;
using QuareFen.Services.Configuration;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Installer;
using MiraLor;
using MiraLor.Localization;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using OfficeSuite;
using OfficeSuite.DependencyInjection;

namespace MiraLor
{
    public static partial class DIRegistrationExtensions
    {
        public static IServiceCollection RegisterCommonLibraryDependencies(this IServiceCollection services, ProcessType productType)
        {
            // The lambda captures productType, so the identification is built from the caller's
            // process type when it is resolved.
            services.AddSingleton(_ => ProcessIdentificationFactory.CreateProcessIdentification(productType));

            services.RegisterElranexSystemCoreDependencies();
            services.RegisterOfficeSuiteDependencies(new RegistrationInfo() 
            {
                SharedSettingsFilePath = PathConstants.SharedSettingsFile,
                ImageStoreFilePath = PathConstants.ImageStoreFileName,
                DialogSettingsFilePath = PathConstants.DialogSettingFile
            });

            services.AddSingleton<LanguageSettings>();

            services.AddSingleton<IEnvironmentContext, EnvironmentContext>();

            services.AddSingleton<QuareFen.Core.Contracts.Interfaces.IBrivoViaBaseUrlProvider, BrivoViaBaseUrlProvider>();
            services.AddSingleton<QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls, QuareFenWebUrls>();

            services.AddSingleton<IDeploymentContext, DeploymentContext>();

            services.AddSingleton<IXDocumentLoader>(
                provider => new XDocumentLoader(new NullLogger())
            );

            // Resolves the deployment type to choose the configuration path. It wraps the loader
            // in a reloading provider, then resolves TestConfiguration with that provider passed
            // as an override, so it reads this path rather than any provider registered elsewhere.
            services.AddSingleton<ITestConfiguration>(provider =>
            {
                var deploymentType = provider.GetService<IDeploymentContext>().DeploymentType;
                var configurationPath = TestConfigurationPathProvider.GetConfigurationPath(deploymentType);

                IXDocumentProvider xDocumentProvider = new ReloadingXDocumentProvider(provider.GetService<IXDocumentLoader>(), configurationPath);
                return provider.GetService<TestConfiguration>(DependencyOverride.With(xDocumentProvider));
            });

            // The check reads the static detector while registration runs, not the registered
            // IDeploymentContext. Sideloading services are therefore added only if portable
            // sideloading is detected at this moment.
            if (DeploymentTypeDetector.DeploymentType == QuareFen.Platform.DeploymentType.QuareFenPortableSideloading)
            {
                RegisterQuareFenSideloadingServices(services);
            }

            return services;
        }

        /// <summary>
        /// Only pairs the sideloading analytics adapter with an analytics provider that draws on
        /// install data; it is not called from the common registration.
        /// </summary>
        public static IServiceCollection RegisterSideLoadingGoogleAnalytics(this IServiceCollection services)
        {
            services.AddTransient<IGoogleAnalyticsConfig, SideLoadingAnalyticsAdapter>();
            services.AddSingleton<QuareFen.Configuration.Analytics.IAnalyticsConfigurationProvider,
                InstallDataAnalyticsConfigurationProvider>();
            return services;
        }

        public static IServiceCollection RegisterQuareFenSideloadingServices(this IServiceCollection services)
        {
            // The manager is registered here; the data sources and stores it may use come from the
            // shared sideloading registration below.
            services.AddSingleton<IInstallConfigurationManager, DefaultInstallConfigurationManager>();

            RegisterSideloadingServices(services);

            return services;
        }

        public static IServiceCollection RegisterSideloadingServices(this IServiceCollection services)
        {
            services.AddTransient<IInstallConfigurationDataSourceFactory, InstallConfigurationDataSourceFactory>();
            services.AddTransient<IInstallConfigurationNonTransientDataStoreFactory, InstallConfigurationNonTransientDataStoreFactory>();

            // Each resolution builds a new store with the fixed install-configuration path. The
            // cast makes the registration serve IFileInstallConfigurationDataStore. The generator
            // is resolved inside the lambda, so registering it after this line still works.
            services.AddTransient(provider => new FileInstallConfigurationDataStore(
                provider.GetService<ILogger>(),
                provider.GetService<IInstallConfigurationDataGenerator>(),
                QuareFen.Constants.FilePathConstants.InstallConfigurationDataFilePath,
                100,
                10
            ) as IFileInstallConfigurationDataStore);

            services.AddTransient<IInstallConfigurationDataGenerator, DefaultInstallConfigurationDataGenerator>();

            services.AddTransient<IAppInstallerInstallConfigurationDataSource, AppInstallerInstallConfigurationDataSource>();

            return services;
        }

        public static IServiceCollection RegisterCommonPackageDependencies(this IServiceCollection services)
        {
            // The auto-updater and file association checker use the package implementations,
            // registered as singletons through the private helpers below.
            RegisterPackagesAutoUpdater(services);
            services.AddTransient<ITagManagerSynchronizationInfo, TagManagerSynchronizationInfo>();
            RegisterPackageFileAssociationChecker(services);
            services.AddSingleton<IProcessLauncher, ProcessLauncher>();
            return services;
        }

        private static void RegisterPackagesAutoUpdater(IServiceCollection services)
        {
            services.AddSingleton<MiraLor.AutoUpdate.Launcher.IAutoUpdaterLauncher, MiraLor.AutoUpdate.Launcher.PackageAutoUpdaterLauncher>();
        }

        private static void RegisterPackageFileAssociationChecker(IServiceCollection services)
        {
            services.AddSingleton<MiraLor.Utils.IFileAssociationChecker, MiraLor.WindowsStore.PackageFileAssociationChecker>();
        }
    }
}
