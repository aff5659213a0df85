/*
 * Runs the lifetime one-off upsell dialog, which offers the one-off product together with an
 * optional recurring add-on that starts out selected. When the dialog opens with lifetime
 * parameters, it reads both product ids from configuration, logs the shown event and loads both
 * plans in the background; prices are requested without global discounts when the full-price
 * period applies to the one-off product. The loaded plans drive the discount badge, the add-on
 * title and description, and ShowPrice, which recomputes the displayed totals whenever the add-on
 * selection changes. BuyNow closes the dialog, logs the click and starts the purchase, using cart
 * parameters built from the same plans and discount flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.BrivoVia.Upgrade.StandaloneTrial;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils.Analytics;
using MiraLor.Utils;
using MiraLor.WebServices;
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.OneOffUpsell
{
    public class OneOffLifetimeDialogViewModel : DialogAware
    {
        private const string ScreenName = "One-off lifetime";

        private readonly IUpgrader upgrader;
        private readonly IPricingInfoService pricingInfoService;
        private readonly IOneOffFullPricePeriod fullPricePeriod;
        private readonly IOneOffUpsellConfigProvider oneOffUpsellConfigProvider;
        private readonly IDialogsService dialogsService;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// Captured at construction so the click event can report how long the view model existed.
        /// </summary>
        private readonly DateTime timeOfCreationUtc;

        private string clickedBy;
        private string oneOffInApp;
        private string addOnInApp;
        private GA4UserFlowData userFlowData;
        private Plan plan;
        private Plan addOnPlan;
        private Currency currency;
        /// <summary>
        /// Decided once in InitPlan and reused in BuyOneOff, so the cart request carries the same
        /// discount choice that produced the displayed prices.
        /// </summary>
        private bool ignoresGlobalDiscounts;

        public OneOffLifetimeDialogViewModel(
            IUpgrader upgrader,
            IPricingInfoService pricingInfoService,
            IOneOffFullPricePeriod fullPricePeriod,
            IOneOffUpsellConfigProvider oneOffUpsellConfigProvider,
            IDialogsService dialogsService,
            IGA4Analytics ga4Analytics,
            ILogger logger,
            ITelemetry telemetry)
        {
            this.upgrader = upgrader;
            this.pricingInfoService = pricingInfoService;
            this.fullPricePeriod = fullPricePeriod;
            this.oneOffUpsellConfigProvider = oneOffUpsellConfigProvider;
            this.dialogsService = dialogsService;
            this.ga4Analytics = ga4Analytics;
            this.logger = logger;
            this.telemetry = telemetry;
            timeOfCreationUtc = DateTime.UtcNow;

            Features =
            [
                SharedStrings.OneOffLifetimeDialogFeatureCompatible,
                SharedStrings.OneOffLifetimeDialogFeatureEditing,
                SharedStrings.OneOffLifetimeDialogFeatureOneDevice
            ];
            // Starts with an empty storage amount; InitPlan overwrites it only when the add-on
            // plan is returned.
            addOnDescription = string.Format(SharedStrings.OneOffLifetimeDialogAddOnDescription, string.Empty);

            BuyNowCommand = new DelegateCommand(BuyNow);
        }

        public ICommand BuyNowCommand { get; }

        public IReadOnlyList<string> Features { get; }

        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        private string price;

        public string Price
        {
            get => price;
            private set => SetProperty(ref price, value);
        }

        private string fullPrice;

        public string FullPrice
        {
            get => fullPrice;
            private set => SetProperty(ref fullPrice, value);
        }

        private string priceCaption;

        public string PriceCaption
        {
            get => priceCaption;
            private set => SetProperty(ref priceCaption, value);
        }

        private bool hasDiscount;

        public bool HasDiscount
        {
            get => hasDiscount;
            private set => SetProperty(ref hasDiscount, value);
        }

        private string discountBadge;

        public string DiscountBadge
        {
            get => discountBadge;
            private set => SetProperty(ref discountBadge, value);
        }

        private bool hasAddOn;

        public bool HasAddOn
        {
            get => hasAddOn;
            private set => SetProperty(ref hasAddOn, value);
        }

        /// <summary>
        /// Defaults to true, so when an add-on exists the combined price is shown first and the
        /// add-on goes into SelectedAddOns unless the selection is cleared.
        /// </summary>
        private bool isAddOnSelected = true;

        public bool IsAddOnSelected
        {
            get => isAddOnSelected;
            set
            {
                // ShowPrice runs only when SetProperty reports a change; setting the same value
                // again does not recompute prices.
                if (SetProperty(ref isAddOnSelected, value))
                {
                    ShowPrice();
                }
            }
        }

        private string addOnTitle;

        public string AddOnTitle
        {
            get => addOnTitle;
            private set => SetProperty(ref addOnTitle, value);
        }

        private string addOnDescription;

        public string AddOnDescription
        {
            get => addOnDescription;
            private set => SetProperty(ref addOnDescription, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Other parameter types are ignored: no product ids are read and no load starts, so
            // plan stays null and ShowPrice does nothing.
            if (parameters is OneOffLifetimeDialogParameters lifetimeDialogParameters)
            {
                clickedBy = lifetimeDialogParameters.ClickedBy;
                userFlowData = lifetimeDialogParameters.UserFlowData;
                userFlowData.TryAddScreenName(ScreenName);

                var config = oneOffUpsellConfigProvider.GetOneOffUpsellConfiguration();
                oneOffInApp = config.OneOffInApp;
                addOnInApp = config.AddOnInApp;

                ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, false);
                InitPlan().Forget(logger);
            }
        }

        private async Task InitPlan()
        {
            IsBusy = true;

            try
            {
                // Evaluated before the fetch because the same flag goes both to the pricing
                // request and later to the cart parameters.
                ignoresGlobalDiscounts = fullPricePeriod.IsNowFor(oneOffInApp);
                // Both products are fetched in one request; the one-off plan is read directly,
                // while the add-on is treated as optional and checked with TryGetValue below.
                var plansInfo = await pricingInfoService.GetPlansInfo([oneOffInApp, addOnInApp], ignoresGlobalDiscounts: ignoresGlobalDiscounts);
                plan = plansInfo.Plans[oneOffInApp];
                currency = plansInfo.Currency;

                // A discount counts only if it has a type and a non-empty amount; the badge text
                // is formatted either way, so only HasDiscount tells whether the discount applies.
                HasDiscount = plan.Price.DiscountType is not null && !string.IsNullOrEmpty(plan.Price.Discount);
                DiscountBadge = string.Format(SharedStrings.OneOffLifetimeDialogDiscountBadge, plan.Price.Discount);

                // TryGetValue assigns addOnPlan through its out argument, so code must read
                // addOnPlan only when HasAddOn is true.
                HasAddOn = plansInfo.Plans.TryGetValue(addOnInApp, out addOnPlan);
                if (HasAddOn)
                {
                    // The title format depends on the add-on's billing period and receives its
                    // discounted price; for example, a yearly add-on gets the yearly title with
                    // that price inserted.
                    AddOnTitle = string.Format(GetAddOnTitleFormat(BillingPeriodHelper.ToBillingPeriod(addOnPlan.BillingPeriod)), addOnPlan.GetDiscountedPriceFormated());
                    AddOnDescription = string.Format(SharedStrings.OneOffLifetimeDialogAddOnDescription, addOnPlan.AdditionalInfo.StorageInBytes.ToKBytesString());
                }

                // Needed here because the default IsAddOnSelected value never triggered ShowPrice,
                // and any earlier ShowPrice call returned early while plan was null.
                ShowPrice();
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to load the one-off plan in OneOffLifetimeDialogViewModel", ex);
                telemetry.SendException(ex);
                RaiseRequestClose();
                dialogsService.ShowGenericErrorDialog();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Yearly and Weekly get their own title formats; any other period uses the monthly one.
        /// </summary>
        private static string GetAddOnTitleFormat(QuareFen.Constants.Monetization.BillingPeriodUnit billingPeriod)
        {
            return billingPeriod switch
            {
                QuareFen.Constants.Monetization.BillingPeriodUnit.Yearly => SharedStrings.OneOffLifetimeDialogAddOnTitleYearly,
                QuareFen.Constants.Monetization.BillingPeriodUnit.Weekly => SharedStrings.OneOffLifetimeDialogAddOnTitleWeekly,
                _ => SharedStrings.OneOffLifetimeDialogAddOnTitleMonthly
            };
        }

        private void ShowPrice()
        {
            // Guards calls from the IsAddOnSelected setter that happen before InitPlan has stored
            // the plan.
            if (plan is null)
            {
                return;
            }

            // With the add-on present and selected, both discounted prices and both full prices
            // are summed and formatted the way the one-off plan formats its sell price. For
            // example, 49.99 plus 9.99 shows 59.98, and full prices of 99.99 plus 19.99 show
            // 119.98. The caption then states the add-on's recurring sell price for its period.
            if (HasAddOn && IsAddOnSelected)
            {
                Price = plan.FormatLikeSellPrice(plan.GetDiscountedPrice() + addOnPlan.GetDiscountedPrice());
                FullPrice = plan.FormatLikeSellPrice(plan.Price.Full + addOnPlan.Price.Full);
                PriceCaption = string.Format(GetTodayThenFormat(BillingPeriodHelper.ToBillingPeriod(addOnPlan.BillingPeriod)), addOnPlan.Price.SellPriceFormated);
            }
            else
            {
                // Without the add-on, only the one-off plan's own prices are shown, captioned as a
                // one-off purchase.
                Price = plan.GetDiscountedPriceFormated();
                FullPrice = plan.Price.FullPrice;
                PriceCaption = SharedStrings.OneOffLifetimeDialogOneOffPurchase;
            }
        }

        /// <summary>
        /// Picks the caption format from the add-on's billing period, defaulting to monthly for
        /// anything other than Yearly and Weekly.
        /// </summary>
        private static string GetTodayThenFormat(QuareFen.Constants.Monetization.BillingPeriodUnit billingPeriod)
        {
            return billingPeriod switch
            {
                QuareFen.Constants.Monetization.BillingPeriodUnit.Yearly => SharedStrings.OneOffLifetimeDialogTodayThenYearly,
                QuareFen.Constants.Monetization.BillingPeriodUnit.Weekly => SharedStrings.OneOffLifetimeDialogTodayThenWeekly,
                _ => SharedStrings.OneOffLifetimeDialogTodayThenMonthly
            };
        }

        private void BuyNow()
        {
            // Closing comes first, so a failed purchase is reported by the generic error dialog
            // rather than by this one.
            RaiseRequestClose();
            ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, false, timeOfCreationUtc.SinceUtcNow());
            BuyOneOff().Forget(logger);
        }

        private async Task BuyOneOff()
        {
            try
            {
                // Cart parameters come from the one-off plan; the last argument is true only when
                // the plan includes at least one mobile device.
                var redirectParams = new CartRedirectParams(
                    plan.AdditionalInfo.PurchaseProduct,
                    plan.BillingPeriod,
                    plan.TrialPeriod,
                    currency.Code,
                    plan.Price.Sell,
                    plan.AdditionalInfo.StorageInBytes,
                    plan.AdditionalInfo.DevicesMobile > 0)
                {
                    AddOns = HasAddOn ? [addOnInApp] : [],
                    SelectedAddOns = HasAddOn && IsAddOnSelected ? [addOnInApp] : [],
                    IgnoresGlobalDiscounts = ignoresGlobalDiscounts
                };

                // The flow is recorded on the user flow data before Upgrade receives it.
                userFlowData.TryAddFlow("regular");
                await upgrader.Upgrade(clickedBy, oneOffInApp, null, userFlowData, redirectParams);
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to initiate the one-off purchase from OneOffLifetimeDialogViewModel", ex);
                telemetry.SendException(ex);
                dialogsService.ShowGenericErrorDialog();
            }
        }
    }
}
