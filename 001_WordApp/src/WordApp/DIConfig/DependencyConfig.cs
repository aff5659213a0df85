using System.IO;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;
using MiraLor;
using MiraLor.LockedFeatures;
using WordApp.Settings.Migrations;

namespace WordApp.DIConfig;

/// <summary>
/// Registers the word processor's services, in the form of the spreadsheet's registration.
/// </summary>
public static class DependencyConfig
{
    /// <summary>
    /// Relative file name, joined under ApplicationDataDirectory when settings are registered.
    /// </summary>
    private const string ApplicationSettingsPath = "documents-settings.dat";

    public static void Setup()
    {
        IServiceScope scope = ServiceScope.CreateApplicationScope();
        var services = scope.Services;

        RegisterCommonDependencies(services);
        RegisterPlatformSpecificDependencies(services);

        var recentFileFilter = new MiraLor.RecentFiles.DataFilters.RecentFileFilter("documents");
        recentFileFilter.AddSupportedExtensions(WordApp.Utils.DocumentsSupportedExtensions.AllSupportedExtensions);
        services.RegisterRecentFilesRepository(recentFileFilter);
        services.RegisterFileMenuTemplates(QuareFen.Windows.Packages.PackageResourcesTemplatesPaths.DocumentsTemplates, WordApp.Utils.DocumentsSupportedExtensions.AllSupportedExtensions);
        services.AddTransient<MiraLor.Controls.SurveyDuringUsage.ISurveyDuringUsageDisplayManager, MiraLor.Controls.SurveyDuringUsage.SurveyDuringUsageDisplayManager>();
        services.AddTransient<MiraLor.NewFeatures.WhatIsNewFeatures, WordApp.Settings.DocumentsWhatIsNew>();
    }

    private static void RegisterCommonDependencies(IServiceCollection services)
    {
        services.AddSingleton<IApplicationSettingsMigrator>(provider =>
            new DocumentsSettingsMigrator(PathConstants.SharedSettingDataFile, PathConstants.DocumentsSettingDataFile,
                PathConstants.SharedSettingFile, PathConstants.DocumentsSettingFile));
        services.RegisterApplicationSettingsDependencies(Path.Combine(
            PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));
        services.RegisterCommonDependencies(ProcessType.Documents);
        services.RegisterThemesDependencies<QuareFen.Wpf.Controls.Themes.ThemesSettings, MiraLor.Themes.DocumentThemeResources, QuareFen.Wpf.Controls.Themes.MultipleThemesSupport, SynchronizerApp.SynchronizerImageLibrary>();
        services.AddSingleton<ILockedFeatures, WordLockedFeatures>();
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
