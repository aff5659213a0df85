/*
 * Registers the spreadsheet application's services into a new application-wide service scope at
 * startup. Setup fills that scope's service collection in a fixed sequence: a few Sheets-specific
 * services, then the settings and shared registrations, the spreadsheet registrations, the set
 * chosen by how the app was deployed, the recent-files repository, and last the usage-survey
 * display manager. The private helpers only add registrations to the collection passed to them and
 * share no other state.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Windows.Threading;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Wpf.Controls.Callouts;
using MiraLor;
using MiraLor.Controls;
using MiraLor.Controls.Booting;
using MiraLor.Controls.CreateDocumentPane;
using MiraLor.Controls.Crashes;
using MiraLor.Controls.DesktopMessages;
using MiraLor.Controls.Dialogs.EstimatedStorageRequiredDialog;
using MiraLor.Controls.Dialogs.NoHyperLinksDialog;
using MiraLor.Controls.Dialogs.WhiteMainBarFeedbackMenu;
using MiraLor.Controls.DocumentTypePanes;
using MiraLor.Controls.DuplicatedFilePane;
using MiraLor.Controls.FormatDialogs;
using MiraLor.Controls.Galleries;
using MiraLor.Controls.LibraryPicker;
using MiraLor.Controls.LockedFeatures.ToolButtons;
using MiraLor.Controls.Mobile.SlideMenu;
using MiraLor.Controls.Search;
using MiraLor.Controls.Search.SearchAndReplace;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.Controls.SurveyDuringUsage.AdvertisingInApps;
using MiraLor.Controls.SurveyDuringUsage.Cancel;
using MiraLor.Controls.SurveyDuringUsage.FeatureRequest;
using MiraLor.Controls.SurveyDuringUsage.GiveFeedback;
using MiraLor.Dialogs;
using MiraLor.Dialogs.Save;
using MiraLor.Dialogs.ShareDocumentDialog;
using MiraLor.Fonts.Rendering;
using MiraLor.LockedFeatures;
using MiraLor.LockedFeatures.NotificationProvider;
using MiraLor.NewFeatures;
using MiraLor.Notifications;
using MiraLor.NotificationsCenter;
using MiraLor.Recovery;
using MiraLor.Settings;
using MiraLor.SharePointIntegration;
using MiraLor.Storage.CloudFilesDeleted;
using MiraLor.Storage.Filestreams;
using MiraLor.Storage.FileStreams.Browsers;
using MiraLor.Template.Download;
using MiraLor.Templates;
using MiraLor.Trial;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using OfficeSuite.Util;
using Prism.Events;
using SpreadsheetApp.Controls;
using SpreadsheetApp.Controls.Home;
using SpreadsheetApp.Controls.QuickPagesMode;
using SpreadsheetApp.Controls.TaskBar;
using SpreadsheetApp.Startup;
using SpreadsheetApp.Views;
using SpreadsheetApp.Views.BackStage.MinimalBackStage;
using SpreadsheetApp.Views.BackStage.MinimalBackStage.Buttons;
using SpreadsheetApp.Views.Bootstrapping;
using SpreadsheetApp.Views.DesktopMessages;
using SpreadsheetApp.Views.Elements.NameBox;
using SpreadsheetApp.Views.Popups;
using SpreadsheetApp.Views.Popups.Dialogs;
using SpreadsheetApp.Views.ShareToMobile;
using SpreadsheetApp.Views.SlideMenu;
using SpreadsheetApp.Views.Requests;
using SpreadsheetApp.Views.Settings;
using SpreadsheetApp.Views.StartPage;
using SpreadsheetApp.Views.StartPage.StartPageOptions;
using SpreadsheetApp.Views.TabBar;
using SpreadsheetApp.Views.TitleBarExtention;
using SpreadsheetApp.Views.ToolBar;
using SpreadsheetApp.Views.WelcomeOnboarding;
using SpreadsheetApp.Views.WelcomeOnboarding.Onboarding.Onboarding4;
using Spreadsheet;
using Spreadsheet.LockedFeatures;
using Spreadsheet.Settings;
using Spreadsheet.Template.Cloud;
namespace SpreadsheetApp.DIConfig
{
    /// <summary>
    /// Name says it all.
    /// Actual registration of dependencies.
    /// </summary>
    public static class DependencyConfig
    {
        /// <summary>
        /// This is a bare file name: RegisterCommonDependencies joins it onto
        /// PathConstants.ApplicationDataDirectory to form the full settings file path passed to the
        /// settings registrations.
        /// </summary>
        private const string ApplicationSettingsPath = "sheets-settings.dat";

        /// <summary>
        /// Each call creates a fresh application scope, adds every registration to its Services
        /// collection and returns nothing.
        /// </summary>
        public static void Setup()
        {
            var scope = ServiceScope.CreateApplicationScope();
            var services = scope.Services;

            // Transient registrations yield a new instance each time they are resolved, while the
            // two callout services below are singletons shared by every consumer.
            services.AddTransient<WhatIsNewFeatures, SheetsWhatIsNew>();
            services.AddSingleton<ICalloutService<CalloutSettings>, CalloutService>();
            services.AddSingleton<IInfoCalloutService, InfoCalloutService>();
            services.AddTransient<MiraLor.Controls.Dialogs.WelcomeOnboarding.IWelcomeDialogData, ExcelWelcomeDialogData>();

            RegisterCommonDependencies(services);
            services.RegisterSpreadsheetDependencies();
            RegisterPlatformSpecificDependencies(services);

            services.RegisterRecentFilesRepository();

            services.AddTransient<ISurveyDuringUsageDisplayManager, SurveyDuringUsageDisplayManager>();
        }

        private static void RegisterCommonDependencies(IServiceCollection services)
        {
            // The factory ignores its provider argument and passes four path constants by
            // position: the shared settings data file, the Sheets data file, the shared settings
            // file and the Sheets settings file, so reordering them would change which path each
            // constructor parameter receives.
            services.AddSingleton<IApplicationSettingsMigrator>(provider =>
                new Spreadsheet.Settings.Migrations.SheetsSettingsMigrator(
                    PathConstants.SharedSettingDataFile,
                    PathConstants.SheetsSettingDataFile,
                    PathConstants.SharedSettingFile,
                    PathConstants.SheetsSettingFile));

            // Example: if the data directory is D, Path.Combine inserts the separator and yields
            // D\sheets-settings.dat on Windows.
            services.RegisterApplicationSettingsDependencies(Path.Combine(PathConstants.ApplicationDataDirectory, ApplicationSettingsPath));

            // The shared registrations receive ProcessType.Spreadsheet as their process kind.
            services.RegisterCommonDependencies(ProcessType.Spreadsheet);
        }

        private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
        {
            // The value is read once into a local so that every check below tests the same value.
            DeploymentType deploymentType = DeploymentTypeDetector.DeploymentType;

            // A Store build gets the package registrations and the Store set with the feedback tag
            // "OS-Windows-Uwp". It skips the desktop-and-side-loading set entirely.
            if (deploymentType.IsMicrosoftStore())
            {
                services.RegisterCommonPackageDependencies();
                services.RegisterCommonMicrosoftStoreDependencies(addProductificationSupport: true, addCareers: true, feedbackType: "OS-Windows-Uwp");
            }
            else
            {
                // Every build that is not from the Store gets this shared set first. Example: a
                // side-loaded build makes three calls, this one, the side-loading set tagged
                // "OS-Windows-Wpf" and then the package set, while a desktop build makes this one
                // plus the desktop set. A type that matches neither check gets only this call.
                services.RegisterCommonDesktopAndSideLoadingDependencies(withReceiveFilesFromLink: true, withErrorHandlingServices: true);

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
