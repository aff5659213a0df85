/*
 * Builds the application's service registrations when Setup is called. It adds the PDF-specific
 * implementations for what's-new, promotions admission and view-mode configuration, then the
 * shared registrations, then a UWP or desktop set chosen at run time. Each registration here is
 * transient.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode.ViewModeConfigProvider;
using MiraLor.NewFeatures;
using MiraLor.OfficeSuiteUrl;
using MiraLor.OfficeSuiteUrl.PlansUrl;
using MiraLor.Promotions;
using MiraLor.PostLoadActions;
using MiraLor.Utils.UWP;
using PDFCommon.Promotions;
using PDFCommon.Settings;
using PDFViewerApp.PostLoadActions;

namespace PDFViewerApp.DIConfig
{
    internal static class DependencyConfig
    {
        public static void Setup()
        {
            // All registrations go into the service collection of the application scope that this
            // call creates.
            IServiceCollection services = ServiceScope.CreateApplicationScope().Services;
            services.AddTransient<WhatIsNewFeatures, PdfWhatIsNew>();
            services.AddTransient<PromotionsAdmission, PdfPromotionsAdmission>();
            services.AddTransient<IViewModeConfigurationProvider, DisabledViewModeConfigProvider>();

            // The shared and platform registrations are added after the three PDF-specific ones
            // above, in that order.
            DIRegistrationExtensions.RegisterCommonDependencies(services);
            RegisterPlatformSpecificDependencies(services);
        }

        private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
        {
            // The platform is detected once per Setup call, and only one of the two branches runs.
            bool isUwp = new UwpIdentifier().IsRunningAsUwp();
            
            if (isUwp)
            {
                DIRegistrationExtensions.RegisterCommonUwpDependencies(services, performLaunchProcess: true);
                services.AddTransient<IPurchaseVerifier, UwpPurchaseVerifier>();
            }
            else
            {
                DIRegistrationExtensions.RegisterCommonWpfDependencies(services, performLaunchProcess: true);
                // A factory lambda is used because the provider needs the tag-manager
                // configuration file path as a constructor argument.
                services.AddTransient<IURLsConfigurationProvider>(sp =>
                    new PdfUrlsConfigurationProvider(PathConstants.TagManagerConfigurationFile));
                services.AddTransient<IPurchaseVerifier, PurchaseVerifier>();
                services.AddTransient<IPlansUrlProvider, PdfPlansUrlProvider>();
                services.AddTransient<IPostLoadActionsDirectorFactory, PdfViewerPostloadActionsDirectorFactory>();
            }
        }
    }
}
