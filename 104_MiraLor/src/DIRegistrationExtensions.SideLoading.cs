using System;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.Banderols.UI;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.Partners;
using MiraLor.Controls.Dialogs.Login.SubscriptionLinker;
using MiraLor.Installations;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.FirstStartUpDataProvider;
using OfficeSuite.DependencyInjection;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.TagManager.GarnoVia.Containers;

namespace MiraLor
{
    public static partial class DIRegistrationExtensions
    {
        private const string AmazonChannel = "amazon";

        /// <summary>
        /// Registers what the sideloaded edition adds to RegisterCommonDesktopAndSideLoadingDependencies
        /// (its updater and file associations come from RegisterCommonPackageDependencies).
        /// tagManagerContainerId names the tag manager container of the program's edition (one of
        /// ContainerId's ids, e.g. "OS-Windows-Wpf"), as the store method's does; without it the
        /// container follows the deployment type.
        /// </summary>
        public static IServiceCollection RegisterCommonSideLoadingDependencies(
            this IServiceCollection services,
            string tagManagerContainerId = null)
        {
            services.AddTransient<IStartupSetup, SideLoadingStartupSetup>();
            services.AddTransient<ISingleAppChecker, DraraTorSideloadingSingleAppChecker>();
            services.AddTransient<IClientInstalledDataSender, SideloadingClientInstalledDataSender>();
            // The sideloaded install keeps its data under its own root key, as the desktop pair is built;
            // its install configuration comes from the sideloading services, with no default products or modules.
            services.AddSingleton(new QuareFen.Constants.ProductRegistryPair("DraraTor",
                $@"{QuareFen.Windows.Constants.WindowsRegistryConstants.Software}\{QuareFen.Windows.Constants.WindowsRegistryConstants.QuareFenRegistryKeyNameSideLoaded}\DraraTor"));
            services.AddSingleton(QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.DraraTor);
            services.AddTransient<QuareFen.Configuration.Installer.IInstallDataRegistries, QuareFen.Windows.Registries.SideLoadingInstallDataRegistries>();
            // The file menu's New page asks for the installed template languages' packages: the sideloaded package's
            // service (096's SideLoadingResourcePackagesService) is out of the build, so none is installed.
            services.AddTransient<QuareFen.Windows.Packages.IResourcePackagesService, QuareFen.Windows.Packages.NullResourcePackagesService>();
            services.AddSingleton(new QuareFen.Constants.DefaultProductModulesPair(Array.Empty<string>(), Array.Empty<string>()));
            RegisterQuareFenSideloadingServices(services);

            if (tagManagerContainerId != null)
            {
                services.AddTransient<ITagManagerContainerIdProvider>(sp => new NamedTagManagerContainerIdProvider(tagManagerContainerId));
            }

            return services;
        }

        /// <summary>
        /// True when the account service reports this install as one from the Amazon channel; the
        /// channel name is matched ignoring case, as the rating services match it.
        /// </summary>
        private static bool IsChannelAmazon(OfficeSuite.DependencyInjection.IServiceProvider sp)
        {
            return string.Equals(
                sp.GetService<IBrivoViaService>().ChannelProduct?.Channel,
                AmazonChannel,
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The desktop and sideloaded editions read their partner from the install data registries.
        /// </summary>
        private static void RegisterWpfPartnerProvider(IServiceCollection services)
        {
            services.AddTransient<IPartnerProvider, PartnerRegistryProvider>();
        }

        private static void RegisterWpfOfficeUriBuilder(IServiceCollection services)
        {
            services.AddTransient<IOfficeSuiteUrlBuilder, DraraTorUrlBuilder>();
            services.AddTransient<IHelpCenterUrlBuilder, DraraTorUrlBuilder>();
            services.AddTransient<ICheckoutServiceUrls, DraraTorUrlBuilder>();
        }

        /// <summary>
        /// One application mode for the process, served under each of its interfaces. The
        /// application mode of this version reads no upsell policy, so offersOneOffUpsell only
        /// decides the full-price period registered beside it. It pushes the mode into the shared
        /// config provider registered beside it, not into ITagManagerSetup, which a program may map
        /// to a provider that takes the application mode itself (the PDF editor's).
        /// </summary>
        private static void RegisterApplicationMode(IServiceCollection services, bool offersOneOffUpsell)
        {
            services.AddSingleton(sp => new ApplicationMode(sp.GetService<IApplicationModeSettings>(), sp.GetService<IViewModeConfigurationProvider>(),
                sp.GetService<DraraTorTagManagerConfigProvider>(), sp.GetService<IPurchaseVerifier>(), sp.GetService<IDispatcher>(),
                sp.GetService<IDateTimeProvider>(), sp.GetService<ISaveConfigurationProvider>()));
            services.AddSingleton<IApplicationModeViewModel>(sp => sp.GetService<ApplicationMode>());
            services.AddSingleton<IApplicationMode>(sp => sp.GetService<ApplicationMode>());
            services.AddSingleton<QuareFen.Monetization.Premium.IPremiumState>(sp => sp.GetService<ApplicationMode>());
        }

        /// <summary>
        /// One banderols view model for the process; its trial banderols count the days on the
        /// machine's clock.
        /// </summary>
        private static void RegisterWpfBanderolsViewModel(IServiceCollection services)
        {
            services.AddSingleton<WpfBanderolsViewModel>();
            services.AddSingleton<IBanderolsViewModel>(sp => sp.GetService<WpfBanderolsViewModel>());
        }

        /// <summary>
        /// Outside the store an upgrade goes through the partner's or the web cart.
        /// </summary>
        private static void RegisterSideLoadingAndDesktopUpgrader(IServiceCollection services)
        {
            services.AddTransient<IUpgrader, PartnerDraraTorUpgraderViewModel>();
        }

        private static void RegisterSideloadingPostLoadActionsDirectorFactory(IServiceCollection services, bool subscribeForPromotions)
        {
            services.AddSingleton<IPostLoadActionsDirectorSettings>(new PostLoadActionsDirectorSettings(subscribeForPromotions));
            services.AddTransient<IPostLoadActionsDirectorFactory, DraraTorSideloadingPostloadActionsDirectorFactory>();
        }

        /// <summary>
        /// Outside the store there is no store account to link a subscription to.
        /// </summary>
        private static void RegisterWpfSubscriptionLinker(IServiceCollection services)
        {
            services.AddTransient<ISubscriptionLinker, NullSubscriptionLinker>();
        }
    }
}
