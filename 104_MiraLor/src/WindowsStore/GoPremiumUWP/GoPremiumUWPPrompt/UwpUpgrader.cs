/*
 * Runs a Windows Store purchase from the active window and records it with the account service.
 * Upgrade and Extend find a sellable product by in-app id and prompt the user for it or for its
 * last SKU; BuyConsumable does the same for a consumable pack. All three pass the store result to
 * HandleStorePurchase. On success, that method refreshes the license, saves the payment with or
 * without the logged-in user's credentials, reloads extended features when the save reports "ok",
 * and reports a UET conversion. Failures come back as a GeneralError result or an unsuccessful
 * consumable result, not as exceptions.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using BrivoViaFeatures = MiraLor.BrivoVia.Features;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using QuareFen.UetAnalytics;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using Windows.Services.Store;


#pragma warning disable CA1031 // Do not catch general exception types
namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt
{
    public class UwpUpgrader
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly WindowsStoreConnect storeConnect;
        private readonly IMicrosoftStore store;
        private readonly ITelemetry telemetry;
        private readonly ILogger logger;
        private readonly IUetTracker uetTracker;

        private readonly IEnumerable<string> productFeatures;

        public UwpUpgrader(IBrivoViaService brivoViaService,
                           WindowsStoreConnect storeConnect,
                           IMicrosoftStore store,
                           BrivoViaFeatures.IProductRelevantFeatures productFeatures,
                           ITelemetry telemetry,
                           ILogger logger,
                           IUetTracker uetTracker)
        {
            this.brivoViaService = brivoViaService;
            this.storeConnect = storeConnect;
            this.store = store;
            this.telemetry = telemetry;
            this.logger = logger;
            this.uetTracker = uetTracker;

            // Feature list read once here and sent with every extended-features request after a
            // successful save.
            this.productFeatures = productFeatures.Features;
        }

        public Task<UwpUpgradeResult> Upgrade(string inAppId, string clickedBy)
        {
            // Same as the three-argument overload, with an empty promotion name.
            return UpgradeCore(inAppId, string.Empty, clickedBy);
        }

        public Task<UwpUpgradeResult> Upgrade(string inAppId, string promotionName, string clickedBy)
        {
            return UpgradeCore(inAppId, promotionName, clickedBy);
        }

        private async Task<UwpUpgradeResult> UpgradeCore(string inAppId, string promotionName, string clickedBy)
        {
            try
            {
                IntPtr windowHandle = GetActiveWindowHandle();

                StoreProduct? product = await store.GetSellableProductAsync(windowHandle, inAppId);
                if (product == null)
                {
                    // Only Upgrade shows a message for a missing product; Extend returns the same
                    // result silently.
                    GaldeTix.Show(
                        QuareFen.Localization.Resources.SharedStrings.OSS_FailedToFindWindowsStoreProduct,
                        QuareFen.Localization.Resources.SharedStrings.ProductNotFoundTitle);

                    return UwpUpgradeResult.ProductNotFoundResult();
                }

                StorePurchaseResult purchaseResult = await store.PromptUserToPurchaseAsync(product);

                return await HandleStorePurchase(purchaseResult, product, promotionName, clickedBy, windowHandle);
            }
            catch (ServerUnavailableException ex)
            {
                // A server-unavailable failure is logged as info only and is not sent to
                // telemetry. Every other exception is both sent and logged as an error. Both cases
                // fall through to the GeneralError result below.
                logger.LogInfo("Upgrade failed for in app: ", ex);
            }
            catch (Exception ex)
            {
                telemetry.SendException("Upgrade failed for in app: ", ex);
                logger.LogError("Upgrade failed for in app: ", ex);
            }

            // Payment data and product are both null here, unlike the results built by
            // HandleStorePurchase.
            return new UwpUpgradeResult(null, StorePurchaseStatus.GeneralError, null);
        }

        public async Task<UwpUpgradeResult> Extend(string inAppId, string clickedBy)
        {
            try
            {
                IntPtr windowHandle = GetActiveWindowHandle();

                StoreProduct? product = await store.GetSellableProductAsync(windowHandle, inAppId);
                if (product == null)
                {
                    return UwpUpgradeResult.ProductNotFoundResult();
                }

                // Last throws if the product has no SKUs, and the general catch below turns that
                // into a GeneralError result.
                StoreSku lastSku = product.Skus.Last();
                StorePurchaseResult purchaseResult = await store.PromptUserToPurchaseAsync(lastSku);

                return await HandleStorePurchase(purchaseResult, product, string.Empty, clickedBy, windowHandle);
            }
            catch (ServerUnavailableException ex)
            {
                logger.LogInfo("Upgrade failed for in app: ", ex);
            }
            catch (Exception ex)
            {
                telemetry.SendException("Upgrade failed for in app: ", ex);
                logger.LogError("Upgrade failed for in app: ", ex);
            }

            return new UwpUpgradeResult(null, StorePurchaseStatus.GeneralError, null);
        }

        /// <summary>
        /// Buys a consumable pack and records the payment as any store purchase is recorded. A pack
        /// that the store does not sell, a purchase that is not completed and any failure come back
        /// as an unsuccessful result.
        /// </summary>
        public async Task<MiraLor.BrivoVia.Upgrade.ConsumablePurchaseResult> BuyConsumable(string clickedBy, string inAppId)
        {
            try
            {
                IntPtr windowHandle = GetActiveWindowHandle();

                // Asks for just this one id and takes the first product returned; an empty answer
                // means the pack is not sold.
                StoreProduct? product = (await store.GetSellableConsumablesAsync(new[] { inAppId })).FirstOrDefault();
                if (product == null)
                {
                    return new MiraLor.BrivoVia.Upgrade.ConsumablePurchaseResult(false);
                }

                StorePurchaseResult purchaseResult = await store.PromptUserToPurchaseAsync(product);
                UwpUpgradeResult result = await HandleStorePurchase(purchaseResult, product, string.Empty, clickedBy, windowHandle);

                // Payment data stays null unless the purchase succeeded, and the null-conditional
                // chain then yields null fields, a zero price and a false trial flag. For example,
                // 4990000 micros gives a price of 4.99.
                var payload = result.PaymentData?.Payment?.Payload;
                // The payment carries the price in millionths of the currency unit.
                return new MiraLor.BrivoVia.Upgrade.ConsumablePurchaseResult(
                    result.StorePurchaseStatus == StorePurchaseStatus.Succeeded,
                    payload?.PurchaseProduct,
                    payload?.BillingPeriod,
                    payload?.TrialPeriod,
                    payload?.CurrencyCode,
                    (payload?.PriceMicros ?? 0D) / 1000000,
                    product.IsSubscription(),
                    payload?.IsTrial ?? false);
            }
            catch (Exception ex)
            {
                // Unlike Upgrade and Extend, this method does not single out a server-unavailable
                // failure: every exception is sent to telemetry and logged as an error.
                telemetry.SendException("Consumable purchase failed for in app: ", ex);
                logger.LogError("Consumable purchase failed for in app: ", ex);
            }

            return new MiraLor.BrivoVia.Upgrade.ConsumablePurchaseResult(false);
        }

        private static IntPtr GetActiveWindowHandle()
        {
            // Takes the first active window of the running application; its handle is passed to
            // the store lookup and to the license refresh.
            Window? activeWindow = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            return new WindowInteropHelper(activeWindow).Handle;
        }

        private async Task<UwpUpgradeResult> HandleStorePurchase(
            StorePurchaseResult purchaseResult,
            StoreProduct storeProduct,
            string promotion,
            string clickedBy,
            IntPtr windowHandle)
        {
            SavePaymentData? savePaymentData = null;
            // Only Succeeded leads to the license refresh and payment saving; any other status
            // skips straight to building the result with null payment data.
            var status = purchaseResult.Status;
            if (status == StorePurchaseStatus.Succeeded)
            {
                // The license is refreshed first because both payment-saving calls below take it.
                StoreLicense newLicense = await storeConnect.RefreshFromContext(
                    storeProduct.InAppOfferToken,
                    windowHandle);

                // A logged-in user's payment is saved against their account and token, and
                // features are fetched for that account. Otherwise, both calls go out without
                // credentials.
                if (brivoViaService.User.IsLogged)
                {
                    string account = brivoViaService.User.Account;
                    string token = brivoViaService.User.Token;

                    savePaymentData = await storeConnect.SavePayment(account, token, newLicense, promotion, clickedBy);

                    // Extended features are fetched and applied only when the save reports "ok";
                    // on any other save status, the purchase is still returned as succeeded.
                    if (savePaymentData.SavePaymentResult.Status == "ok")
                    {
                        ExtendedFeaturesResult extendedFeaturesResult =
                            await brivoViaService.Api.GetExtendedFeatures(account, token, productFeatures, null, CancellationToken.None);

                        await brivoViaService.HandlePurchaseData(extendedFeaturesResult, Enumerable.Empty<ChannelProductActivation>());
                    }
                }
                else
                {
                    savePaymentData = await storeConnect.SavePayment(newLicense, promotion, clickedBy);

                    if (savePaymentData.SavePaymentResult.Status == "ok")
                    {
                        ExtendedFeaturesResult extendedFeaturesResult =
                            await brivoViaService.Api.GetExtendedFeatures(productFeatures, null, CancellationToken.None);

                        await brivoViaService.HandlePurchaseData(extendedFeaturesResult, Enumerable.Empty<ChannelProductActivation>());
                    }
                }

                // Runs for any succeeded purchase, even when the save did not report "ok".
                TrackUetConversion(storeProduct, savePaymentData);
            }

            // The result carries the raw store status, so callers judge success by it rather than
            // by the outcome of the save.
            UwpUpgradeResult result = new(savePaymentData, status, storeProduct);

            logger.LogInfo($"Store purchase status: {status.ToString()}");

            // Payment data exists only after a succeeded purchase, so the save status is logged
            // only in that case.
            if (savePaymentData != null && savePaymentData.SavePaymentResult != null)
            {
                logger.LogInfo($"Save payment result status: {savePaymentData.SavePaymentResult.Status}");
            }

            return result;
        }

        private void TrackUetConversion(StoreProduct storeProduct, SavePaymentData? savePaymentData)
        {
            try
            {
                // A missing payload still yields a conversion, with trial set to false, no product
                // or currency, and a zero price in micros.
                var payload = savePaymentData?.Payment?.Payload;
                var uetConversion = UetConversionFactory.Create(
                    storeProduct.IsSubscription(),
                    payload?.IsTrial ?? false,
                    payload?.PurchaseProduct,
                    storeProduct.InAppOfferToken,
                    payload?.PriceMicros ?? 0D,
                    payload?.CurrencyCode);

                uetTracker.TrackConversion(uetConversion);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that a tracking failure cannot reach the
                // callers' catch blocks and turn a completed purchase into a GeneralError result.
                logger.LogError("UET conversion tracking failed: ", ex);
            }
        }
    }
}
