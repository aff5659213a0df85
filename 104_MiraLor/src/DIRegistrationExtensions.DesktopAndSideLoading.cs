/*
 * Fills a dependency container with the services shared by the desktop and side-loaded builds,
 * chaining back the same collection. Most configuration interfaces resolve to
 * DraraTorTagManagerConfigProvider, which serves as one configuration source for dialogs,
 * promotions, trials, analytics and notifications. Three flags change what gets registered:
 * whether the tag manager block runs, whether promotions are subscribed in the post-load actions,
 * and whether the one-off upsell period is real. Checkout, rating and app-mode services are then
 * wired, some through delegates that resolve their dependencies only when invoked.
 */
using System;
using System.Linq;
using Office.Core;
using Office.Monetization.Purchases;
using QuareFen.Configuration;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts;
using QuareFen.BrivoVia;
using QuareFen.Windows;
using QuareFen.Windows.Installations;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.FallbackPromo;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.RateProduct;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.HappyFlow;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.Partners;
using MiraLor.Promotions.UI;
using MiraLor.RateService;
using MiraLor.RateService.AmazonStore;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.ActivationNotifications;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.TagManager.Providers.BetaUsers;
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
using MiraLor.TagManager.Providers.PartnerMonetization;
using MiraLor.TagManager.Providers.Promotions;
using MiraLor.TagManager.Providers.ProofingOptions;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.TagManager.Providers.QuickInvoice;
using MiraLor.TagManager.Providers.Referral;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.TagManager.Providers.Save;
using MiraLor.TagManager.Providers.StartupLogin;
using MiraLor.TagManager.Providers.SurveyDuringUsage;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.UserResearch;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.TagManager.Providers.Word;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia.Containers;
using OfficeSuite.TagManager.GarnoVia.Types;

namespace MiraLor
{
    public static partial class DIRegistrationExtensions
    {
        /// <summary>
        /// Every flag defaults to true, so a plain call registers the full set. Setting
        /// registerTagManagerProviders to false skips the whole tag manager block, including the
        /// HappyFlow store and processor and the Google Analytics config. Several later
        /// registrations, such as the rate service delegate and the rate-us view model, still
        /// resolve configuration interfaces that only that block registers within this method.
        /// </summary>
        public static IServiceCollection RegisterCommonDesktopAndSideLoadingDependencies(
            this IServiceCollection services,
            bool subscribeForPromotions = true,
            bool registerTagManagerProviders = true,
            bool offersOneOffUpsell = true)
        {
            // The module installer is a singleton, so every consumer shares one instance.
            services.AddSingleton<IAppModuleInstaller, AppModuleInstaller>();

            // Everything inside this block exists only when the flag is true. IWinbackAdmission
            // near the end is still mapped to DraraTorTagManagerConfigProvider either way.
            if (registerTagManagerProviders)
            {
                // The factory runs once, on the first request for the concrete type, and fixes its
                // arguments at that point. PromoFilter is created inline rather than resolved. The
                // tag manager proxy and the winback status are passed as delegates, so the
                // provider does not need them to exist when it is constructed.
                services.AddSingleton(sp => new DraraTorTagManagerConfigProvider(
                    new PromoFilter(),
                    AppConfiguration.EnableViewModeInDebug,
                    sp.GetService<Func<Owned<ITagManagerProxy>>>(),
                    sp.GetService<QuareFen.Core.Contracts.Interfaces.IDispatcher>(),
                    sp.GetService<Func<AppMode.IWinbackStatus>>(),
                    sp.GetService<IPartnerProvider>()));

                // Each interface below is mapped to the concrete type, not to the singleton
                // factory above. A transient mapping lets the container build a new
                // DraraTorTagManagerConfigProvider on each request, which is a separate instance
                // from the shared one. Do not rely on state being shared through these interfaces.
                services.AddTransient<ITagManagerSetup, DraraTorTagManagerConfigProvider>();
                services.AddTransient<IMtmSetupProvider, DraraTorTagManagerConfigProvider>();

                // The container id comes from the DeploymentType of the resolved
                // IDeploymentContext, read each time this transient is requested. The side-loading
                // branch below, by contrast, reads the static detector once, while registering.
                services.AddTransient<ITagManagerContainerIdProvider>(
                    sp => new OfficeTagManagerContainerIdProvider(sp.GetService<IDeploymentContext>().DeploymentType));

                // Each mapping in this run adds one more interface served by the same concrete
                // type. Adding a new one needs that type to implement the interface, or resolution
                // fails.
                services.AddTransient<IABTestGroup, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IGoPremiumConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<MiraLor.Controls.Dialogs.MultiplePlans.IMultiplePlansConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ITrialConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IPersonalPromoConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<MiraLor.RateService.IRateProductConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IStoreRateUsConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IViewModeConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ISaveConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IOnboardingConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ILoyaltyPromoConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IFallbackOfferConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IHelpCenterConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ITranslationConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ICelloReferralConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IEmailConsentConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IPersonalPromoAdmission, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IStartupLoginConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IInApps, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IFeaturedInApp, DraraTorTagManagerConfigProvider>();

                // The fully qualified name selects the ITrialConfig in the TagManager.Providers
                // namespace. Several of the imported namespaces could otherwise expose a type with
                // the same short name.
                services.AddTransient<MiraLor.TagManager.Providers.ITrialConfig, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IMailTranslationsConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IGraphMigrationConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IAutoSaveConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IRateUsConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IHappyFlowRateUsConfigurationProvider, DraraTorTagManagerConfigProvider>();

                // The HappyFlow state store and processor are singletons, so their state lasts for
                // the whole container. They live in this block, so they are absent when tag
                // manager providers are off.
                services.AddSingleton<IHappyFlowStateStore, OfficeHappyFlowStateStore>();
                // The processor is a singleton, so anything it receives through its constructor at
                // first resolution is held for the life of the container.
                services.AddSingleton<IHappyFlowProcessor, HappyFlowProcessor>();

                services.AddTransient<IUserResearchConfigurationProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IAbandonedPurchaseConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IAppLinksConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ICartLinksConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IUseOldMonetizationImages, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IWebCartWaitingConfig, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IProofingOptionsConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IMsiMigrationCleanupConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IPartnerMonetizationConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IOneOffUpsellConfigProvider, DraraTorTagManagerConfigProvider>();

                // The bool provider is another view of the same configuration type, registered
                // under its fully qualified name.
                services.AddTransient<MiraLor.TagManager.Providers.ITagManagerBoolProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ISendDiagnosticLogsConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IBetaChannelConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ITempPathConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IWebPaywallConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IWordPageLayoutConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IQuickInvoiceConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IPromotionsVersionConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IFileNeverOpenedNotificationConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IFileNeverSavedNotificationConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IHabitNotificationConfigProvider, DraraTorTagManagerConfigProvider>();

                // The deployment type is checked while registering, not while resolving, so only
                // one of the two branches ever takes effect for a container. For example, a
                // side-loaded build never maps IGoogleAnalyticsConfig to the config provider here.
                if (DeploymentTypeDetector.DeploymentType == QuareFen.Platform.DeploymentType.SideLoading)
                {
                    // Side loading hands Google Analytics registration to a separate helper
                    // instead of the shared config provider.
                    RegisterSideLoadingGoogleAnalytics(services);
                }
                else
                {
                    services.AddTransient<IGoogleAnalyticsConfig, DraraTorTagManagerConfigProvider>();
                }

                services.AddTransient<MiraLor.TagManager.Providers.IExportPdfFormatProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<IOfficeSuiteAppsLinksConfigProvider, DraraTorTagManagerConfigProvider>();
                services.AddTransient<MiraLor.TagManager.Providers.AIAssistant.IAIAssistantConfigProvider, DraraTorTagManagerConfigProvider>();

                services.AddTransient<ISurveyDuringUsageConfigurationProvider, DraraTorTagManagerConfigProvider>();
            }

            // CheckoutService backs IPricingInfoService, ITrialConsumptionService and, further
            // down, ICheckoutService. All three are transient, so each interface request builds
            // its own CheckoutService.
            services.AddTransient<IPricingInfoService, CheckoutService>();
            services.AddTransient<ITrialConsumptionService, CheckoutService>();
            // The cache is transient, while the availability service at the end of this group is a
            // singleton. The singleton keeps whichever cache instance it receives when it is first
            // built.
            services.AddTransient<ITrialAvailabilityCache, WpfTrialAvailabilitySettings>();
            services.AddTransient<MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoMonitoring, PersonalPromoMonitoring>();
            services.AddSingleton<ITrialAvailability, WpfTrialAvailability>();

            // The same flag is also passed to RegisterApplicationMode below. A caller that sets it
            // to false gets the Null variant here and the matching mode registration there.
            if (offersOneOffUpsell)
            {
                services.AddTransient<IOneOffFullPricePeriod, OneOffFullPricePeriod>();
            }
            else
            {
                services.AddTransient<IOneOffFullPricePeriod, NullOneOffFullPricePeriod>();
            }

            services.AddTransient<IFallbackPromoAvailability, FallbackPromoAvailability>();
            // The app info is a fixed instance taken from the side-loading constants. It is
            // registered the same way for desktop builds, because this method serves both.
            services.AddSingleton<BrivoViaAppInfo>(BrivoViaAppInfoConstants.SideloadingDraraTor);
            // The viewer's account page and the analytics' app id ask for it as IAppInfo (as the updater registers it).
            services.AddSingleton<MiraLor.BrivoVia.AppInfo.IAppInfo>(sp => sp.GetService<BrivoViaAppInfo>());

            // A delegate is registered instead of the service, so IsChannelAmazon is evaluated on
            // each call of the delegate, not when the container is built. The Amazon branch reads
            // IStoreRateUsConfigurationProvider and the BrivoVia service. The review branch reads
            // IRateUsConfigurationProvider and the shared settings repository.
            services.AddTransient<Func<IRateProductService>>(sp =>
                () => IsChannelAmazon(sp)
                    ? (IRateProductService)new AmazonStoreProductRatingService(
                        sp.GetService<IStoreRateUsConfigurationProvider>(),
                        sp.GetService<IRateProductSettingsProvider>(),
                        sp.GetService<MiraLor.AppMode.IApplicationMode>(),
                        sp.GetService<QuareFen.BrivoVia.IBrivoViaService>())
                    : new ReviewRatingService(
                        sp.GetService<IRateUsConfigurationProvider>(),
                        sp.GetService<ISharedSettingsRepository>(),
                        sp.GetService<MiraLor.AppMode.IApplicationMode>()));

            // The view model is resolved under its base type. The channel check decides which
            // subclass is created. Only the Amazon branch needs IBrivoViaService, and only the
            // review branch needs ReviewLinkResolver.
            services.AddTransient<RateUsDialogViewModel>(sp => IsChannelAmazon(sp)
                ? (RateUsDialogViewModel)new AmazonStoreRateProductViewModel(
                    sp.GetService<IStoreRateUsConfigurationProvider>(),
                    sp.GetService<IGA4Analytics>(),
                    sp.GetService<ISharedSettingsRepository>(),
                    sp.GetService<IBrivoViaService>(),
                    sp.GetService<IEngagementDialogsSessionState>(),
                    sp.GetService<IRecordFeedbackDialogService>(),
                    sp.GetService<IRecordFeedbackSession>())
                : new ReviewRateUsDialogViewModel(
                    sp.GetService<IRateUsConfigurationProvider>(),
                    sp.GetService<ReviewLinkResolver>(),
                    sp.GetService<IGA4Analytics>(),
                    sp.GetService<ISharedSettingsRepository>(),
                    sp.GetService<IEngagementDialogsSessionState>(),
                    sp.GetService<IRecordFeedbackDialogService>(),
                    sp.GetService<IRecordFeedbackSession>()));

            // These helpers add the partner provider, URI builder, application mode, banderols
            // view model and subscription linker registrations, kept in separate methods of this
            // partial class.
            RegisterWpfPartnerProvider(services);
            RegisterWpfOfficeUriBuilder(services);
            // offersOneOffUpsell goes on to the application mode registration, so the mode and
            // IOneOffFullPricePeriod above follow the same choice.
            RegisterApplicationMode(services, offersOneOffUpsell);
            RegisterWpfBanderolsViewModel(services);
            RegisterWpfSubscriptionLinker(services);
            // The promotions panel view model is a singleton, so every panel that resolves it
            // shares one instance and its state.
            services.AddSingleton<IPromotionsPanelViewModel, WpfPromotionsPanelViewModel>();
            RegisterSideLoadingAndDesktopUpgrader(services);
            services.AddTransient<ILockedFeatureDialogFactory, WpfLockedFeatureDialogFactory>();
            // subscribeForPromotions is read nowhere else in this method; it reaches only the
            // post-load actions director factory.
            RegisterSideloadingPostLoadActionsDirectorFactory(services, subscribeForPromotions);
            // The standalone trial that the post-load actions start (DraraTorSideloadingPostloadActionsDirectorFactory).
            services.AddTransient<IStandaloneTrialStarter, StandaloneTrialStarter>();
            // Purchase verification and checkout are transient, so each resolution gets a fresh
            // instance.
            services.AddTransient<MiraLor.AppMode.Purchases.IPurchaseVerifier, OfficePurchaseVerifier>();
            services.AddTransient<ICheckoutService, CheckoutService>();

            // The template price lookup resolves IPricingInfoService each time it is called, which
            // gives a new transient CheckoutService. It awaits the plan info for the requested
            // in-apps and keeps only each plan's full price, keyed by the plan key. For example, a
            // plan keyed "A" whose Price.FullPrice is 9.99 becomes the entry "A" -> 9.99.
            services.AddTransient(sp => new Controls.FileMenuWindow.FileNew.GetTemplatesPrices(async (inApps) =>
            {
                var plansInfo = await sp.GetService<IPricingInfoService>().GetPlansInfo(inApps);

                return plansInfo.Plans.ToDictionary(
                    itemPair => itemPair.Key,
                    itemPair => itemPair.Value.Price.FullPrice);
            }));

            services.AddTransient<Controls.FileMenuWindow.Account.ViewModels.IBetaChannelViewModel, Controls.FileMenuWindow.Account.ViewModels.BetaChannelViewModel>();
            // The update channel store is registered next to the beta channel view model, which is
            // transient and so created anew on each request.
            RegisterUpdateChannelStore(services);

            // This delegate is the Func<IWinbackStatus> that the config provider singleton
            // receives. The application mode is resolved only when the delegate is invoked, not
            // when the provider is built. Returning IApplicationMode as IWinbackStatus compiles
            // only because the mode implements that interface.
            services.AddTransient(provider => new Func<IWinbackStatus>(() =>
                provider.GetService<IApplicationMode>()));

            // The abandoned cart, promo plans and winback activators are all transient, so each
            // resolution builds a new one.
            services.AddTransient<IAbandonedCartActivator, FennoVexAbandonedCartActivator>();
            services.AddTransient<IPromoPlansActivator, FennoVexPromoPlansActivator>();
            services.AddTransient<IWinbackActivator, FennoVexWinbackActivator>();
            // Winback admission resolves to the config provider even when
            // registerTagManagerProviders is false, because this line sits outside that block.
            services.AddTransient<IWinbackAdmission, DraraTorTagManagerConfigProvider>();
            services.AddTransient<IDiscountCodeProvider, DiscountCodeProvider>();

            // Returning the same collection lets callers chain further registrations.
            return services;
        }
    }
}
