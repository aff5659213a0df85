using Windows.Services.Store;

namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt
{
    public class UwpUpgradeResult
    {
        /// <summary>
        /// This overload always marks the product as found.
        /// </summary>
        public UwpUpgradeResult(
            SavePaymentData paymentData,
            StorePurchaseStatus storePurchaseStatus,
            StoreProduct storeProduct) : this(true, paymentData, storePurchaseStatus, storeProduct)
        {
        }

        public UwpUpgradeResult(bool isProductFound,
                                SavePaymentData paymentData,
                                StorePurchaseStatus purchaseStatus,
                                StoreProduct storeProduct)
        {
            IsProductFound = isProductFound;
            PaymentData = paymentData;
            StorePurchaseStatus = purchaseStatus;
            StoreProduct = storeProduct;
        }

        public SavePaymentData? PaymentData { get; }

        /// <summary>
        /// Uses GeneralError as its status, so callers must check IsProductFound to tell a missing
        /// product apart from other failures.
        /// </summary>
        public static UwpUpgradeResult ProductNotFoundResult()
        {
            return new UwpUpgradeResult(false, null, StorePurchaseStatus.GeneralError, null);
        }

        public StorePurchaseStatus StorePurchaseStatus { get; }
        public bool IsProductFound { get; }
        public StoreProduct? StoreProduct { get; }
    }
}
