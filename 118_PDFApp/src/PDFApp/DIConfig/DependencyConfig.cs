/*
 * Builds one static Unity container at startup and makes it the source for the common service
 * locator. It then registers the PDF implementations of the what's-new, promotions and view-mode
 * contracts, and the shared service sets through an IServiceCollection view of that container.
 * Setup has to run before anything resolves services through ServiceLocator, and a runtime check
 * picks the UWP or the WPF registrations.
 */
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using OfficeSuite.DependencyInjection;
using MiraLor;
using PDFApp.Settings;
using PDFApp.Promotions;
using MiraLor.NewFeatures;
using MiraLor.Promotions;
using MiraLor.AppMode.ViewModeConfigProvider;

namespace PDFApp.DIConfig
{
    static class DependencyConfig
    {
        /// <summary>
        /// Shared by Setup and the locator lambda, so registrations and lookups all go through this
        /// one container.
        /// </summary>
        static IUnityContainer container = new UnityContainer();

        /// <summary>
        /// Create and configure a dependency injection <see href="https://msdn.microsoft.com/en-us/library/dn178463(v=pandp.30).aspx">container</see>
        /// </summary>
        public static void Setup()
        {
            SetServiceLocatorProvider();

            // The returned collection is what the common and platform-specific registrations below
            // are written against.
            IServiceCollection services = container.AddServiceProviderAdapter();

            container.RegisterType<WhatIsNewFeatures, PdfWhatIsNew>();
            container.RegisterType<PromotionsAdmission, PdfPromotionsAdmission>();
            // View mode configuration is mapped to its disabled provider for this app.
            container.RegisterType<IViewModeConfigurationProvider, DisabledViewModeConfigProvider>();

            RegisterCommonDependencies(services);
            RegisterPlatformSpecificDependencies(services);
        }

        /// <summary>
        /// Register services with the type IServiceCollection
        /// </summary>
        /// <param name="services">Container</param>
        private static void RegisterCommonDependencies(IServiceCollection services)
        {
            services.RegisterCommonDependencies();
        }

        /// <summary>
        /// Register services with the type IServiceCollection.
        /// </summary>
        /// <param name="services">Container</param>
        private static void RegisterPlatformSpecificDependencies(IServiceCollection services)
        {
            // The identifier is cast to its interface so the interface's IsRunningAsUwp is the
            // member called.
            bool isRunningAsUwp = ((MiraLor.Utils.UWP.IUwpIdentifier)new MiraLor.Utils.UWP.UwpIdentifier()).IsRunningAsUwp();
            if (isRunningAsUwp)
                services.RegisterCommonUwpDependencies();
            else
                services.RegisterCommonWpfDependencies(true);
        }

        private static void SetServiceLocatorProvider()
        {
            // The lambda captures the static field and wraps it on each call, so registrations
            // made after this line are still found.
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        }
    }
}
