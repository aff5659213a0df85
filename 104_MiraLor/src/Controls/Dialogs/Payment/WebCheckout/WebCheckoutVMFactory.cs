/*
 * Builds a WebCheckoutViewModel from services injected once into the factory plus arguments the
 * caller supplies for each checkout. The constructor only stores its dependencies. Create passes
 * them through together with the caller's step transition, back step, cart parameters, analytics
 * flow data, A/B group and abandon callback. The web cart links config is read from its provider
 * on every Create call, not once in the constructor, so each view model gets whatever the provider
 * returns at that moment.
 */
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.AppMode;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.FallbackPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Help;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.Settings;
using System;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Windows;

namespace MiraLor.Controls.Dialogs.Payment.WebCheckout
{
    /// <summary>
    /// Holds only the services shared by every checkout and no per-checkout state, so one instance
    /// can serve repeated Create calls.
    /// </summary>
    public class WebCheckoutVMFactory
    {
        private readonly ICartLinksConfigProvider cartLinksConfigProvider;
        private readonly IBrivoViaService brivoViaService;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly IApplicationMode premiumState;
        private readonly HelpCenter helpCenter;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly IWebCartWaitingConfig webCartWaitingConfig;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ICheckoutService checkoutService;
        private readonly ILogger logger;
        private readonly IDeviceIdService deviceIdService;
        private readonly IFallbackPromoAvailability fallbackPromoAvailability;
        private readonly IUriOpener uriOpener;
        private readonly IWindowFlashingService windowFlashingService;
        private readonly ITrialAvailability trialAvailability;

        /// <summary>
        /// Each dependency is stored as given and none is checked for null here.
        /// </summary>
        public WebCheckoutVMFactory(
            ICartLinksConfigProvider cartLinksConfigProvider,
            IBrivoViaService brivoViaService,
            IWebUrlBuilder webUrlBuilder,
            IApplicationMode premiumState,
            HelpCenter helpCenter,
            ISharedSettingsRepository sharedSettingsRepository,
            IWebCartWaitingConfig webCartWaitingConfig,
            IGA4Analytics ga4Analytics,
            ICheckoutService checkoutService,
            ILogger logger,
            IWindowFlashingService windowFlashingService,
            IDeviceIdService deviceIdService,
            IFallbackPromoAvailability fallbackPromoAvailability,
            IUriOpener uriOpener,
            ITrialAvailability trialAvailability)
        {
            this.cartLinksConfigProvider = cartLinksConfigProvider;
            this.brivoViaService = brivoViaService;
            this.webUrlBuilder = webUrlBuilder;
            this.premiumState = premiumState;
            this.helpCenter = helpCenter;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.webCartWaitingConfig = webCartWaitingConfig;
            this.ga4Analytics = ga4Analytics;
            this.checkoutService = checkoutService;
            this.logger = logger;
            this.deviceIdService = deviceIdService;
            this.fallbackPromoAvailability = fallbackPromoAvailability;
            this.uriOpener = uriOpener;
            this.windowFlashingService = windowFlashingService;
            this.trialAvailability = trialAvailability;
        }

        /// <summary>
        /// Returns a new view model on every call; nothing is cached or reused between checkouts.
        /// </summary>
        public WebCheckoutViewModel Create(IStepTransition stepTransition,
            string defaultNavigateBackStep,
            CartParams cartParams,
            GA4UserFlowData userFlowData,
            string abTestGroup,
            Action abandonCartAction)
        {
            // The view model constructor takes its arguments in a different order from these
            // fields (logger before checkoutService, windowFlashingService before
            // deviceIdService), so the argument list must be kept aligned with that signature
            // whenever either side changes.
            return new WebCheckoutViewModel(
                stepTransition,
                defaultNavigateBackStep,
                cartLinksConfigProvider.GetWebCartLinksConfig(),
                cartParams,
                brivoViaService,
                webUrlBuilder,
                abTestGroup,
                premiumState,
                helpCenter,
                abandonCartAction,
                sharedSettingsRepository,
                webCartWaitingConfig,
                userFlowData,
                ga4Analytics,
                logger,
                checkoutService,
                windowFlashingService,
                deviceIdService,
                fallbackPromoAvailability,
                uriOpener,
                trialAvailability);
        }
    }
}
