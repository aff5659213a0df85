/*
 * Builds the application-scope service collection for the PDF viewer: common, theme and shared PDF
 * services first, then the deployment-dependent ones, then the viewer's own registrations. Setup
 * has to run before anything resolves these services. RegisterPlatformSpecificDependencies picks
 * one branch per deployment type, so Store, side-loaded and desktop builds each get their own
 * package, tag-manager and post-load registrations.
 */
using MiraLor;
using MiraLor.AppMode.ViewModeConfigProvider;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;
using MiraLor.Controls.SurveyDuringUsage;
using MiraLor.DialogServices;
using MiraLor.LockedFeatures;
using MiraLor.NewFeatures;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ViewMode;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using PDFCommon.DialogServices;
using PDFCommon.DIConfig;
using PDFCommon.LockedFeatures;
using PDFCommon.Settings;
using PDFViewerApp.Dialogs.Welcome;
using PDFViewerApp.PostLoadActions;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;

namespace PDFViewerApp.DIConfig
{
    internal static class DependencyConfig
    {
        public static void Setup()
        {
            // Creates the application scope and takes its collection; every registration below
            // goes into this one scope.
            IServiceCollection services = ServiceScope.CreateApplicationScope().Services;
            // The PDF viewer's process type picks the common services for this product.
            services.RegisterCommonDependencies(ProcessType.PdfViewer);
            // Theme registration is generic over the settings, resource, theme-support and
            // image-library types this viewer uses.
            services.RegisterThemesDependencies<QuareFen.Wpf.Controls.Themes.ThemesSettings, MiraLor.Themes.DocumentThemeResources, QuareFen.Wpf.Controls.Themes.MultipleThemesSupport, SynchronizerApp.SynchronizerImageLibrary>();
            services.RegisterPdfCommonServices();
            // Deployment-dependent services are registered between the shared PDF services and the
            // viewer-specific ones below.
            RegisterPlatformSpecificDependencies(services);
            
            // What Is New
            services.AddTransient<WhatIsNewFeatures, PdfWhatIsNew>();

            ////PDF specific View Mode
            services.AddTransient<IViewModeConfigurationProvider, DisabledViewModeConfigProvider>();

            // The feature locker is transient, while the locked-features texts below are one
            // shared instance built by a factory lambda.
            services.AddTransient<IFeatureLocker, PdfFeatureLocker>();
            // The premium features' texts, which 104's OfficeOpenFileConverter takes (the window asks it of each file but a PDF).
            services.AddSingleton<ILockedFeatures>(_ => new PdfLockedFeatures(new PDFViewerApp.LockedFeatures.PdfViewerRelatedFeatures()));

            // Supplies the fixed welcome onboarding content defined in PdfViewerWelcomeDialogData.
            services.AddTransient<IWelcomeDialogData, PdfViewerWelcomeDialogData>();

            // These are two separate singleton registrations, one keyed by the concrete type and
            // one by the interface.
            services.AddSingleton<PdfDialogService>();
            services.AddSingleton<IDialogsService, PdfDialogService>();

            // Recent-files storage is registered through the shared extension rather than by a
            // concrete type here.
            services.RegisterRecentFilesRepository();

            services.AddTransient<ISurveyDuringUsageDisplayManager, SurveyDuringUsageDisplayManager>();
        }

        private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
        {
            // Read once so every check below tests the same value.
            DeploymentType deploymentType = DeploymentTypeDetector.DeploymentType;
            
            // A Store deployment returns early, so none of the desktop or side-loading
            // registrations below apply to it.
            if (deploymentType.IsMicrosoftStore())
            {
                services.RegisterCommonPackageDependencies();
                services.RegisterCommonMicrosoftStoreDependencies(true, true);

                services.AddTransient<ITagManagerBoolProvider, UwpTagManagerConfigProvider>();
                
                services.AddTransient<IPostLoadActionsDirectorFactory, MiraLor.WindowsStore.PostloadActions.MicrosoftStorePostloadActionsDirectorFactory>();

                return;
            }

            // Every non-Store deployment, side-loaded or desktop, gets these shared registrations
            // before the branch-specific ones.
            services.RegisterCommonDesktopAndSideLoadingDependencies(true, true);
            
            // Side-loaded builds share the package registrations with the Store branch; a type
            // that is neither side-loaded nor desktop gets only the shared registrations above.
            if(deploymentType.IsSideLoading())
            {
                services.RegisterCommonPackageDependencies();
            }
            else if (deploymentType.IsDesktop())
            {
                services.RegisterCommonDesktopDependencies();
            }
            
            // All non-Store deployments use the DraraTor tag-manager provider and post-load
            // factory.
            services.AddTransient<ITagManagerBoolProvider, DraraTorTagManagerConfigProvider>();
            
            services.AddTransient<IPostLoadActionsDirectorFactory, DraraTorSideloadingPostloadActionsDirectorFactory>();
        }
    }
}
