/*
 * Registers the dependency-container services for the app in one of two setups: a packaged
 * Microsoft Store build or an unpackaged desktop build. It also registers UET conversion tracking
 * and a cross-process update-channel store. The Store and desktop methods bind many of the same
 * interfaces to different implementations, including install-data registries, resource packages,
 * IReferrerProvider, the client-installed data sender and the registry-constant pair. Most entries
 * use factory lambdas, which read static AppConfiguration values and resolve their dependencies
 * only when the container invokes them, not when they are registered. The Store method binds the
 * update-channel interfaces to EmptyUpdateChannelStore. RegisterUpdateChannelStore binds the same
 * interfaces to a real UpdateChannelStore, which is built on ITagManagerSetup and
 * IInstallDataRegistries from the other registrations.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Diagnostics;
using QuareFen.Monetization.Purchases;
using QuareFen.UetAnalytics;
using QuareFen.Windows;
using QuareFen.Windows.Constants;
using QuareFen.Windows.Installations;
using QuareFen.Windows.Packages;
using QuareFen.Windows.Threading;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.AutoUpdate;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.RateProduct;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.HappyFlow;
using MiraLor.Installations;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Promotions.UI;
using MiraLor.RateService;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.EmailConsent;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.TagManager.Providers.GoogleAnalytics;
using MiraLor.TagManager.Providers.GraphMigration;
using MiraLor.TagManager.Providers.HelpCenter;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.TagManager.Providers.MailTranslations;
using MiraLor.TagManager.Providers.MonetizationPlans;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.Promotions;
using MiraLor.TagManager.Providers.QuickInvoice;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.Referral;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.SurveyDuringUsage;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.UserResearch;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.Word;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FirstStartUpDataProvider;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.Campaign;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.InApps;
using MiraLor.WindowsStore.LockedFeatures;
using MiraLor.WindowsStore.Settings;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;
using MiraLor.WindowsStore.TrialAvailablity;
using MiraLor.WindowsStore.Uet;
using Office.Core;
using OfficeSuite;
using OfficeSuite.DependencyInjection;
using OfficeSuite.TagManager.GarnoVia.Containers;
using OfficeSuite.TagManager.GarnoVia.Types;
using System;
using System.Threading.Tasks;

namespace MiraLor
{
    public static partial class DIRegistrationExtensions
    {
        /// <summary>
        /// Registers common dependencies that is required for common Microsoft store appliction startup
        /// </summary>
        /// <param name="services">DI container</param>
        public static IServiceCollection RegisterCommonMicrosoftStoreDependencies(
            this IServiceCollection services,
            bool subscribeForPromotions = true,
            bool registerTagManagerProviders = true,
            string tagManagerContainerId = null)
        {
            services.AddSingleton<IAppModuleInstaller, MicrosoftStoreAppModuleInstaller>();
            RegisterMicrosoftStorePartnerProvider(services);
            RegisterMicrosoftStoreOfficeUriBuilder(services);

            RegisterMicrosoftStoreApplicationMode(services);

            services.AddTransient<ITrialConfigurationProvider, DisabledTrialConfigProvider>();

            RegisterMicrosoftStoreBanderolsViewModel(services);
            services.AddTransient<IWindowsStoreSettings, WindowsStoreSettings>();

            // The factory reads AppConfiguration.SupportedOfficeSuiteSubscriptionIds only when the
            // container first invokes it. Because the registration is a singleton, later
            // resolutions get that same provider rather than re-reading the setting.
            services.AddSingleton<IUwpInAppIdsProvider>(
                sp => new OfficeSuiteStoreInAppIds(AppConfiguration.SupportedOfficeSuiteSubscriptionIds));

            services.AddTransient<IGeneralPremiumFeatures, MicrosoftStoreGeneralPremiumFeatures>();
            services.AddSingleton<MicrosoftStore>();
            services.AddSingleton<IMicrosoftStore, MicrosoftStore>();
            services.AddTransient<MiraLor.BrivoVia.Upgrade.IConsumableStore, MicrosoftStoreConsumableStore>();
            services.AddSingleton<IStoreProductNotFoundNotice, MessageBoxStoreProductNotFoundNotice>();
            services.AddSingleton<ITrialAvailability, UwpTrialAvailability>();
            services.AddSingleton<IPromotionsPanelViewModel, MicrosoftStorePromotionsPanelViewModel>();
            
            // Built by hand so each of the three configuration sources is pulled from the
            // container. IStoreRateUsConfigurationProvider is registered only inside the tag
            // manager block below, so with registerTagManagerProviders false the caller has to
            // register it for this service.
            services.AddTransient<IRateProductService>(
                sp => new StoreRateProductService(
                    sp.GetService<IStoreRateUsConfigurationProvider>(),
                    sp.GetService<IRateProductSettingsProvider>(),
                    sp.GetService<IApplicationMode>()));

            // Disable multiple plan dialog for Microsoft Store, as it is not supported by Microsoft In-App Purchases
            services.AddTransient<MiraLor.Controls.Dialogs.MultiplePlans.IMultiplePlansConfigProvider, DisabledMultiplePlansConfigProvider>();

            // Requests for the RateUsDialogViewModel base type are answered with the Store
            // subclass MicrosoftStoreRateProductViewModel. Because the registration is transient,
            // a new view model is built on each resolution. Like the rate service above, it relies
            // on IStoreRateUsConfigurationProvider from the tag manager block.
            services.AddTransient<RateUsDialogViewModel>(
                sp => new MicrosoftStoreRateProductViewModel(
                    sp.GetService<IStoreRateUsConfigurationProvider>(),
                    sp.GetService<IGA4Analytics>(),
                    sp.GetService<OfficeSuite.Settings.ISharedSettingsRepository>(),
                    sp.GetService<IEngagementDialogsSessionState>(),
                    sp.GetService<IRecordFeedbackDialogService>(),
                    sp.GetService<IRecordFeedbackSession>()));

            services.AddSingleton<WindowsStoreConnect>();
            services.AddTransient<IUpgrader, MicrosoftStoreOfficeSuiteUpgrader>();
            services.AddTransient<ILockedFeatureDialogFactory, MicrosoftStoreLockedFeatureDialogFactory>();

            // subscribeForPromotions has its only use here, passed to the post-load actions
            // director factory. The other flag, registerTagManagerProviders, gates the block
            // below.
            RegisterUwpPostLoadActionsDirectorFactory(services, subscribeForPromotions);
            RegisterUwpSubscriptionLinker(services);

            // Every interface in this block maps to UwpTagManagerConfigProvider, which
            // makes it the one source of remote configuration flags. Skipping the block leaves all
            // of these interfaces, and the happy-flow services, for the caller to register.
            if (registerTagManagerProviders)
            {
                // The concrete provider is a singleton built from the view-mode debug flag, a
                // delegate that yields Owned<ITagManagerProxy>, and the dispatcher. Passing the
                // proxy as a Func lets the provider obtain one when it calls the delegate, not
                // when it is constructed.
                services.AddSingleton(
                    sp =>
                        new UwpTagManagerConfigProvider(
                            AppConfiguration.EnableViewModeInDebug,
                            sp.GetService<Func<QuareFen.Core.Contracts.Owned<ITagManagerProxy>>>(),
                            sp.GetService<QuareFen.Core.Contracts.Interfaces.IDispatcher>()));

                services.AddTransient<ITagManagerSetup, UwpTagManagerConfigProvider>();
                services.AddTransient<IMtmSetupProvider, UwpTagManagerConfigProvider>();

                // The container id does not come from UwpTagManagerConfigProvider. It is taken
                // from the deployment type of IDeploymentContext, which is looked up again on each
                // resolution because this registration is transient.
                services.AddTransient<ITagManagerContainerIdProvider>(
                    sp => new OfficeTagManagerContainerIdProvider(
                        sp.GetService<IDeploymentContext>().DeploymentType));

                services.AddTransient<IABTestGroup, UwpTagManagerConfigProvider>();
                services.AddTransient<IGoPremiumConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IRateProductConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IStoreRateUsConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IViewModeConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ISaveConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IOnboardingConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ILoyaltyPromoConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IFallbackOfferConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IHelpCenterConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IInApps, UwpTagManagerConfigProvider>();
                services.AddTransient<IFeaturedInApp, UwpTagManagerConfigProvider>();
                services.AddTransient<IMicrosoftStoreMultiInAppsConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IMailTranslationsConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IGraphMigrationConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IAutoSaveConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ITranslationConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ICelloReferralConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IEmailConsentConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IRateUsConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IHappyFlowRateUsConfigurationProvider, UwpTagManagerConfigProvider>();
                // As singletons, the happy-flow state store and processor each keep one instance
                // for the container's lifetime. This differs from the transient configuration
                // mappings around them.
                services.AddSingleton<IHappyFlowStateStore, OfficeHappyFlowStateStore>();
                services.AddSingleton<IHappyFlowProcessor, HappyFlowProcessor>();
                services.AddTransient<IUserResearchConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IExportPdfFormatProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IAppLinksConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IOfficeSuiteAppsLinksConfigProvider, UwpTagManagerConfigProvider>();
                services
                    .AddTransient<ISurveyDuringUsageConfigurationProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IGoogleAnalyticsConfig, UwpTagManagerConfigProvider>();
                services.AddTransient<IUseOldMonetizationImages, UwpTagManagerConfigProvider>();
                services
                    .AddTransient<IProofingOptionsConfigProvider, UwpTagManagerConfigProvider>();

                // Boolean flags, diagnostic-log sending, temp path, Word page layout and
                // promotions version all come from the same provider too. Adding another remote
                // setting of this kind means implementing its interface on
                // UwpTagManagerConfigProvider and mapping it in this block.
                services.AddTransient<ITagManagerBoolProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ISendDiagnosticLogsConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<ITempPathConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IWordPageLayoutConfigProvider, UwpTagManagerConfigProvider>();
                services.AddTransient<IPromotionsVersionConfigProvider, UwpTagManagerConfigProvider>();

                services.AddTransient<IQuickInvoiceConfigProvider, UwpTagManagerConfigProvider>();
            }

            // The registrations from here on apply whether or not the tag manager block ran.
            services.AddTransient<IClientInstalledDataSender, MicrosoftStoreClientInstalledDataSender>();
            services.AddSingleton<UwpReferrerProvider>();
            // Resolving IReferrerProvider returns the same instance as resolving
            // UwpReferrerProvider directly, so any state it holds is shared by both.
            services.AddSingleton<IReferrerProvider>(sp => sp.GetService<UwpReferrerProvider>());
            services.AddTransient<IPurchaseVerifier, UwpPurchaseVerifier>();
            services.AddTransient<IInAppDefaultFeatures, DraraTorInAppDefaultFeatures>();
            // The Store app-info constant is registered under its own type. The IAppInfo factory
            // two lines down resolves it by that type.
            services.AddSingleton(BrivoViaAppInfoConstants.MicrosoftStoreDraraTor);
            // The viewer's account page and the analytics' app id ask for it as IAppInfo (as the updater registers it).
            services.AddSingleton<MiraLor.BrivoVia.AppInfo.IAppInfo>(sp => sp.GetService<BrivoViaAppInfo>());

            // This GetTemplatesPrices delegate ignores its argument and returns a completed task
            // holding a new, empty dictionary. Every template price lookup in this setup therefore
            // yields no entries, and each call gets its own dictionary.
            services.AddTransient(
                        sp => new GetTemplatesPrices(_ => Task.FromResult(new System.Collections.Generic.Dictionary<string, string>())));

            RegisterMicrosoftStoreStartupSetup(services);

            // The beta-channel view model and both update-channel interfaces get empty
            // implementations here. RegisterUpdateChannelStore maps IUpdateChannelStore and
            // IUpdateChannel to the real UpdateChannelStore, so if both methods run, the
            // container's rules decide which mapping is used.
            services.AddTransient<IBetaChannelViewModel, EmptyBetaChannelViewModel>();
            services.AddTransient<IUpdateChannelStore, EmptyUpdateChannelStore>();
            services.AddTransient<IUpdateChannel, EmptyUpdateChannelStore>();

            RegisterMicrosoftStoreAbandonedCartActivator(services);
            RegisterMicrosoftStorePromoPlansActivator(services);
            // The single-app checker is the null implementation here as well as in the desktop
            // method. Install-data registries, the registry pair and resource packages get Store
            // variants here, while the desktop method gives them desktop or null variants.
            services.AddTransient<ISingleAppChecker, NullSingleAppChecker>();
            services.AddTransient<IInstallDataRegistries, QuareFen.Windows.Registries.MicrosoftStoreInstallDataRegistries>();
            services.AddTransient<IWinbackActivator, MicrosoftStoreWinbackActivator>();
            // These two constants are registered by their own types, so consumers ask for those
            // types directly. The desktop method registers DraraTorPairUnpacked and the same
            // analytics configuration in the same way.
            services.AddSingleton(WindowsRegistryConstants.DraraTorPairMicrosoftStore);
            services.AddSingleton(QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.DraraTor);
            services.AddTransient<QuareFen.Windows.Packages.IResourcePackagesService, QuareFen.Windows.Packages.MicrosoftStoreResourcePackagesService>();
            return services;
        }

        /// <summary>
        /// Shortcut that wires UET tracking with the DraraTor product configuration and its test
        /// counterpart.
        /// </summary>
        public static IServiceCollection RegisterUetDraraTorConversionTracking(
            this IServiceCollection services)
        {
            return services.RegisterUetConversionTracking(UetProductConfigurations.DraraTor, UetProductConfigurations.DraraTorTest);
        }

        public static IServiceCollection RegisterUetConversionTracking(
            this IServiceCollection services,
            UetProductConfiguration productConfiguration,
            UetProductConfiguration testProductConfiguration)
        {
            // The app family name is passed as a lambda, so IAppInfoProvider is queried only when
            // that lambda is invoked, not when this factory runs. UetTagId and the logger are read
            // once, when the singleton tracker is first built.
            services.AddSingleton<IUetTracker>(
                sp => UetTrackerFactory.Create(
                    () => sp.GetService<IAppInfoProvider>().GetAppFamilyName(),
                    productConfiguration,
                    testProductConfiguration,
                    AppConfiguration.UetTagId,
                    sp.GetService<QuareFen.Core.Contracts.Interfaces.ILogger>()));
            return services;
        }

        /// <summary>
        /// Registers common dependencies that are required for common startup setup.
        /// </summary>
        /// <param name="services">Dependency injection container</param>
        public static IServiceCollection RegisterCommonDesktopDependencies(this IServiceCollection services)
        {
            // The three helpers register the auto-updater launcher, the file-association checker
            // and the desktop startup setup. The lines after them add the service launcher and
            // restart registration that the startup path uses.
            RegisterWpfAutoUpdaterLauncher(services);
            RegisterWpfFileAssociationChecker(services);
            RegisterDesktopStartupSetup(services);
            // The desktop startup launches the suite's updater, installed beside the program (WpfAutoUpdaterLauncher's).
            services.AddTransient<QuareFen.Core.IServiceLauncher>(sp => new QuareFen.Core.WpfServiceLauncher(
                sp.GetService<QuareFen.Core.Contracts.Interfaces.ILogger>(), "OfficeSuiteAutoUpdate.exe"));
            // An unpackaged install has no package settings: it registers its restart with Windows itself.
            services.AddSingleton<QuareFen.Windows.ApplicationRestart.IApplicationRestartRegister, MiraLor.ApplicationRestart.ApplicationRestartRegister>();

            // Process launching gets a null implementation here. The client-installed data sender
            // and install-data registries use their desktop versions, and resource packages use
            // the null service.
            services.AddSingleton<IProcessLauncher, NullProcessLauncher>();

            services.AddTransient<ISingleAppChecker, NullSingleAppChecker>();
            services.AddTransient<IClientInstalledDataSender, DesktopClientInstalledDataSender>();
            services.AddSingleton(WindowsRegistryConstants.DraraTorPairUnpacked);
            services.AddSingleton(QuareFen.Constants.Analytics.DefaultAnalyticsConfigurations.DraraTor);
            services.AddTransient<IInstallDataRegistries, QuareFen.Windows.Registries.DesktopInstallDataRegistries>();
            services.AddTransient<QuareFen.Windows.Packages.IResourcePackagesService, QuareFen.Windows.Packages.NullResourcePackagesService>();
            // Same forwarding pattern as the Store referrer: IReferrerProvider resolves through
            // the ReferrerProvider singleton, so both requests share one instance.
            services.AddSingleton<ReferrerProvider>();
            services.AddSingleton<IReferrerProvider>(sp => sp.GetService<ReferrerProvider>());
            
            return services;
        }

        public static IServiceCollection RegisterUpdateChannelStore(this IServiceCollection services)
        {
            // The key names the broadcaster registration so that UpdateChannelStore can fetch this
            // specific CrossProcessDataBroadcaster. It is separate from the channel name
            // "UpdateChannelBroadcaster" that is passed to the broadcaster itself.
            string updateChannelBroadcasterKey = "UpdateChannelBroadcasterRegistration";
            // The broadcaster is handed to RegisterForApplicationShutDownDispose, and that call's
            // return value is what the keyed singleton holds. The store singleton chained after it
            // combines the keyed broadcaster, the install-data registries and ITagManagerSetup.
            // ITagManagerSetup is registered only by the Store method's tag manager block, so
            // other setups must supply it.
            services.AddSingleton(
                        provider => provider.RegisterForApplicationShutDownDispose(
                            new CrossProcessDataBroadcaster(
                                "UpdateChannelBroadcaster",
                                provider.GetService<QuareFen.Core.Contracts.Interfaces.ILogger>(),
                                provider.GetService<IProcessRegistry>())),
                        updateChannelBroadcasterKey)
                    .AddSingleton(
                        sp => new UpdateChannelStore(
                            sp.GetService<CrossProcessDataBroadcaster>(updateChannelBroadcasterKey),
                            sp.GetService<IInstallDataRegistries>(),
                            sp.GetService<ITagManagerSetup>()));
            // Both interfaces map to the UpdateChannelStore type, whose singleton factory is
            // registered just above. These two mappings replace the empty update-channel bindings
            // that the Store method otherwise provides.
            services.AddTransient<IUpdateChannelStore, UpdateChannelStore>();
            services.AddTransient<IUpdateChannel, UpdateChannelStore>();

            return services;
        }
    }
}
