/*
 * Runs the add-on upsell dialog. When the dialog opens with add-on parameters, it records who
 * triggered it, reads the add-on product id from the upsell configuration, logs the shown event
 * and loads that plan's price in the background. Loading fills Price, BillingPeriodLabel and the
 * storage line of Features; if loading fails, it closes the dialog and shows the generic error
 * dialog. Continue closes the dialog, logs the click with how long the view model has existed,
 * then starts the purchase using the plan and currency saved during loading.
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
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.OneOffUpsell
{
    public class OneOffAddOnDialogViewModel : DialogAware
    {
        private const string ScreenName = "One-off add-on";

        private readonly IUpgrader upgrader;
        private readonly IPricingInfoService pricingInfoService;
        private readonly IOneOffUpsellConfigProvider oneOffUpsellConfigProvider;
        private readonly IDialogsService dialogsService;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// Set once at construction; Continue passes the time elapsed since then to the click
        /// event.
        /// </summary>
        private readonly DateTime timeOfCreationUtc;

        private string clickedBy;
        private string addOnInApp;
        private GA4UserFlowData userFlowData;
        private Plan plan;
        private Currency currency;

        public OneOffAddOnDialogViewModel(
            IUpgrader upgrader,
            IPricingInfoService pricingInfoService,
            IOneOffUpsellConfigProvider oneOffUpsellConfigProvider,
            IDialogsService dialogsService,
            IGA4Analytics ga4Analytics,
            ILogger logger,
            ITelemetry telemetry)
        {
            this.upgrader = upgrader;
            this.pricingInfoService = pricingInfoService;
            this.oneOffUpsellConfigProvider = oneOffUpsellConfigProvider;
            this.dialogsService = dialogsService;
            this.ga4Analytics = ga4Analytics;
            this.logger = logger;
            this.telemetry = telemetry;
            timeOfCreationUtc = DateTime.UtcNow;

            // Fills the feature list at once with an empty storage amount, so the list has content
            // before the plan loads; InitPlan replaces it with the real storage figure.
            Features = CreateFeatures(string.Empty);
            ContinueCommand = new DelegateCommand(Continue);
        }

        public ICommand ContinueCommand { get; }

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

        private string billingPeriodLabel;

        public string BillingPeriodLabel
        {
            get => billingPeriodLabel;
            private set => SetProperty(ref billingPeriodLabel, value);
        }

        private IReadOnlyList<string> features;

        public IReadOnlyList<string> Features
        {
            get => features;
            private set => SetProperty(ref features, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Other parameter types are ignored, leaving clickedBy, userFlowData and addOnInApp
            // null and starting no plan load.
            if (parameters is OneOffAddOnDialogParameters addOnDialogParameters)
            {
                clickedBy = addOnDialogParameters.ClickedBy;
                userFlowData = addOnDialogParameters.UserFlowData;
                userFlowData.TryAddScreenName(ScreenName);

                addOnInApp = oneOffUpsellConfigProvider.GetOneOffUpsellConfiguration().AddOnInApp;

                ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, false);
                // The load task is passed to Forget with the logger instead of being awaited, so
                // this method returns while prices are still being fetched and IsBusy is true.
                InitPlan().Forget(logger);
            }
        }

        private async Task InitPlan()
        {
            IsBusy = true;

            try
            {
                // Requests only the add-on product; the plan and currency are kept in fields
                // because BuyAddOn needs them later to build the cart parameters.
                var plansInfo = await pricingInfoService.GetPlansInfo([addOnInApp]);
                plan = plansInfo.Plans[addOnInApp];
                currency = plansInfo.Currency;

                Price = plan.GetDiscountedPriceFormated();
                BillingPeriodLabel = GetBillingPeriodLabel(BillingPeriodHelper.ToBillingPeriod(plan.BillingPeriod));
                Features = CreateFeatures(plan.AdditionalInfo.StorageInBytes.ToKBytesString());
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to load the add-on plan in OneOffAddOnDialogViewModel", ex);
                telemetry.SendException(ex);
                // Any exception while fetching or formatting closes this dialog and shows the
                // generic error dialog in its place; the finally block still resets IsBusy.
                RaiseRequestClose();
                dialogsService.ShowGenericErrorDialog();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only Yearly and Weekly have their own labels; every other billing period falls back to
        /// the monthly label.
        /// </summary>
        private static string GetBillingPeriodLabel(QuareFen.Constants.Monetization.BillingPeriodUnit billingPeriod)
        {
            return billingPeriod switch
            {
                QuareFen.Constants.Monetization.BillingPeriodUnit.Yearly => SharedStrings.MonetizationTabYearly,
                QuareFen.Constants.Monetization.BillingPeriodUnit.Weekly => SharedStrings.MonetizationTabWeekly,
                _ => SharedStrings.MonetizationTabMonthly
            };
        }

        /// <summary>
        /// Returns four fixed feature lines, then a storage line made by inserting the given text
        /// into the storage format string.
        /// </summary>
        private static IReadOnlyList<string> CreateFeatures(string storage)
        {
            return
            [
                SharedStrings.OneOffAddOnDialogFeatureEditPdf,
                SharedStrings.OneOffAddOnDialogFeatureConvertPdf,
                SharedStrings.OneOffAddOnDialogFeatureDevices,
                SharedStrings.OneOffAddOnDialogFeatureTranslate,
                string.Format(SharedStrings.OneOffAddOnDialogFeatureStorage, storage)
            ];
        }

        private void Continue()
        {
            // The dialog closes before the purchase starts, so a purchase failure appears as the
            // separate generic error dialog rather than inside this one.
            RaiseRequestClose();
            ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, false, timeOfCreationUtc.SinceUtcNow());
            BuyAddOn().Forget(logger);
        }

        private async Task BuyAddOn()
        {
            try
            {
                // Relies on plan and currency having been set by InitPlan; the cart parameters are
                // derived from that plan with a quantity of one.
                await upgrader.Upgrade(clickedBy, addOnInApp, null, userFlowData, CartRedirectParams.Of(plan, currency, quantity: 1));
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to initiate the add-on purchase from OneOffAddOnDialogViewModel", ex);
                telemetry.SendException(ex);
                dialogsService.ShowGenericErrorDialog();
            }
        }
    }
}
