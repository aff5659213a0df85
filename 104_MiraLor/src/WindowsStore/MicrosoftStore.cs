/*
 * Wraps the Windows.Services.Store API to look up add-ons, licenses, campaign data and customer
 * IDs for the running app, and to start purchases. Each public call gets a default StoreContext,
 * binding it to an owner window when a handle is given so that store dialogs have a parent. It
 * then runs one store query and filters or reshapes the result. Sellable add-on lookups share one
 * filter: found consumables are always kept, and other kinds are kept only when their offer token
 * is in the supported set read at construction. License checks combine the app license's one-off
 * purchase state with the active, supported add-on licenses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Services.Store;
using QuareFen.Telemetry;
using MiraLor.WindowsStore.InApps;
using WinRT.Interop;
using Log = QuareFen.Logging.Log;

namespace MiraLor.WindowsStore
{
    public class MicrosoftStore : IMicrosoftStore
    {
        /// <summary>
        /// Kind filter for the subscription lookups; it holds only the durable kind.
        /// </summary>
        private readonly string[] subscriptionKinds = new string[]
        {
            SubscriptionKind,
        };
        /// <summary>
        /// Used both as the query filter for consumable lookups and by IsConsumable, which lets
        /// consumables skip the supported-id check.
        /// </summary>
        private readonly string[] consumableKinds = new string[]
        {
            DeveloperManagedConsumableKind,
            StoreManagedConsumableKind,
        };

        /// <summary>
        /// Sent with the caller's token to both customer ID requests.
        /// </summary>
        private const string PublisherUserId = "OfficeSuite";
        private const int MaxRequestsNumber = 1;

        private const string SubscriptionKind = "Durable";
        private const string DeveloperManagedConsumableKind = "UnmanagedConsumable";
        private const string StoreManagedConsumableKind = "Consumable";

        private readonly IUwpInAppIdsProvider inAppIds;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// These values are read once from the provider in the constructor; ToHashSet copies the
        /// supported ids into a set of their own.
        /// </summary>
        private string oneOffApplicationId;
        private string oneOffInAppId;
        private HashSet<string> supportedProducts;
        private bool skipCheckForSupportedId;
        private StoreProduct cachedSellableProduct = null;

        public MicrosoftStore(IUwpInAppIdsProvider inAppIds, ITelemetry telemetry)
        {
            this.inAppIds = inAppIds;
            this.telemetry = telemetry;

            oneOffApplicationId = inAppIds.OneOffStoreProductId;
            oneOffInAppId = inAppIds.OneOffInAppId;
            supportedProducts = inAppIds.SupportedInAppIds.ToHashSet();
            // An empty supported list turns the check off, so with no ids configured
            // IsInAppSupported and IsSubscriptionLicenseSupported return true for any offer token.
            skipCheckForSupportedId = supportedProducts.Count == 0;
        }

        /// <summary>
        /// Maps each found, accepted add-on's offer token to whether it is a trial; ids that were
        /// filtered out or not found are absent from the result. Passing the same id twice yields
        /// the product twice, and ToDictionary then throws on the repeated key.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, bool>> IsTrialAvailableAsync(IEnumerable<string> productStoreIds)
        {
            var products = await GetSellableProductsAsync(productStoreIds);

            return products.ToDictionary(
                product => product.InAppOfferToken,
                product => IsTrialAvailableCore(product));
        }

        public async Task<LicenseCheckResult> CheckLicensesAsync(nint windowHandle)
        {
            // A zero handle gives a context with no owner window.
            var context = windowHandle != IntPtr.Zero ? GetContext(windowHandle) : GetContext();
            var appLicense = await context.GetAppLicenseAsync();
            var appLicenseResult = CheckAppLicense(appLicense);

            // Only active add-on licenses whose offer token passes the supported check are kept.
            var subscriptionLicenses = GetSubscriptionLicenses(appLicense);

            return new LicenseCheckResult(appLicenseResult, subscriptionLicenses);
        }

        /// <summary>
        /// The owned context lets a purchase started from the returned product show its dialog over
        /// the given window.
        /// </summary>
        public async Task<StoreProduct> GetSellableProductAsync(nint ownerWindowHandle, string inAppId)
        {
            var context = GetContext(ownerWindowHandle);
            // Returns null when the id is not sold, is filtered out, or the query reports an
            // error.
            return await GetSellableProductCoreAsync(context, inAppId, subscriptionKinds);
        }

        public async Task<StoreProduct> GetSellableProductAsync(string inAppId)
        {
            var context = GetContext();
            return await GetSellableProductCoreAsync(context, inAppId, subscriptionKinds);
        }

        public async Task<IEnumerable<StoreProduct>> GetSellableProductsAsync(IEnumerable<string> inAppsIds)
        {
            var context = GetContext();
            return await GetSellableProductsCoreAsync(context, inAppsIds, subscriptionKinds);
        }

        /// <summary>
        /// The consumable packs (credits, tokens) among the app's add-ons that the store sells.
        /// </summary>
        public async Task<IEnumerable<StoreProduct>> GetSellableConsumablesAsync(IEnumerable<string> inAppsIds)
        {
            var context = GetContext();
            return await GetSellableProductsCoreAsync(context, inAppsIds, consumableKinds);
        }

        /// <summary>
        /// Returns null when the store query gives no product for the current app.
        /// </summary>
        public async Task<StoreProduct> GetProductAppInfoAsync()
        {
            var context = GetContext();
            var result = await context.GetStoreProductForCurrentAppAsync();
            return result.Product;
        }

        /// <summary>
        /// Prefers the campaign of the first app SKU the user owns; if there is none, it reads
        /// customPolicyField1 from the license's extended JSON, and it returns an empty string when
        /// neither source has a value.
        /// </summary>
        public async Task<string> GetCampaignId()
        {
            var context = GetContext();

            var productResult = await context.GetStoreProductForCurrentAppAsync();

            if (productResult.Product is not null)
            {
                var product = productResult.Product.Skus.FirstOrDefault(s => s.IsInUserCollection);

                if (product is not null)
                {
                    return product.CollectionData.CampaignId;
                }
            }

            var appLicense = await context.GetAppLicenseAsync();
            var json = appLicense.ExtendedJsonData;
            // JsonObject.Parse throws if the extended data is not valid JSON, so that error
            // reaches the caller.
            var j = Windows.Data.Json.JsonObject.Parse(json);
            if (j.ContainsKey("customPolicyField1"))
            {
                return j["customPolicyField1"].GetString();
            }

            return string.Empty;
        }

        /// <summary>
        /// This query is by store ID, not offer token, and SearchForProduct looks up the result
        /// dictionary by that same ID.
        /// </summary>
        public async Task<StoreProduct> GetStoreProductAsync(string productStoreId)
        {
            var context = GetContext();
            var productsQueryResult = await context
                .GetStoreProductsAsync(
                    new[] { SubscriptionKind },
                    new[] { productStoreId });

            return SearchForProduct(productStoreId, productsQueryResult);
        }

        public async Task<StorePurchaseResult> PromptUserToPurchaseAsync(StoreProduct subscriptionStoreProduct)
        {
            return await subscriptionStoreProduct.RequestPurchaseAsync();
        }

        public async Task<StorePurchaseResult> PromptUserToPurchaseAsync(StoreSku storeSku)
        {
            return await storeSku.RequestPurchaseAsync();
        }

        /// <summary>
        /// Searches the user's owned durables and matches on offer token; it returns null when the
        /// user owns none with that token.
        /// </summary>
        public async Task<StoreProduct> GetPurchasedProductAsync(string inAppId)
        {
            var context = GetContext();
            var storeProductsQueryResult = await context.GetUserCollectionAsync(new[] { SubscriptionKind });
            return storeProductsQueryResult.Products.Values
                .FirstOrDefault(p => p.InAppOfferToken.Equals(inAppId));
        }

        /// <summary>
        /// Exchanges the caller's access token for a store ID string through the store service.
        /// </summary>
        public async Task<string> GetCustomerPurchaseStoreId(string azureAccessToken)
        {
            var context = GetContext();
            var customerPurchaseId = await context.GetCustomerPurchaseIdAsync(azureAccessToken, PublisherUserId);
            return customerPurchaseId;
        }

        public async Task<string> GetCustomerCollectionsId(string azureAccessToken)
        {
            var context = GetContext();
            var customerPurchaseId = await context.GetCustomerCollectionsIdAsync(azureAccessToken, PublisherUserId);
            return customerPurchaseId;
        }

        private StoreContext GetContext()
        {
            // A new default context is fetched on every call; no context is kept between calls.
            return StoreContext.GetDefault();
        }

        private StoreContext GetContext(nint ownerHandle)
        {
            var context = StoreContext.GetDefault();
            SetWindowOwner(ownerHandle, context);
            return context;
        }

        private void SetWindowOwner(nint ownerWindowHanle, StoreContext context)
        {
            // Desktop apps must associate the context with a window through this interop call
            // before store UI can show; without it, purchase dialogs have no parent.
            InitializeWithWindow.Initialize(context, ownerWindowHanle);
        }

        /// <summary>
        /// Returns null both when the query failed (the error is logged) and when the ID is not
        /// among the results.
        /// </summary>
        private StoreProduct SearchForProduct(string productId, StoreProductQueryResult productsQueryResult)
        {
            if (productsQueryResult.ExtendedError != null)
            {
                Log.WriteRelease(nameof(MicrosoftStore), $"Something went wrong while getting the user add-ons. ExtendedError: {productsQueryResult.ExtendedError}");
                return null;
            }

            if (productsQueryResult.Products.TryGetValue(
                    productId, out var product))
            {
                return product;
            }

            return null;
        }

        /// <summary>
        /// The result follows the order of inAppsIds, and an id given twice is added twice; any
        /// query error logs and yields an empty sequence.
        /// </summary>
        private IEnumerable<StoreProduct> SearchForSellableAddOnsByInAppId(
            IEnumerable<string> inAppsIds,
            StoreProductQueryResult storeProductsQueryResult)
        {
            if (storeProductsQueryResult.ExtendedError != null)
            {
                Log.WriteRelease(
                    nameof(MicrosoftStore),
                    $"Something went wrong while getting Microsoft Store add-ons. ExtendedError:{storeProductsQueryResult.ExtendedError}");
                return Enumerable.Empty<StoreProduct>();
            }

            var products = new List<StoreProduct>();

            // Products are re-keyed by offer token because callers pass in-app ids, not store IDs;
            // two add-ons with the same token would make ToDictionary throw.
            var productsByInAppId = storeProductsQueryResult.Products.Values
                .ToDictionary(p => p.InAppOfferToken, p => p);

            foreach (var inAppId in inAppsIds)
            {
                if (productsByInAppId.TryGetValue(inAppId, out var product))
                {
                    // Consumables are sold whatever the supported list holds, so only
                    // non-consumables can be rejected here.
                    if (IsConsumable(product))
                    {
                        products.Add(product);
                    }
                    else if (IsInAppSupported(inAppId))
                    {
                        products.Add(product);
                    }
                    else
                    {
                        Log.WriteRelease(
                            nameof(MicrosoftStore),
                            $"InApp '{inAppId}' is not supported. Supported subscription ids: '{string.Join(", ", supportedProducts)}'.");
                    }
                }
                else
                {
                    // A requested id missing from the store is logged and also sent to telemetry
                    // at Fatal severity, while an unsupported id is only logged.
                    var msg = $"InApp '{inAppId}' not found in Microsoft Store.";
                    Log.WriteRelease(nameof(MicrosoftStore), msg);
                    telemetry.SendMessage(msg, SeverityLevel.Fatal, false);
                }
            }

            return products;
        }

        private void UpdateSellableProductCache(StoreProduct product)
        {
            cachedSellableProduct = product;
        }

        private StoreProduct GetSellableProductCache()
        {
            return cachedSellableProduct;
        }

        private void ResetSellableProductCache()
        {
            cachedSellableProduct = null;
        }

        private bool IsTrialAvailableCore(StoreProduct product)
        {
            return product.IsTrial();
        }

        private async Task<StoreProduct> GetSellableProductCoreAsync(StoreContext context, string inAppId, IEnumerable<string> productKinds)
        {
            var productsQueryResult = await context.GetAssociatedStoreProductsAsync(productKinds);

            // The single id is wrapped in an array to reuse the batch filter; FirstOrDefault turns
            // "rejected or not found" into null.
            return SearchForSellableAddOnsByInAppId(new[] { inAppId }, productsQueryResult).FirstOrDefault();
        }

        private async Task<IEnumerable<StoreProduct>> GetSellableProductsCoreAsync(StoreContext context, IEnumerable<string> inAppsIds, IEnumerable<string> productKinds)
        {
            var productsQueryResult = await context.GetAssociatedStoreProductsAsync(productKinds);

            return SearchForSellableAddOnsByInAppId(inAppsIds, productsQueryResult);
        }

        private bool IsInAppSupported(string inAppId)
        {
            return skipCheckForSupportedId || supportedProducts.Contains(inAppId);
        }

        /// <summary>
        /// Gives the same answer as IsInAppSupported, by a linear scan with ordinal Equals instead
        /// of the set lookup.
        /// </summary>
        private bool IsSubscriptionLicenseSupported(string inAppId)
        {
            var isSupported =
                skipCheckForSupportedId ||
                supportedProducts.Any(supportedId => inAppId.Equals(supportedId));

            return isSupported;
        }

        private AppLicenseCheckResult CheckAppLicense(StoreAppLicense appLicense)
        {
            // Counts as purchased only if a one-off id is configured, the license SKU id begins
            // with it and the license is active; for example, a prefix of "ABC" matches a
            // SkuStoreId of "ABC/0010".
            bool isOneOffPurchased = !string.IsNullOrWhiteSpace(oneOffApplicationId)
                && appLicense.SkuStoreId.StartsWith(oneOffApplicationId) && appLicense.IsActive;

            // The one-off in-app id travels with the result even when nothing was purchased.
            return new AppLicenseCheckResult(isOneOffPurchased, appLicense, oneOffInAppId);
        }

        private IEnumerable<StoreLicense> GetSubscriptionLicenses(StoreAppLicense appLicense)
        {
            var subscriptionLicenses = new List<StoreLicense>();

            // AddOnLicenses is keyed by store ID, so the offer token for the support check comes
            // from each license value.
            foreach (KeyValuePair<string, StoreLicense> pair in appLicense.AddOnLicenses)
            {
                var storeLicense = pair.Value;
                var isSupported = IsSubscriptionLicenseSupported(storeLicense.InAppOfferToken);
                var isValid = storeLicense.IsActive;

                if (isSupported && isValid)
                {
                    subscriptionLicenses.Add(storeLicense);
                }
            }

            return subscriptionLicenses;
        }

        private bool IsConsumable(StoreProduct product)
        {
            // The match is an exact, case-sensitive string comparison against the two consumable
            // kind names.
            return consumableKinds.Contains(product.ProductKind);
        }
    }
}
