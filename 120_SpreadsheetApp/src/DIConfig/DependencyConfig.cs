/*
 * Registers the spreadsheet application's services at startup. Setup adds the registrations that
 * belong only to this app, then calls the shared, spreadsheet and platform-specific registration
 * helpers in that order. It then sets up recent-file filtering and file-menu templates. The
 * platform helpers are chosen from the detected deployment type.
 */
using System.IO;
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.Controls.SurveyDuringUsage;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Settings;
using OfficeSuite.Settings.Migrations;
using MiraLor;
using MiraLor.LockedFeatures;
using MiraLor.NewFeatures;
using Spreadsheet;
using Spreadsheet.LockedFeatures;
using Spreadsheet.Settings;
using Spreadsheet.Settings.Migrations;
using Spreadsheet.ViewModels;
using ITrialDialogData = MiraLor.Controls.Dialogs.Trial.TrialWithoutCard.ITrialDialogData;

namespace SpreadsheetApp.DIConfig;

public static class DependencyConfig
{
    /// <summary>
    /// File name only. RegisterCommonDependencies joins it to the application data directory to get
    /// the settings file path.
    /// </summary>
    private const string ApplicationSettingsPath = "sheets-settings.dat";

    /// <summary>
    /// All registrations go into the services of the scope created below. The three helper calls
    /// add their registrations in the order shown.
    /// </summary>
    public static void Setup()
    {
        IServiceScope scope = ServiceScope.CreateApplicationScope();
        var services = scope.Services;
        
        // Registering dependencies present specifically in this project
        services.AddTransient<WhatIsNewFeatures, SheetsWhatIsNew>();
        // Both callout services are singletons, so every consumer that resolves either interface
        // shares one instance.
        services.AddSingleton<QuareFen.Wpf.Controls.Callouts.ICalloutService<QuareFen.Wpf.Controls.Callouts.CalloutSettings>,
            QuareFen.Wpf.Controls.Callouts.CalloutService>();
        services.AddSingleton<QuareFen.Wpf.Controls.Callouts.IInfoCalloutService, 
            QuareFen.Wpf.Controls.Callouts.InfoCalloutService>();
        services.AddTransient<IWelcomeDialogData, ExcelWelcomeDialogData>();
        services.AddTransient<ITrialDialogData, ExcelTrialDialogData>();
        // The premium features' texts, which the locked-feature dialogs and the conversions on open (104's
        // OfficeOpenFileConverter) read.
        services.AddSingleton<ILockedFeatures>(_ => new ExcelLockedFeatures(new ExcelRelatedFeatures()));

        RegisterCommonDependencies(services);
        services.RegisterSpreadsheetDependencies();
        RegisterPlatformSpecificDependencies(services);
            

        var recentFileFilter = new MiraLor.RecentFiles.DataFilters.RecentFileFilter("sheets");
        recentFileFilter.AddSupportedExtensions(Spreadsheet.Utils.SheetsSupportedExtensions.AllSupportedExtensions);
        services.RegisterRecentFilesRepository(recentFileFilter);
        services.RegisterFileMenuTemplates(QuareFen.Windows.Packages.PackageResourcesTemplatesPaths.SheetsTemplates, Spreadsheet.Utils.SheetsSupportedExtensions.AllSupportedExtensions);
        services.AddTransient<ISurveyDuringUsageDisplayManager, SurveyDuringUsageDisplayManager>();
    }
    
    /// <summary>
    /// The migrator is registered through a factory lambda, so it is built when it is resolved, not
    /// here. It gets both the shared and the sheets-specific paths, for the data files and for the
    /// settings files.
    /// </summary>
    private static void RegisterCommonDependencies(IServiceCollection services)
    {
        // Register settings
        services.AddSingleton<IApplicationSettingsMigrator>(provider =>
            new SheetsSettingsMigrator(PathConstants.SharedSettingDataFile, PathConstants.SheetsSettingDataFile,
                PathConstants.SharedSettingFile, PathConstants.SheetsSettingFile));
        services.RegisterApplicationSettingsDependencies(Path.Combine(
            PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));
        // ProcessType.Sheets tells the shared registrations which application process they serve.
        services.RegisterCommonDependencies(ProcessType.Sheets);
        services.RegisterThemesDependencies<QuareFen.Wpf.Controls.Themes.ThemesSettings, MiraLor.Themes.DocumentThemeResources, QuareFen.Wpf.Controls.Themes.MultipleThemesSupport, SynchronizerApp.SynchronizerImageLibrary>();
    }

    /// <summary>
    /// A Store deployment gets the package and Store registrations. Every other deployment first
    /// gets the desktop-and-sideloading registrations. Sideloading then also gets the sideloading
    /// and package registrations, and desktop gets the desktop registrations. A type that is
    /// neither keeps only the first group.
    /// </summary>
    private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
    {
        var deploymentType = DeploymentTypeDetector.DeploymentType;
        if (deploymentType.IsMicrosoftStore())
        {
            // MS Store
            services.RegisterCommonPackageDependencies();
            services.RegisterCommonMicrosoftStoreDependencies(true, true, "OS-Windows-Uwp");
        }
        else
        {
            // For all standalone apps, register the same dependencies
            services.RegisterCommonDesktopAndSideLoadingDependencies(true, true);

            if (deploymentType.IsSideLoading())
            {
                // Sideloading
                services.RegisterCommonSideLoadingDependencies("OS-Windows-Wpf");
                // Sideloaded builds register the package dependencies as the Store path does, but
                // after the sideloading ones.
                services.RegisterCommonPackageDependencies();
            }
            else if (deploymentType.IsDesktop())
            {
                // Desktop
                services.RegisterCommonDesktopDependencies();
            }
        }
    }
}
