/*
 * Runs the wizard step that sends the user to an external web cart and waits for the purchase to
 * show up in the app. On navigation in, it snapshots premium status and subscription IDs,
 * subscribes to a shared-setting notification for created subscriptions, builds the cart URL (with
 * account and token when logged in), opens it and starts a timeout timer. A purchase is detected
 * by the notification handler, a manual refresh or the timer firing; each path refreshes purchase
 * state, compares it with the snapshot and moves to the Success step with details of the
 * subscription. Cancel, closing and leaving the step dispose the subscription and stop the timer,
 * and user actions and outcomes are reported to GA4 analytics.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen;
using QuareFen.Account;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using MiraLor.AppMode;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Settings;
using QuareFen.Wpf.Windows;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.FallbackPromo;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices.Results;
using MiraLor.Help;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite;
using OfficeSuite.BrivoVia;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.Settings;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.AppLinks;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiraLor.Controls.Dialogs.Payment.WebCheckout
{
    public class WebCheckoutViewModel : WizardStepViewModel
    {
        /// <summary>
        /// These constants go into every popup analytics payload built by GetPopupUserFlowData.
        /// </summary>
        private const string ScreenName = "WaitingWizardDialog";
        /// <summary>
        /// Added to the shared user flow data in the constructor; the flow's ScreenName is later
        /// put into the cart URL.
        /// </summary>
        private const string WebPaywallScreenName = "WebPaywall";
        private const string PopupHintType = "AutomaticInfoDIalog";
        private const string PopupTriggeredBy = "WebPurchaseFlow";

        private readonly IStepTransition stepTransition;
        private readonly string defaultNavigateBackStep;
        private readonly WebCartLinksConfig cartLinks;
        private readonly CartParams cartParams;
        private readonly IBrivoViaService brivoViaService;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly string abTestGroup;
        private readonly IApplicationMode premiumState;
        private readonly ILogger logger;
        private readonly ICheckoutService checkoutService;
        private readonly IDeviceIdService deviceIdService;
        private readonly IFallbackPromoAvailability fallbackPromoAvailability;
        private readonly IUriOpener uriOpener;
        private readonly ITrialAvailability trialAvailability;
        private readonly IWindowFlashingService windowFlashingService;
        private readonly HelpCenter helpCenter;
        private readonly Action abandonCartAction;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly GA4UserFlowData userFlowData;
        private readonly IGA4Analytics ga4Analytics;

        /// <summary>
        /// True from the moment the cart opens until the timeout expires or the user cancels;
        /// analytics actions use it to choose a Waiting or an Expired prefix.
        /// </summary>
        private bool isWaitingForWebPurchase;
        /// <summary>
        /// While true, CanRefreshStatus returns false, so the refresh command cannot start a second
        /// refresh on top of a running one.
        /// </summary>
        private bool isRefreshingPurchase;
        private DispatcherTimer waitingTimeoutTimer;
        private IDisposable notificationSubscription;
        /// <summary>
        /// Once set, a detected purchase still stops the timer but no longer flashes the window or
        /// navigates to Success.
        /// </summary>
        private bool isNavigatedFrom;
        /// <summary>
        /// Started only when the cart came without redirect params; it is awaited later to fill
        /// them in for the Success step.
        /// </summary>
        private Task<PlansInfo> inAppInfoTask;
        /// <summary>
        /// Together with the next field, this is the premium snapshot taken before the cart opens,
        /// which IsPurchased compares against.
        /// </summary>
        private bool wasPremiumBeforeCart;
        private HashSet<long> subscriptionIdsBeforeCart = new HashSet<long>();

        public WebCheckoutViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            WebCartLinksConfig cartLinks, CartParams cartParams, IBrivoViaService brivoViaService,
            IWebUrlBuilder webUrlBuilder, string abTestGroup, IApplicationMode premiumState, HelpCenter helpCenter,
            Action abandonCartAction, ISharedSettingsRepository sharedSettingsRepository,
            IWebCartWaitingConfig webCartWaitingConfig, GA4UserFlowData userFlowData, IGA4Analytics ga4Analytics,
            ILogger logger, ICheckoutService checkoutService, IWindowFlashingService windowFlashingService,
            IDeviceIdService deviceIdService, IFallbackPromoAvailability fallbackPromoAvailability,
            IUriOpener uriOpener, ITrialAvailability trialAvailability) : base(stepTransition, defaultNavigateBackStep)
        {
            this.stepTransition = stepTransition;
            this.defaultNavigateBackStep = defaultNavigateBackStep;
            this.cartLinks = cartLinks;
            this.cartParams = cartParams;
            this.brivoViaService = brivoViaService;
            this.webUrlBuilder = webUrlBuilder;
            this.abTestGroup = abTestGroup;
            this.premiumState = premiumState;
            this.logger = logger;
            this.checkoutService = checkoutService;
            this.deviceIdService = deviceIdService;
            this.fallbackPromoAvailability = fallbackPromoAvailability;
            this.uriOpener = uriOpener;
            this.trialAvailability = trialAvailability;
            this.windowFlashingService = windowFlashingService;
            this.helpCenter = helpCenter;
            this.abandonCartAction = abandonCartAction;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.userFlowData = userFlowData;
            // Registered here, before OnNavigatedTo builds any cart URL that reads ScreenName.
            this.userFlowData.TryAddScreenName(WebPaywallScreenName);
            this.ga4Analytics = ga4Analytics;

            // ObservesProperty makes the command re-query CanRefreshStatus each time
            // IsRefreshingPurchase changes, enabling and disabling the button.
            RefreshStatusCommand = new DelegateCommand(RefreshStatus, CanRefreshStatus)
                .ObservesProperty(() => IsRefreshingPurchase);
            RetryOrderCommand = new DelegateCommand(RetryOrder);
            ContactSupportCommand = new DelegateCommand(ContactSupport);
            CancelCommand = new DelegateCommand(Cancel);

            waitingTimeoutTimer = new DispatcherTimer();
            // A configured timeout of 15 gives a 15-minute interval; zero or a negative value
            // attaches no Tick handler and leaves the interval at zero, so StartTimer never starts
            // the timer and the step waits without expiring.
            SetupTimer(TimeSpan.FromMinutes(webCartWaitingConfig.WebCartTimeoutInMinutes));
        }

        #region Properties

        public override string Id => "Checkout";

        public bool IsWaitingForWebPurchase
        {
            get => isWaitingForWebPurchase;
            set => SetProperty(ref isWaitingForWebPurchase, value);
        }

        /// <summary>
        /// Private, but SetProperty still raises change notification, which the refresh command
        /// observes.
        /// </summary>
        private bool IsRefreshingPurchase
        {
            get => isRefreshingPurchase;
            set => SetProperty(ref isRefreshingPurchase, value);
        }

        #endregion

        #region Commands

        public ICommand RefreshStatusCommand { get; }

        public ICommand RetryOrderCommand { get; }

        public ICommand ContactSupportCommand { get; }

        public ICommand CancelCommand { get; }

        #endregion

        /// <summary>
        /// The snapshot and the subscription are set up before the cart opens, so a purchase
        /// completed quickly in the browser is still recognised as new.
        /// </summary>
        public override async void OnNavigatedTo(string navigateFrom)
        {
            if (cartParams.CartRedirectParams == null)
            {
                // Left unawaited so the plans load while the user is in the browser.
                inAppInfoTask = checkoutService.GetPlansInfo([cartParams.InApp]);
            }
            wasPremiumBeforeCart = premiumState.IsPremium;
            subscriptionIdsBeforeCart = premiumState.Subscriptions
                .Select(subscription => subscription.Id)
                .ToHashSet();
            // The returned handle is kept so CleanUp can dispose it; the handler is registered
            // with the current synchronization context.
            notificationSubscription = sharedSettingsRepository.SubscribeForNotifications<ISubscriptionCreatedNotificationSettings>(HandleSubscriptionCreated, SynchronizationContext.Current);
            ga4Analytics.TrackPopupShown(GetPopupUserFlowData());

            await OpenWebCart();
        }

        /// <summary>
        /// Virtual so a derived step can change where a successful purchase leads.
        /// </summary>
        protected virtual void NavigateToSuccessStep(PaymentTransitionArguments paymentTransitionArguments)
        {
            stepTransition.GoToState("Success", paymentTransitionArguments);
        }

        /// <summary>
        /// Shared by the refresh path and the notification handler; the timer stops in every case,
        /// but flashing and navigation happen only while this step is still shown.
        /// </summary>
        private void ShowSuccessCore(PaymentTransitionArguments paymentTransitionArguments)
        {
            StopTimer();
            if (!isNavigatedFrom)
            {
                windowFlashingService.Flash(3);
                NavigateToSuccessStep(paymentTransitionArguments);
            }
        }

        /// <summary>
        /// The follow-up refresh is started without awaiting, so closing the wizard is not held up
        /// by network calls.
        /// </summary>
        public override void OnWizardClosing(Action cancelAction)
        {
            CleanUp();
            RefreshAfterClose().Forget(logger);
        }

        /// <summary>
        /// Refreshes the purchase status and trial availability after the wizard modal closes.
        /// </summary>
        private async Task RefreshAfterClose()
        {
            // Refreshes only if the user was still waiting and no new purchase had been detected,
            // so a purchase finished just before the close still reaches the app's state.
            if (!IsPurchased() && IsWaitingForWebPurchase)
            {
                await TryRefreshPurchase();
            }

            // Trial availability is refreshed only for a non-premium user whose trial is still
            // flagged as available, since a purchase may have used it up.
            if (!premiumState.IsPremium && trialAvailability.IsTrialAvailable)
            {
                await trialAvailability.Refresh();
            }
        }

        /// <summary>
        /// Marked before cleanup so any purchase detection still running afterwards will not
        /// navigate.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            isNavigatedFrom = true;
            CleanUp();
        }

        /// <summary>
        /// The dismiss action is named after the current phase, for example WaitingDismiss before
        /// the timeout and ExpiredDismiss after it.
        /// </summary>
        public override void OnWizardExplicitClose()
        {
            string action = IsWaitingForWebPurchase
                ? "WaitingDismiss"
                : "ExpiredDismiss";
            ga4Analytics.TrackPopupClicked(GetPopupUserFlowData(), action);
        }

        /// <summary>
        /// Can run twice (leaving the step, then closing the wizard): the subscription is nulled
        /// after disposal, and removing a handler that is not attached has no effect.
        /// </summary>
        private void CleanUp()
        {
            notificationSubscription?.Dispose();
            notificationSubscription = null;
            StopTimer();
            waitingTimeoutTimer.Tick -= WaitingTimeoutTimerTick;
        }

        private async Task OpenWebCart()
        {
            // Setting the waiting state and restarting the timer here means a retry also returns
            // an expired step to waiting with a full timeout.
            IsWaitingForWebPurchase = true;
            StartTimer();
            // The flow value "upgrade_plan" selects the plan-upgrade cart; any other flow,
            // including null, uses the standard cart URL.
            string baseCartUri = cartParams.Flow == "upgrade_plan"
                ? cartLinks.CartUrlForPlanUpgrade : cartLinks.CartUrl;

            string cartUrl;
            User user = brivoViaService.User;
            int quantity = cartParams.Quantity;
            IReadOnlyList<string> addOns = cartParams.AddOns;

            // Only the logged-in overload receives the account and token; both overloads otherwise
            // get the same cart parameters.
            if (user.IsLogged)
            {
                cartUrl = await webUrlBuilder.BuildWebCartUrl(
                    user.Account,
                    user.Token,
                    baseCartUri,
                    cartParams.ClickedBy,
                    cartParams.DiscountCode,
                    deviceIdService.GetDeviceId(),
                    this.abTestGroup,
                    cartParams.InApp,
                    cartParams.IsTrialAvailable,
                    cartParams.Flow,
                    cartParams.SubscriptionId,
                    this.userFlowData.ScreenName,
                    this.cartLinks.CartVersion,
                    CancellationToken.None,
                    quantity,
                    addOns,
                    cartParams.IgnoresGlobalDiscounts,
                    cartParams.SelectedAddOns);
            }
            else
            {
                cartUrl = await webUrlBuilder.BuildWebCartUrl(
                    baseCartUri,
                    cartParams.ClickedBy,
                    cartParams.DiscountCode,
                    deviceIdService.GetDeviceId(),
                    this.abTestGroup,
                    cartParams.InApp,
                    cartParams.IsTrialAvailable,
                    cartParams.Flow,
                    cartParams.SubscriptionId,
                    this.userFlowData.ScreenName,
                    this.cartLinks.CartVersion,
                    CancellationToken.None,
                    quantity,
                    addOns,
                    cartParams.IgnoresGlobalDiscounts,
                    cartParams.SelectedAddOns);
            }

            // Only the part before the first '?' is logged, so for "a/cart?x=1" the log shows
            // "a/cart" and the query string is left out.
            string loggedCartUrl = cartUrl?.Split('?')[0];
            logger.LogInfo($"Cart URL: {loggedCartUrl}");
            uriOpener.OpenSafe(cartUrl);
        }

        /// <summary>
        /// The click is tracked before the refresh, so analytics records the phase the user saw
        /// when clicking.
        /// </summary>
        private async void RefreshStatus()
        {
            string action = IsWaitingForWebPurchase
                ? "WaitingRefresh"
                : "ExpiredRefresh";
            ga4Analytics.TrackPopupClicked(GetPopupUserFlowData(), action);

            await RefreshStatusAndShowSuccessIfPurchased();
        }

        /// <summary>
        /// Returns true when a purchase was found and Success was shown. Purchase and auto-close
        /// analytics fire only when a pending subscription ID is consumed here; the notification
        /// handler clears that ID when it handles it, so a purchase it has already reported is not
        /// tracked again.
        /// </summary>
        private async Task<bool> RefreshStatusAndShowSuccessIfPurchased()
        {
            await TryRefreshPurchase();
            if (IsPurchased())
            {
                long subscriptionId = GetSubscriptionIdAndClear();
                if (subscriptionId > 0)
                {
                    TrackSuccessPurchase();
                    ga4Analytics.TrackPopupAutoClose(GetPopupUserFlowData());
                }
                ShowSuccessCore(await GetPaymentTransitionArgs(subscriptionId));
                return true;
            }
            return false;
        }

        /// <summary>
        /// A user who was not premium before the cart counts as purchased once premium. A user who
        /// was premium with subscription IDs {5} counts only once a subscription with another ID,
        /// such as 7, appears.
        /// </summary>
        private bool IsPurchased() => premiumState.IsPremium
                                      && (!wasPremiumBeforeCart
                                          || premiumState.Subscriptions.Any(subscription
                                              => !subscriptionIdsBeforeCart.Contains(subscription.Id)));

        private bool CanRefreshStatus() => !IsRefreshingPurchase;

        private async void ContactSupport()
        {
            string action = IsWaitingForWebPurchase
                ? "WaitingContactSupport"
                : "ExpiredContactSupport";
            ga4Analytics.TrackPopupClicked(GetPopupUserFlowData(), action);

            await helpCenter.Open();
        }

        private async void RetryOrder()
        {
            string action = IsWaitingForWebPurchase
                ? "WaitingRetry"
                : "ExpiredRetry";
            ga4Analytics.TrackPopupClicked(GetPopupUserFlowData(), action);

            // Reopens the cart with a freshly built URL and restarts the timeout.
            await OpenWebCart();
        }

        /// <summary>
        /// The timer is stopped first so the timeout cannot fire while the step is finishing.
        /// </summary>
        private void Cancel()
        {
            StopTimer();
            string action = IsWaitingForWebPurchase
                            ? "WaitingCancel"
                            : "ExpiredCancel";
            ga4Analytics.TrackPopupClicked(GetPopupUserFlowData(), action);

            // The dialog result tells the caller whether a fallback promo exists for this in-app
            // product; the abandon callback may be null.
            bool promoAvailable = fallbackPromoAvailability.IsPromoAvailable(cartParams.InApp);
            stepTransition.Finish(new PaymentDialogResult(promoAvailable));
            IsWaitingForWebPurchase = false;
            abandonCartAction?.Invoke();
        }

        private PopupShownUserFlowData GetPopupUserFlowData()
            => new(userFlowData.TrackingId, PopupTriggeredBy, ScreenName, PopupHintType, premiumState);

        /// <summary>
        /// Acts only when SubscriptionId is among the changed setting names and a positive ID was
        /// pending. If the premium snapshot does not yet show the purchase, it refreshes first so
        /// that GetPaymentTransitionArgs can find the new subscription; a failed refresh still
        /// leads to the Success step.
        /// </summary>
        protected internal async void HandleSubscriptionCreated(IEnumerable<string> propertyNames)
        {
            if (propertyNames.Contains(nameof(ISubscriptionCreatedNotificationSettings.SubscriptionId)))
            {
                long subscriptionId = GetSubscriptionIdAndClear();

                if (subscriptionId > 0)
                {
                    if (!IsPurchased())
                    {
                        await TryRefreshPurchase();
                    }
                    TrackSuccessPurchase();
                    ga4Analytics.TrackPopupAutoClose(GetPopupUserFlowData());
                    PaymentTransitionArguments paymentTransitionArguments =
                        await GetPaymentTransitionArgs(subscriptionId);
                    ShowSuccessCore(paymentTransitionArguments);
                }
            }
        }

        private void TrackSuccessPurchase()
        {
            // Without redirect params, a null billing period is passed to the helper, and the
            // purchase product, billing period and trial period are sent as null.
            bool isSubscription = BillingPeriodHelper.IsSubscription(cartParams.CartRedirectParams?.BillingPeriod);
            var ga4OfferTypeEvaluator = new GA4OfferTypeEvaluator();
            var offerType = ga4OfferTypeEvaluator.Evaluate(cartParams.IsTrialAvailable);

            // Add-on purchases override whatever offer type was evaluated from trial availability.
            if (cartParams.IsAddOn)
                offerType = "add-on";
            
            ga4Analytics.TrackPurchaseSuccess(
                cartParams.Flow,
                cartParams.DiscountCode,
                cartParams.CartRedirectParams?.PurchaseProduct,
                cartParams.InApp,
                cartParams.CartRedirectParams?.BillingPeriod,
                cartParams.CartRedirectParams?.TrialPeriod,
                userFlowData,
                offerType,
                isSubscription,
                cartParams.IsTrialAvailable);
        }

        /// <summary>
        /// Reads the shared ID and resets it to -1 within a single ReadWriteAtomic call, so a given
        /// ID is returned to one caller only. With nothing pending, it returns -1, which callers
        /// reject with their subscriptionId &gt; 0 checks.
        /// </summary>
        private long GetSubscriptionIdAndClear()
        {
            const long noSubscriptionId = -1;
            long subscriptionId = 0;
            sharedSettingsRepository.ReadWriteAtomic(
                (ISubscriptionCreatedNotificationSettings notificationSettings) =>
                {
                    subscriptionId = notificationSettings.SubscriptionId;
                    if (notificationSettings.SubscriptionId != noSubscriptionId)
                    {
                        notificationSettings.SubscriptionId = noSubscriptionId;
                    }
                });
            return subscriptionId;
        }

        /// <summary>
        /// Returns true on success, but every caller ignores the result. ServerUnavailableException
        /// is swallowed without logging, and any other exception is logged. The finally block
        /// always clears IsRefreshingPurchase, which re-enables the refresh command.
        /// </summary>
        private async Task<bool> TryRefreshPurchase()
        {
            IsRefreshingPurchase = true;
            try
            {
                await brivoViaService.RefreshPurchase();
                return true;
            }
            catch (ServerUnavailableException)
            {
                // Ignore this error
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to refresh the user purchase.", ex);
            }
            finally
            {
                IsRefreshingPurchase = false;
            }

            return false;
        }

        /// <summary>
        /// With -1 or an ID not in the current subscriptions, the trial end date stays
        /// DateTime.MinValue and the email stays empty.
        /// </summary>
        private async Task<PaymentTransitionArguments> GetPaymentTransitionArgs(long subscriptionId)
        {
            var subscription = premiumState.Subscriptions.FirstOrDefault(subscription =>
                subscription.Id == subscriptionId);

            DateTime trialEndDate = DateTime.MinValue;
            string cartEmail = string.Empty;
            if (subscription != null)
            {
                // ValidTo holds a Unix timestamp; a trial end date is produced only for a
                // subscription that is in trial and has ValidTo set.
                trialEndDate = subscription.InTrial == true && subscription.ValidTo != null
                    ? UnixTimeConverter.FromUnixTimestamp(subscription.ValidTo.Value)
                    : DateTime.MinValue;

                cartEmail = subscription.LastPaymentPayload?.CustomerEmail ?? string.Empty;
            }

            // Fills in the missing redirect params from the first plan returned. This changes the
            // shared cartParams, but TrackSuccessPurchase runs before this method on both success
            // paths and so still sees null there. Any failure, including an empty plan list, is
            // swallowed and leaves them null.
            if (cartParams.CartRedirectParams == null && inAppInfoTask != null)
            {
                try
                {
                    PlansInfo plansInfo = await inAppInfoTask;
                    var inAppPlan = plansInfo.Plans.First().Value;
                    cartParams.CartRedirectParams = new CartRedirectParams(
                        inAppPlan.AdditionalInfo.PurchaseProduct,
                        inAppPlan.BillingPeriod,
                        inAppPlan.TrialPeriod,
                        plansInfo.Currency.Code,
                        inAppPlan.Price.Sell,
                        inAppPlan.AdditionalInfo.StorageInBytes,
                        inAppPlan.AdditionalInfo.DevicesMobile > 0);
                }
                catch
                {
                }
            }

            // Without redirect params, the storage size is 0, mobile support is false and the
            // product is an empty string.
            return new PaymentTransitionArguments(
                trialEndDate,
                cartEmail,
                cartParams.CartRedirectParams?.StorageSize ?? 0,
                cartParams.CartRedirectParams?.SupportMobileDevices ?? false,
                cartParams.CartRedirectParams?.PurchaseProduct ?? string.Empty);
        }

        /// <summary>
        /// The Tick handler and the interval are set only for a positive timeout; StartTimer relies
        /// on that zero interval to skip starting.
        /// </summary>
        private void SetupTimer(TimeSpan interval)
        {
            if (interval > TimeSpan.Zero)
            {
                waitingTimeoutTimer.Tick += WaitingTimeoutTimerTick;
                waitingTimeoutTimer.Interval = interval;
            }
        }

        /// <summary>
        /// A running timer is stopped before Start, so a retry measures the full timeout again from
        /// now.
        /// </summary>
        private void StartTimer()
        {
            if (waitingTimeoutTimer.IsEnabled)
            {
                StopTimer();
            }

            if (waitingTimeoutTimer.Interval > TimeSpan.Zero)
            {
                logger.LogInfo($"Starting waiting for Web purchase timeout timer for {waitingTimeoutTimer.Interval}");
                waitingTimeoutTimer.Start();
            }
        }

        /// <summary>
        /// The timer is stopped first so it fires once per wait and does not repeat while the final
        /// refresh is in flight.
        /// </summary>
        private async void WaitingTimeoutTimerTick(object sender, EventArgs e)
        {
            waitingTimeoutTimer.Stop();
            await OnWaitingTimeout();
        }

        /// <summary>
        /// Virtual. Makes one last purchase check; if none is found, it switches to the expired
        /// state and flashes the window to get the user's attention.
        /// </summary>
        protected virtual async Task OnWaitingTimeout()
        {
            if (!await RefreshStatusAndShowSuccessIfPurchased())
            {
                IsWaitingForWebPurchase = false;
                windowFlashingService.Flash(3);
            }
        }

        private void StopTimer()
        {
            waitingTimeoutTimer.Stop();
        }
    }
}
