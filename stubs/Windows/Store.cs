// Stand-in for the Windows Runtime's Microsoft Store API (Windows.Services.Store): the store and its
// billing are outside services and are not rebuilt. This store sells nothing and answers unpaid: the
// app has no active licence, no add-on, no trial, and a purchase request is not completed. Only a
// test's own call to StoreContext.AddLicense puts a licence in the user's collection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.Services.Store
{
    public enum StoreDurationUnit
    {
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year,
    }

    public enum StorePurchaseStatus
    {
        Succeeded,
        AlreadyPurchased,
        NotPurchased,
        NetworkError,
        ServerError,
        GeneralError,
    }

    public sealed class StoreContext
    {
        private static readonly StoreContext Default = new StoreContext();
        private readonly Dictionary<string, StoreLicense> addOnLicenses = new Dictionary<string, StoreLicense>();

        private StoreContext()
        {
        }

        public static StoreContext GetDefault() => Default;

        /// <summary>
        /// Puts an add-on licence in the user's collection; only tests call it.
        /// </summary>
        public void AddLicense(StoreLicense license) => addOnLicenses[license.SkuStoreId] = license;

        public void RemoveLicenses() => addOnLicenses.Clear();

        public Task<StoreAppLicense> GetAppLicenseAsync() =>
            Task.FromResult(new StoreAppLicense(new Dictionary<string, StoreLicense>(addOnLicenses)));

        public Task<StoreProductResult> GetStoreProductForCurrentAppAsync() => Task.FromResult(new StoreProductResult());

        public Task<StoreProductQueryResult> GetStoreProductsAsync(IEnumerable<string> productKinds, IEnumerable<string> storeIds) =>
            Task.FromResult(new StoreProductQueryResult());

        public Task<StoreProductQueryResult> GetAssociatedStoreProductsAsync(IEnumerable<string> productKinds) =>
            Task.FromResult(new StoreProductQueryResult());

        public Task<StoreProductQueryResult> GetUserCollectionAsync(IEnumerable<string> productKinds) =>
            Task.FromResult(new StoreProductQueryResult());

        public Task<string> GetCustomerPurchaseIdAsync(string serviceTicket, string publisherUserId) => Task.FromResult(string.Empty);

        public Task<string> GetCustomerCollectionsIdAsync(string serviceTicket, string publisherUserId) => Task.FromResult(string.Empty);
    }

    public sealed class StoreAppLicense
    {
        internal StoreAppLicense(IReadOnlyDictionary<string, StoreLicense> addOnLicenses)
        {
            AddOnLicenses = addOnLicenses;
        }

        public string SkuStoreId { get; } = string.Empty;
        public bool IsActive => false;
        public bool IsTrial => false;
        public DateTimeOffset ExpirationDate => DateTimeOffset.MinValue;
        public string ExtendedJsonData => "{}";
        public IReadOnlyDictionary<string, StoreLicense> AddOnLicenses { get; }
    }

    public sealed class StoreLicense
    {
        public StoreLicense(string skuStoreId, string inAppOfferToken, DateTimeOffset expirationDate)
        {
            SkuStoreId = skuStoreId;
            InAppOfferToken = inAppOfferToken;
            ExpirationDate = expirationDate;
        }

        public string SkuStoreId { get; }
        public string InAppOfferToken { get; }
        public DateTimeOffset ExpirationDate { get; }
        public bool IsActive => ExpirationDate > DateTimeOffset.UtcNow;
    }

    public sealed class StoreProductResult
    {
        public StoreProduct Product => null;
        public Exception ExtendedError => null;
    }

    public sealed class StoreProductQueryResult
    {
        public IReadOnlyDictionary<string, StoreProduct> Products { get; } = new Dictionary<string, StoreProduct>();
        public Exception ExtendedError => null;
    }

    public sealed class StoreProduct
    {
        private StoreProduct()
        {
        }

        public string StoreId { get; }
        public string InAppOfferToken { get; }
        public string Title { get; }
        public string ProductKind { get; }
        public StorePrice Price { get; }
        public IReadOnlyList<StoreSku> Skus { get; } = new StoreSku[0];
        public Task<StorePurchaseResult> RequestPurchaseAsync() => Task.FromResult(new StorePurchaseResult(StorePurchaseStatus.NotPurchased));
    }

    public sealed class StoreSku
    {
        private StoreSku()
        {
        }

        public string StoreId { get; }
        public bool IsInUserCollection => false;
        public bool IsSubscription { get; }
        public StoreSubscriptionInfo SubscriptionInfo { get; }
        public StorePrice Price { get; }
        public StoreCollectionData CollectionData { get; }
        public Task<StorePurchaseResult> RequestPurchaseAsync() => Task.FromResult(new StorePurchaseResult(StorePurchaseStatus.NotPurchased));
    }

    public sealed class StoreSubscriptionInfo
    {
        private StoreSubscriptionInfo()
        {
        }

        public uint BillingPeriod { get; }
        public StoreDurationUnit BillingPeriodUnit { get; }
        public bool HasTrialPeriod => false;
        public uint TrialPeriod { get; }
        public StoreDurationUnit TrialPeriodUnit { get; }
    }

    public sealed class StorePrice
    {
        private StorePrice()
        {
        }

        public string CurrencyCode { get; }
        public string FormattedPrice { get; }
        public string FormattedBasePrice { get; }
        public string FormattedRecurrencePrice { get; }
    }

    public sealed class StoreCollectionData
    {
        private StoreCollectionData()
        {
        }

        public string CampaignId { get; }
        public bool IsTrial => false;
        public DateTimeOffset StartDate { get; }
        public DateTimeOffset EndDate { get; }
    }

    public sealed class StorePurchaseResult
    {
        internal StorePurchaseResult(StorePurchaseStatus status)
        {
            Status = status;
        }

        public StorePurchaseStatus Status { get; }
        public Exception ExtendedError => null;
    }
}

namespace WinRT.Interop
{
    public static class InitializeWithWindow
    {
        /// <summary>
        /// Gives a Store object its owner window; the stand-in shows no Store window.
        /// </summary>
        public static void Initialize(object target, IntPtr hwnd)
        {
        }
    }
}

namespace Windows.ApplicationModel.Store
{
    /// <summary>
    /// The app's own store listing. The process runs as an unpackaged app and has no listing: as on
    /// Windows for a process without package identity, reading it throws.
    /// </summary>
    public static class CurrentApp
    {
        public static Uri LinkUri => throw new InvalidOperationException("The process has no package identity.");
    }
}
