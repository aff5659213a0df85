using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    /// <summary>
    /// Nullable results mark lookups that may find nothing, so callers must handle null; the other
    /// results are declared non-null.
    /// </summary>
    public interface IMicrosoftStore
    {
        Task<LicenseCheckResult> CheckLicensesAsync(nint windowHandle);
        /// <summary>
        /// Overload that also takes an owner window handle; the other form omits it.
        /// </summary>
        Task<StoreProduct?> GetSellableProductAsync(nint ownerWindowHandle, string inAppId);
        Task<StoreProduct?> GetSellableProductAsync(string inAppId);
        Task<IEnumerable<StoreProduct>?> GetSellableProductsAsync(IEnumerable<string> inAppsIds);
        Task<IEnumerable<StoreProduct>> GetSellableConsumablesAsync(IEnumerable<string> inAppsIds);
        Task<StoreProduct> GetProductAppInfoAsync();
        Task<StorePurchaseResult> PromptUserToPurchaseAsync(StoreProduct subscriptionStoreProduct);
        Task<string?> GetCustomerPurchaseStoreId(string azureAccessToken);
        Task<string?> GetCustomerCollectionsId(string azureAccessToken);
        Task<string?> GetCampaignId();
        /// <summary>
        /// Queries and returns the StoreProduct object that represents the product provided in the 
        /// productStoreId parameter during configuration in Partner Center.
        /// </summary>
        /// <param name="productStoreId">The Microsoft Store ProductId for the product.</param>
        Task<StoreProduct> GetStoreProductAsync(string productStoreId);
        Task<StoreProduct?> GetPurchasedProductAsync(string inAppId);
        Task<IReadOnlyDictionary<string, bool>> IsTrialAvailableAsync(IEnumerable<string> productStoreIds);
        /// <summary>
        /// Overload that prompts for one specific SKU rather than a whole product.
        /// </summary>
        Task<StorePurchaseResult> PromptUserToPurchaseAsync(StoreSku storeSku);
    }
}
