using System.IO;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using MiraLor;

namespace PowerPoint.DIConfig;

/// <summary>
/// Registers the presentations program's services, in the form of the spreadsheet's registration.
/// </summary>
public static class DependencyConfig
{
    /// <summary>
    /// Relative file name, joined under ApplicationDataDirectory when settings are registered.
    /// </summary>
    private const string ApplicationSettingsPath = "slides-settings.dat";

    public static void Setup()
    {
        IServiceScope scope = ServiceScope.CreateApplicationScope();
        var services = scope.Services;

        services.AddSingleton<MiraLor.LockedFeatures.ILockedFeatures, PowerpointLockedFeatures>();
        services.AddTransient<MiraLor.Controls.Dialogs.WelcomeOnboarding.IWelcomeDialogData, SlidesWelcomeDialogData>();
        services.AddTransient<MiraLor.Controls.Dialogs.Trial.TrialWithoutCard.ITrialDialogData, SlidesTrialDialogData>();
        services.RegisterApplicationSettingsDependencies(Path.Combine(
            PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));
        services.RegisterCommonDependencies(ProcessType.Slides);
        services.RegisterThemesDependencies<QuareFen.Wpf.Controls.Themes.ThemesSettings, MiraLor.Themes.DocumentThemeResources, QuareFen.Wpf.Controls.Themes.MultipleThemesSupport, SynchronizerApp.SynchronizerImageLibrary>();
        RegisterPlatformSpecificDependencies(services);

        var recentFileFilter = new MiraLor.RecentFiles.DataFilters.RecentFileFilter("slides");
        recentFileFilter.AddSupportedExtensions(PowerPoint.Utils.SlidesSupportedExtensions.AllSupportedExtensions);
        services.RegisterRecentFilesRepository(recentFileFilter);
        services.RegisterFileMenuTemplates(QuareFen.Windows.Packages.PackageResourcesTemplatesPaths.SlidesTemplates, PowerPoint.Utils.SlidesSupportedExtensions.AllSupportedExtensions);
        services.AddTransient<MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageDisplayManager, MiraLor.Controls.SurveyDuringUsage.SurveyDuringUsageDisplayManager>();
        services.AddTransient<MiraLor.NewFeatures.WhatIsNewFeatures, SlidesWhatIsNew>();
    }

    private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
    {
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
