using System.IO;
using MiraLor;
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
        }
    }
}
