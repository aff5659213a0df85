using System.IO;
using CommonServiceLocator;
using MiraLor;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.BrivoVia.Features;
using OfficeSuite.Localization;
using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;

namespace AutoUpdate.DIConfig
{
    /// <summary>
    /// Registers the updater's services, in the form of the programs' registrations; the updater's
    /// OnStartup runs it before its service locator lookups.
    /// </summary>
    public static class DependencyConfig
    {
        private const string ApplicationSettingsPath = "autoupdate-settings.dat";

        public static void Setup()
        {
            IServiceScope scope = ServiceScope.CreateApplicationScope();
            var services = scope.Services;

            services.RegisterApplicationSettingsDependencies(Path.Combine(
                PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));
            services.RegisterCommonDependencies(ProcessType.AutoUpdate);
            // The updater's start reads its string tables, the suite's features and the app's identity.
            services.AddLocalizations(new IResourceManager[] { new SharedResourceManager(), new InternationalResourceManager() });
            services.AddTransient<IProductFeatures, OfficeSuiteFeatures>();
            services.AddTransient<IAppInfo>(sp => sp.GetService<BrivoViaAppInfo>());

            var deploymentType = DeploymentTypeDetector.DeploymentType;
            if (deploymentType.IsMicrosoftStore())
            {
                services.RegisterCommonPackageDependencies();
                services.RegisterCommonMicrosoftStoreDependencies(true, true, "OS-Windows-Uwp");
            }
            else
            {
                services.RegisterCommonDesktopAndSideLoadingDependencies(true, true);
                if (deploymentType.IsSideLoading())
                {
                    services.RegisterCommonSideLoadingDependencies("OS-Windows-Wpf");
                    services.RegisterCommonPackageDependencies();
                }
                else if (deploymentType.IsDesktop())
                {
                    services.RegisterCommonDesktopDependencies();
                }
            }

            // The updater's notifications and dialogs localize their keys over its string tables.
            LocalizersRegistry.ActiveLocalizer = id =>
                ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>().GetString(id) ?? id;
        }
    }
}
