using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AutoUpdate.Launcher;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Login.SubscriptionLinker;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.PostLoadActions;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils;
using MiraLor.Utils.FirstStartUpDataProvider;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.AppMode;
using MiraLor.WindowsStore.PostloadActions;
using OfficeSuite.DependencyInjection;

namespace MiraLor
{
    /// <summary>
    /// The registrations that the Microsoft Store and desktop editions' common dependencies
    /// (DIRegistrationExtensions.StoreAndDesktop.cs) hand to helpers.
    /// </summary>
    public static partial class DIRegistrationExtensions
    {
        // The store edition has no partner installs.
        private static void RegisterMicrosoftStorePartnerProvider(IServiceCollection services) =>
            services.AddTransient<IPartnerProvider, NullUwpPartnerProvider>();

        private static void RegisterMicrosoftStoreOfficeUriBuilder(IServiceCollection services) =>
            services.AddTransient<IOfficeSuiteUrlBuilder, MicrosoftStoreDraraTorUrlBuilder>();

        // One application mode for the process: the store's, which also takes the store's purchases. It
        // pushes the mode into the shared config provider (see RegisterApplicationMode).
        private static void RegisterMicrosoftStoreApplicationMode(IServiceCollection services)
        {
            services.AddSingleton(sp => new UwpApplicationMode(sp.GetService<IApplicationModeSettings>(), sp.GetService<IViewModeConfigurationProvider>(),
                sp.GetService<UwpTagManagerConfigProvider>(), sp.GetService<IPurchaseVerifier>(), sp.GetService<QuareFen.Core.Contracts.Interfaces.IDispatcher>()));
            services.AddSingleton<ApplicationMode>(sp => sp.GetService<UwpApplicationMode>());
            services.AddSingleton<IApplicationModeViewModel>(sp => sp.GetService<UwpApplicationMode>());
            services.AddSingleton<IApplicationMode>(sp => sp.GetService<UwpApplicationMode>());
            services.AddSingleton<IStorePurchaseUpdater>(sp => sp.GetService<UwpApplicationMode>());
        }

        // The store connection links the store's subscription to the signed-in account.
        private static void RegisterUwpSubscriptionLinker(IServiceCollection services) =>
            services.AddTransient<ISubscriptionLinker>(sp => sp.GetService<WindowsStoreConnect>());

        // The store edition's post-load director, which downloads the promotions itself (no updater runs there).
        private static void RegisterUwpPostLoadActionsDirectorFactory(IServiceCollection services, bool subscribeForPromotions)
        {
            services.AddSingleton<IPostLoadActionsDirectorSettings>(new PostLoadActionsDirectorSettings(subscribeForPromotions));
            services.AddTransient<IPostLoadActionsDirectorFactory, MicrosoftStorePostloadActionsDirectorFactory>();
        }

        private static void RegisterMicrosoftStoreStartupSetup(IServiceCollection services) =>
            services.AddTransient<IStartupSetup, MicrosoftStoreStartupSetup>();

        private static void RegisterDesktopStartupSetup(IServiceCollection services) =>
            services.AddTransient<IStartupSetup, DesktopStartupSetup>();

        // The promotion's plans are bought through the edition's upgrader (the store's in the store edition).
        private static void RegisterMicrosoftStorePromoPlansActivator(IServiceCollection services) =>
            services.AddTransient<IPromoPlansActivator, FennoVexPromoPlansActivator>();

        // An abandoned purchase is reopened in the cart, as in the other editions.
        private static void RegisterMicrosoftStoreAbandonedCartActivator(IServiceCollection services) =>
            services.AddTransient<IAbandonedCartActivator, FennoVexAbandonedCartActivator>();

        // The desktop edition starts the suite's updater program itself.
        private static void RegisterWpfAutoUpdaterLauncher(IServiceCollection services) =>
            services.AddSingleton<IAutoUpdaterLauncher, WpfAutoUpdaterLauncher>();

        private static void RegisterWpfFileAssociationChecker(IServiceCollection services) =>
            services.AddSingleton<IFileAssociationChecker, WpfFileAssociationChecker>();

        private static void RegisterMicrosoftStoreBanderolsViewModel(IServiceCollection services) =>
            services.AddSingleton<MiraLor.WindowsStore.Banderols.MicrosoftStoreBanderolsViewModel>();
    }
}
