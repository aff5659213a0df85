/*
 * Drives the payment wizard. When the dialog opens, it captures the cart parameters and analytics
 * flow data. It then builds a view model for each step identifier on request, passing that shared
 * data to the checkout, web checkout and success factories. If the user closes the wizard while a
 * checkout step is current, it sets a result saying whether a fallback promo exists for the cart's
 * in-app item, and stores the cart as abandoned. The web checkout step also gets
 * StoreAbandonedCartParameters as a callback, so it can save the cart itself.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.FallbackPromo;
using MiraLor.Controls.Dialogs.Payment.ActiveSubscription;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.Controls.Dialogs.Payment.Success;
using MiraLor.Controls.Dialogs.Payment.WebCheckout;
using MiraLor.Controls.Loading;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using QuareFen.Monetization.Purchases;

namespace MiraLor.Controls.Dialogs.Payment
{
    public abstract class PaymentDialogViewModel : WizardViewModel
    {
        /// <summary>
        /// The user alias and login state are read once, in the constructor, and are not refreshed
        /// afterwards.
        /// </summary>
        protected readonly string userAlias;
        protected readonly bool isUserLoggedIn;
        protected readonly string label;
        protected readonly string abTestGroup;
        /// <summary>
        /// Filled by OnDialogOpened, and still null if the dialog was opened without
        /// PaymentDialogParameters; the steps and the close path dereference cartParams with the
        /// null-forgiving operator.
        /// </summary>
        protected GA4UserFlowData? userFlowData;
        protected CartParams? cartParams;

        public bool IsCheckoutClosed { get; private set; }

        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider;
        private readonly PaymentCheckoutVMFactory paymentCheckoutVMFactory;
        private readonly WebCheckoutVMFactory webCheckoutVMFactory;
        private readonly PaymentSuccessVMFactory paymentSuccessVMFactory;
        protected readonly ILogger logger;
        private readonly IFallbackPromoAvailability fallbackPromoAvailability;

        public PaymentDialogViewModel(
            IUserProvider userProvider,
            IABTestGroup abTestGroup,
            ISharedSettingsRepository settingsRepository,
            IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
            PaymentCheckoutVMFactory paymentCheckoutVMFactory,
            WebCheckoutVMFactory webCheckoutVMFactory,
            PaymentSuccessVMFactory paymentSuccessVMFactory,
            ILogger logger,
            IFallbackPromoAvailability fallbackPromoAvailability)
        {
            userAlias = userProvider.User.CurrentAlias;
            isUserLoggedIn = userProvider.User.IsLogged;
            this.settingsRepository = settingsRepository;
            this.abandonedPurchaseConfigProvider = abandonedPurchaseConfigProvider;
            this.abTestGroup = abTestGroup.ABTestGroup;
            this.paymentCheckoutVMFactory = paymentCheckoutVMFactory;
            this.webCheckoutVMFactory = webCheckoutVMFactory;
            this.paymentSuccessVMFactory = paymentSuccessVMFactory;
            this.logger = logger;
            this.fallbackPromoAvailability = fallbackPromoAvailability;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Parameters of any other type leave the cart and flow data unchanged.
            if (parameters is PaymentDialogParameters paymentParameters)
            {
                cartParams = paymentParameters.CartParams;
                userFlowData = paymentParameters.UserFlowData;
            }
        }

        public override void OnWizardExplicitClose()
        {
            base.OnWizardExplicitClose();

            // A result and an abandoned cart are produced only when the wizard is closed from a
            // checkout step; closing from Success or ActiveSubscription sets neither.
            if (CurrentStep is PaymentCheckoutViewModel or WebCheckoutViewModel)
            {
                // Throws a NullReferenceException if OnDialogOpened never set cartParams.
                bool isPromoAvailable = this.fallbackPromoAvailability.IsPromoAvailable(cartParams!.InApp);
                SetResult(new PaymentDialogResult(isPromoAvailable));
                StoreAbandonedCartParameters();
            }
        }

        /// <summary>
        /// Maps a PaymentWizardSteps identifier to a new step view model, with this wizard as
        /// owner; any other string throws ArgumentException.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep stepViewModel;
            switch (stepId)
            {
                case PaymentWizardSteps.Checkout:
                    // A new animation provider is created each time the checkout step is built.
                    Uri paymentLoadingAnimation = new LoadingLogoAnimationProvider().Get();
                    stepViewModel = paymentCheckoutVMFactory.Create(this, null, cartParams!, userFlowData!, this.abTestGroup, paymentLoadingAnimation);
                    break;
                case PaymentWizardSteps.WebCheckout:
                    stepViewModel = webCheckoutVMFactory.Create(this, null, cartParams!, userFlowData!, this.abTestGroup,
                        this.StoreAbandonedCartParameters);
                    break;
                case PaymentWizardSteps.Success:
                    stepViewModel = paymentSuccessVMFactory.Create(this, null, userAlias, cartParams!, isUserLoggedIn);
                    break;
                case PaymentWizardSteps.ActiveSubscription:
                    // Built directly rather than through a factory, and gets no cart or user data.
                    stepViewModel = new ActiveSubscriptionViewModel(this, null);
                    break;
                default:
                    throw new ArgumentException("Not supported Step");
            }

            return stepViewModel;
        }

        protected void StoreAbandonedCartParameters()
        {
            // Saves only when the cart asks for it and a settings repository was supplied.
            if (cartParams!.ShouldSaveCartData && settingsRepository != null!)
            {
                // A fresh abandoned-carts store is wrapped around the injected config provider and
                // repository on every call.
                SharedSettingsAbandonedCarts abandonedCarts = new SharedSettingsAbandonedCarts(abandonedPurchaseConfigProvider, settingsRepository);
                // The stored cart combines the cart parameters with the A/B test group captured at
                // construction, and its add-ons are copied in by the initializer.
                AbandonedCart cart = new AbandonedCart(cartParams.InApp, cartParams.Flow, cartParams.DiscountCode, cartParams.IsTrialAvailable, abTestGroup)
                {
                    AddOns = cartParams.AddOns,
                    SelectedAddOns = cartParams.SelectedAddOns
                };
                abandonedCarts.Store(cart);
            }
        }
    }
}
