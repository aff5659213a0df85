/*
 * Connects the app's store licenses to the account service's purchase records. A refresh reads the
 * app license and the subscription licenses from the store and resolves each in-app id to a
 * purchase: the stored one, freshly fetched features, or a default fallback. The resolved
 * purchases are merged, pushed to the purchase updater and persisted in the store settings.
 * Separate save-payment paths build a payment from store product data and send it for a logged-in
 * account or anonymously, and they mark the in-app occupied in settings when the result counts as
 * associated. Init runs the refresh and then one startup save guarded by a cross-process mutex,
 * and the lastRefreshDateTime field lets the settings-refresh handler skip this instance's own
 * saves.
 */
using QuareFen.Core;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.BrivoVia.Data.Extensions;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Telemetry;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.Login.SubscriptionLinker;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.SingleSign;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.WindowsStore.AppMode;
using MiraLor.WindowsStore.Settings;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Windows.Services.Store;
using Contracts = OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.WindowsStore
{
    /// <summary>
    /// Implements the subscription linker over the store. All occupancy bookkeeping is kept per
    /// in-app id in the store settings, and the account or anonymous flag is decided by which
    /// SavePayment overload runs.
    /// </summary>
    public class WindowsStoreConnect : ISubscriptionLinker
    {
        /// <summary>
        /// Separates the product id from the rest of a SKU id; GetProductId keeps only the part
        /// before the first separator.
        /// </summary>
        private const char SkuIdSeparator = '/';
        /// <summary>
        /// Passed as the clickedBy value for the saves that SavePaymentIfNeeded makes during Init.
        /// </summary>
        private const string ApplicationStartGoPremiumSource = "Application start";
        /// <summary>
        /// Sent as error telemetry when a save returns the "invalidPayment" status.
        /// </summary>
        private const string LinkPurchaseFailedMsg = "Linking Microsoft Store purchase failed.";

        private readonly IMicrosoftStore store;
        private readonly IStorePurchaseUpdater storePurchaseUpdater;
        private readonly Contracts.IBrivoVia brivoVia;
        private readonly IBrivoViaService brivoViaService;
        private readonly IWindowsStoreSettings storeSettings;
        private readonly PaymentCreator paymentCreator;
        private readonly IPurchaseVerifier purchaseVerifier;
        private readonly SubscriptionFeaturesProvider.IInAppDefaultFeatures subscriptionFeatures;
        private readonly IABTestGroup abTestGroup;
        private readonly IAppInfo appInfo;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// When true, purchases already occupied for an account count as linkable again in
        /// ShouldLink and in the subscription branch of Link. The app-license branch of Link
        /// ignores it.
        /// </summary>
        private readonly bool forcePurchaseAssociation;
        /// <summary>
        /// Merges several purchases into one; it shares the purchase verifier passed to the
        /// constructor.
        /// </summary>
        private readonly PurchaseConsolidator purchaseConsolidator;

        /// <summary>
        /// Stored features older than this are fetched again. The comparison in
        /// ShouldRefreshFeatures is strict, so exactly one day old does not trigger a refresh.
        /// </summary>
        private readonly TimeSpan refreshFeaturesInterval = TimeSpan.FromDays(1);
        /// <summary>
        /// Timestamp of this instance's last persisted save. StorePurchaseToSettingsIfNeeded writes
        /// it and SettingsPurchasesRefreshed compares against it, so a refresh notification that
        /// carries the same value is skipped.
        /// </summary>
        private DateTime lastRefreshDateTime;

        /// <summary>
        /// Raised at the end of Init whether or not the startup save succeeded.
        /// </summary>
        public event EventHandler InitFinished;

        /// <summary>
        /// Raised after an account association. The args tell whether premium purchases that are
        /// not occupied for an account still remain.
        /// </summary>
        public event EventHandler<PurchaseAssociatedEventArgs> PurchasesAssociatedToAccount;

        public WindowsStoreConnect(IMicrosoftStore store,
                                    IStorePurchaseUpdater storePurchaseUpdater,
                                    IBrivoViaService brivoViaService,
                                    IWindowsStoreSettings storeSettings,
                                    PaymentCreator paymentCreator,
                                    IPurchaseVerifier purchaseVerifier,
                                    SubscriptionFeaturesProvider.IInAppDefaultFeatures subscriptionFeatures,
                                    IABTestGroup abTestGroup,
                                    IAppInfo appInfo,
                                    ITelemetry telemetry,
                                    bool forcePurchaseAssociation = false)
        {
            this.store = store;
            this.storePurchaseUpdater = storePurchaseUpdater;
            this.brivoViaService = brivoViaService;
            // The API object is cached once; the payment calls below reach it through an `as` cast
            // to the payments contract.
            this.brivoVia = brivoViaService.Api;
            this.storeSettings = storeSettings;
            this.paymentCreator = paymentCreator;
            this.purchaseVerifier = purchaseVerifier;
            this.subscriptionFeatures = subscriptionFeatures;
            this.abTestGroup = abTestGroup;
            this.appInfo = appInfo;
            this.telemetry = telemetry;
            this.forcePurchaseAssociation = forcePurchaseAssociation;

            // Shares the injected verifier so that consolidation and the premium checks agree.
            purchaseConsolidator = new PurchaseConsolidator(purchaseVerifier);

            // Subscribed for the instance's lifetime so that purchases saved through the settings
            // are applied to the purchase updater.
            this.storeSettings.PurchasesRefreshed += SettingsPurchasesRefreshed;
        }

        /// <summary>
        /// Refreshes first so the startup save works on the licenses just read. Only the first
        /// process holding the mutex saves, any save failure is logged, and InitFinished is raised
        /// in every case.
        /// </summary>
        public async Task Init()
        {
            // Uses IntPtr.Zero, so the license check runs with no owner window.
            LicenseCheckResult licenseCheckResult = await RefreshFromContextCore(IntPtr.Zero);

            try
            {
                // The mutex name comes from the app id, so instances of the same app contend for
                // it while other apps do not.
                string mutexName = new SynchronizationPrimitivesNames(appInfo.AppId).SavePaymentOnStartupMutexName;

                using (CrossProcessSynchronizationMutex mutex = new CrossProcessSynchronizationMutex(mutexName))
                {
                    // A second instance that starts while the first still holds the mutex sees
                    // CreatedNew false and skips the save, which keeps two processes from saving
                    // the same purchase. The using block holds the mutex until the save completes.
                    if (mutex.CreatedNew)
                    {
                        await SavePaymentIfNeeded(licenseCheckResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // A save failure must not block startup, so it is only logged and InitFinished
                // still fires.
                Log.WriteRelease(nameof(WindowsStoreConnect), $"Save-payment failed with ex: {ex}");
            }

            InitFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs a full refresh, then returns only a subscription license whose offer token equals
        /// inApp. It returns null when none matches; the app license is never returned here.
        /// </summary>
        public async Task<StoreLicense> RefreshFromContext(string inApp, IntPtr windowHandle)
        {
            LicenseCheckResult result = await RefreshFromContextCore(windowHandle);
            // Matching uses InAppOfferToken, so an app license whose InAppId equals inApp still
            // gives null.
            return result.SubsciptionLicenses.FirstOrDefault(license => license.InAppOfferToken == inApp);
        }

        /// <summary>
        /// Account save of an add-on license. It throws on a null license, builds the payment from
        /// store product data, sends it with the account credentials, and marks the purchase
        /// occupied for the account only when the result status counts as associated.
        /// </summary>
        public async Task<SavePaymentData> SavePayment(string account, string token, StoreLicense license, string promotion, string clickedBy)
        {
            if (license == null)
            {
                throw new ArgumentNullException(nameof(license));
            }

            Log.WriteRelease(nameof(WindowsStoreConnect), "Save-payment called.");

            // The occupied mark is released before the call and set again only on an associated
            // result, so a rejected or throwing save leaves the in-app released.
            storeSettings.ReleasePurchase(license.InAppOfferToken);

            Payment payment = await PrepareAddOnLicensePayment(license, promotion, clickedBy);
            Log.WriteRelease(nameof(WindowsStoreConnect), "Add on licence payment prepared.");

            // Throws if the server call fails. The occupancy and event steps below then do not
            // run, and the release above stays in effect.
            SavePaymentResult saveResult = await (brivoVia as Contracts.IPayments).SavePayment(account, token, payment, CancellationToken.None);

            Log.WriteRelease(nameof(WindowsStoreConnect), "Save-payment succeeded.");

            // Only the "invalidPayment" status produces telemetry. Other non-associated statuses
            // return silently.
            SendLinkFailedTelemetryIfNeeded(saveResult.Status);

            // The statuses "ok" and both "already exists" variants all count; for example, a
            // payment that already exists for another user still marks the in-app occupied here.
            if (IsPurchaseAssociated(saveResult))
            {
                Log.WriteRelease(nameof(WindowsStoreConnect), "Purchase associated.");

                storeSettings.OccupyPurchaseForAccount(license.InAppOfferToken);
                OnPurchasesAssociatedToAccount();
            }

            // Returns the payment with the result so callers can inspect what was sent.
            return new SavePaymentData(saveResult, payment);
        }

        /// <summary>
        /// Anonymous counterpart of the account save: same release, prepare and save steps, but an
        /// associated result marks the purchase occupied for anonymous use and raises no event.
        /// </summary>
        public async Task<SavePaymentData> SavePayment(StoreLicense license, string promotion, string clickedBy)
        {
            Log.WriteRelease(nameof(WindowsStoreConnect), "Save-payment called.");

            storeSettings.ReleasePurchase(license.InAppOfferToken);

            Payment payment = await PrepareAddOnLicensePayment(license, promotion, clickedBy);

            SavePaymentResult saveResult = await (brivoVia as Contracts.IPayments).SavePayment(payment, CancellationToken.None);

            SendLinkFailedTelemetryIfNeeded(saveResult.Status);

            if (IsPurchaseAssociated(saveResult))
            {
                // Anonymous occupancy does not count as account occupancy, so ShouldLink and
                // HasNotAssociatedToAccountPurchase still treat this purchase as linkable.
                storeSettings.OccupyPurchaseForAnonymous(license.InAppOfferToken);
            }

            return new SavePaymentData(saveResult, payment);
        }

        /// <summary>
        /// Works only from persisted settings and makes no store call. A null purchase map gives
        /// false.
        /// </summary>
        public bool ShouldLink()
        {
            Dictionary<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> storedPurchases = storeSettings.StoredPurchases;

            // A purchase qualifies when it is premium and either forcing is on or it is not yet
            // occupied for an account. For example, one premium purchase that is occupied only
            // anonymously makes this true.
            if (storedPurchases != null &&
                storedPurchases.Any(p => purchaseVerifier.IsPremium(p.Value) && (forcePurchaseAssociation || !storeSettings.IsPurchaseOccupiedForAccount(p.Key))))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads licenses from the store directly, not from settings. An app license that is not
        /// occupied for the account takes priority; otherwise the first qualifying subscription
        /// license is saved for the account.
        /// </summary>
        public async Task<SavePaymentResult> Link(string accout, string token, string clickedBy)
        {
            // Calls the store directly with no owner window, so this does not update settings or
            // the purchase updater.
            LicenseCheckResult licensesCheckResult = await store.CheckLicensesAsync(IntPtr.Zero);
            AppLicenseCheckResult appLicenseCheckResult = licensesCheckResult.AppLicenseCheckResult;

            // The app-license branch checks only account occupancy and does not consult
            // forcePurchaseAssociation.
            if (appLicenseCheckResult.HasAppLicense && !storeSettings.IsPurchaseOccupiedForAccount(appLicenseCheckResult.InAppId))
            {
                return (await SavePayment(accout, token, appLicenseCheckResult.StoreAppLicense, appLicenseCheckResult.InAppId, clickedBy));
            }

            // First throws InvalidOperationException when no subscription license qualifies, for
            // example when the app license is already occupied and there are no subscriptions.
            StoreLicense storeLicenseToAssociate = licensesCheckResult.SubsciptionLicenses.First(l => forcePurchaseAssociation || !storeSettings.IsPurchaseOccupiedForAccount(l.InAppOfferToken));

            // Subscriptions are saved with an empty promotion, and only the result part of the
            // returned data is passed back.
            return (await SavePayment(accout, token, storeLicenseToAssociate, string.Empty, clickedBy)).SavePaymentResult;
        }

        public bool HasNotAssociatedToAccountPurchase()
        {
            return HasNotAssociatedToAccountPurchaseCore();
        }

        /// <summary>
        /// Picks the stored purchase with the highest storage tier strictly below storageTier. For
        /// stored tiers 1, 3 and 5 with storageTier 4, the purchase with tier 3 is chosen.
        /// </summary>
        public bool TryGetInAppToCancel(int storageTier, out string inApp)
        {
            // When nothing matches, FirstOrDefault yields a default pair whose key is null, and
            // that is detected below.
            KeyValuePair<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> inAppToCancel = storeSettings.StoredPurchases
                    .Where(purchase => purchase.Value.StorageTier < storageTier)
                    .OrderByDescending(purchase => purchase.Value.StorageTier)
                    .FirstOrDefault();

            // A null key from the default pair ends here. An empty-string key would also be
            // rejected.
            if (!string.IsNullOrEmpty(inAppToCancel.Key))
            {
                inApp = inAppToCancel.Key;

                return true;
            }

            inApp = string.Empty;

            return false;
        }

        /// <summary>
        /// Recomputes the remaining unlinked state at raise time so handlers see it as it is after
        /// the occupancy update.
        /// </summary>
        protected virtual void OnPurchasesAssociatedToAccount()
        {
            bool haveNotAssociatedToAccountPurchases = HasNotAssociatedToAccountPurchaseCore();

            PurchasesAssociatedToAccount?.Invoke(this, new PurchaseAssociatedEventArgs(haveNotAssociatedToAccountPurchases));
        }

        /// <summary>
        /// Like ShouldLink without forcing, but it reads StoredPurchases without a null check.
        /// </summary>
        private bool HasNotAssociatedToAccountPurchaseCore()
        {
            return storeSettings.StoredPurchases.Any(p => purchaseVerifier.IsPremium(p.Value)
                                                          && !storeSettings.IsPurchaseOccupiedForAccount(p.Key));
        }

        /// <summary>
        /// Account save of the app license itself. The in-app id is passed explicitly because the
        /// app license is keyed by InAppId rather than an offer token.
        /// </summary>
        private async Task<SavePaymentResult> SavePayment(string account, string token, StoreAppLicense appLicense, string inApp, string clickedBy)
        {
            Log.WriteRelease(nameof(WindowsStoreConnect), "Save-payment called.");

            // Same release-then-mark ordering as the add-on saves: the mark is only restored on an
            // associated result.
            storeSettings.ReleasePurchase(inApp);

            Payment payment = await PrepareApplicationLicensePayment(appLicense, inApp, clickedBy);

            SavePaymentResult saveResult = await (brivoVia as Contracts.IPayments).SavePayment(account, token, payment, CancellationToken.None);

            SendLinkFailedTelemetryIfNeeded(saveResult.Status);

            if (IsPurchaseAssociated(saveResult))
            {
                storeSettings.OccupyPurchaseForAccount(inApp);
                OnPurchasesAssociatedToAccount();
            }

            return saveResult;
        }
        /// <summary>
        /// Anonymous save of the app license. Unlike the anonymous add-on save, an associated
        /// result also raises PurchasesAssociatedToAccount.
        /// </summary>
        private async Task<SavePaymentResult> SavePayment(StoreAppLicense appLicense, string inApp, string clickedBy)
        {
            Log.WriteRelease(nameof(WindowsStoreConnect), "Save-payment called.");

            storeSettings.ReleasePurchase(inApp);

            Payment payment = await PrepareApplicationLicensePayment(appLicense, inApp, clickedBy);

            SavePaymentResult saveResult = await (brivoVia as Contracts.IPayments).SavePayment(payment, CancellationToken.None);

            SendLinkFailedTelemetryIfNeeded(saveResult.Status);

            // The occupancy written here is anonymous, so the args raised next still count this
            // purchase as not linked to an account.
            if (IsPurchaseAssociated(saveResult))
            {
                storeSettings.OccupyPurchaseForAnonymous(inApp);
                OnPurchasesAssociatedToAccount();
            }

            return saveResult;
        }

        /// <summary>
        /// Startup save of at most one purchase. The app license wins when present; otherwise the
        /// first subscription that is not occupied in either mode is used. The login state picks
        /// account or anonymous, and any exception is logged and swallowed.
        /// </summary>
        private async Task SavePaymentIfNeeded(LicenseCheckResult licenseCheckResult)
        {
            try
            {
                User user = brivoViaService.User;
                AppLicenseCheckResult appLicenseCheckResult = licenseCheckResult.AppLicenseCheckResult;
                // When an app license exists, subscriptions are not considered even if the app
                // license is already associated.
                if (appLicenseCheckResult.HasAppLicense)
                {
                    if (!IsAssocciated(appLicenseCheckResult.InAppId))
                    {
                        if (user.IsLogged)
                        {
                            await SavePayment(user.Account, user.Token, appLicenseCheckResult.StoreAppLicense, appLicenseCheckResult.InAppId, ApplicationStartGoPremiumSource);
                        }
                        else
                        {
                            await SavePayment(appLicenseCheckResult.StoreAppLicense, appLicenseCheckResult.InAppId, ApplicationStartGoPremiumSource);
                        }
                    }
                }
                else if (licenseCheckResult.SubsciptionLicenses.Any())
                {
                    // Skips subscriptions occupied for an account or anonymously. If all of them
                    // are occupied, storeLicense is null and nothing is saved.
                    StoreLicense storeLicense = licenseCheckResult.SubsciptionLicenses
                        .FirstOrDefault(l => !IsAssocciated(l.InAppOfferToken));

                    if (storeLicense != null)
                    {
                        // Login state is read once at the start, so it cannot change between the
                        // check and the save.
                        if (user.IsLogged)
                        {
                            await SavePayment(user.Account, user.Token, storeLicense, string.Empty, ApplicationStartGoPremiumSource);
                        }
                        else
                        {
                            await SavePayment(storeLicense, string.Empty, ApplicationStartGoPremiumSource);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Swallowed so that Init continues and the failure shows only in the log.
                Log.WriteRelease(nameof(WindowsStoreConnect), $"Save-payment failed with ex: {ex}.");
            }
        }

        /// <summary>
        /// A purchase counts as associated when it is occupied in either mode.
        /// </summary>
        private bool IsAssocciated(string licenseInApp)
        {
            return storeSettings.IsPurchaseOccupiedForAccount(licenseInApp) ||
                   storeSettings.IsPurchaseOccupiedForAnonymous(licenseInApp);
        }

        /// <summary>
        /// Maps a save status to association. Statuses outside the set, including "invalidPayment",
        /// do not mark occupancy.
        /// </summary>
        private bool IsPurchaseAssociated(SavePaymentResult savePaymentResult)
        {
            HashSet<string> validResutls = new HashSet<string>{
                    "ok",
                    "paymentAlreadyExistsForThisUser",
                    "paymentAlreadyExistsForAnotherUser",
                };

            // Matching is case-sensitive, so "OK" would not count.
            return validResutls.Contains(savePaymentResult.Status);
        }

        /// <summary>
        /// Chooses the payment kind from the product: if any of its SKUs is a subscription, a
        /// subscription payment is built; otherwise a one-off durable payment is built.
        /// </summary>
        private async Task<Payment> PrepareAddOnLicensePayment(StoreLicense license, string promotion, string clickedBy)
        {
            string licenseSkuId = license.SkuStoreId;
            Log.WriteRelease(nameof(WindowsStoreConnect), "License sku id available.");

            // Reduces the license SKU id to its product id so the product info can be loaded from
            // the store.
            string productId = GetProductId(licenseSkuId);
            Log.WriteRelease(nameof(WindowsStoreConnect), "Product id available.");

            StoreProduct productInfo = await store.GetStoreProductAsync(productId);
            Log.WriteRelease(nameof(WindowsStoreConnect), "Store product info retrieved.");

            Payment payment = null;
            // The decision covers every SKU of the product, not only the acquired one.
            if (productInfo.Skus.Any(sku => sku.IsSubscription))
            {
                payment = await PrepareSubscriptionPayment(licenseSkuId, productInfo, license.InAppOfferToken, license.ExpirationDate, abTestGroup.ABTestGroup, promotion, clickedBy);
            }
            else
            {
                Log.WriteRelease(nameof(WindowsStoreConnect), "Prepare one off durable payment called.");

                payment = await PrepareOneOffDurablePayment(licenseSkuId, productInfo, license.InAppOfferToken, license.ExpirationDate, abTestGroup.ABTestGroup, promotion, clickedBy);
            }

            return payment;
        }

        /// <summary>
        /// Builds the payment for the app license. It needs an access token for the collections
        /// audience, the customer collections id, the app's own product info and the pricing plan
        /// name.
        /// </summary>
        private async Task<Payment> PrepareApplicationLicensePayment(StoreAppLicense appLicense, string inApp, string clickedBy)
        {
            const string microsoftStoreAudienceUri = "https://onestore.microsoft.com/b2b/keys/create/collections";

            // The token audience must match the store endpoint; this path and the durable path use
            // the collections audience, and the subscription path uses the purchase audience.
            string azureAdAccessToken = await GetAzureAdAccessToken(microsoftStoreAudienceUri, CancellationToken.None);

            string customerStoreId = await store.GetCustomerCollectionsId(azureAdAccessToken);

            string licenseSkuId = appLicense.SkuStoreId;
            StoreProduct productInfo = await store.GetProductAppInfoAsync();

            // Makes a second features call for the in-app only to read its pricing plan name.
            string pricingPlanName = await GetPricingPlanName(inApp);

            StoreSku acquiredSku = GetAcquiredSku(productInfo, licenseSkuId);

            // Unlike the add-on paths, the campaign id comes from the acquired SKU's collection
            // data, the price from the product, and the promotion is empty.
            return paymentCreator.Create(productInfo.StoreId, pricingPlanName, inApp, customerStoreId, acquiredSku, acquiredSku.CollectionData.CampaignId, appLicense.ExpirationDate, productInfo.Price, abTestGroup.ABTestGroup, string.Empty, clickedBy);
        }

        /// <summary>
        /// Builds a subscription payment. The price always comes from the paid SKU outside the
        /// user's collection, while the subscription info comes from the trial SKU when the
        /// acquired SKU is still in trial.
        /// </summary>
        private async Task<Payment> PrepareSubscriptionPayment(string licenseSkuId, StoreProduct productInfo, string inAppId, DateTimeOffset validTo, string abTestGroup, string promotion, string goPremiumSource)
        {
            const string microsoftStoreAudienceUri = "https://onestore.microsoft.com/b2b/keys/create/purchase";
            string azureAdAccessToken = await GetAzureAdAccessToken(microsoftStoreAudienceUri, CancellationToken.None);

            // Uses the purchase audience and the purchase store id, not the collections ones.
            string customerStoreId = await store.GetCustomerPurchaseStoreId(azureAdAccessToken);

            StoreSku currentlyAcquiredSku = GetAcquiredSku(productInfo, licenseSkuId);
            // First throws when the product has no SKU outside the collection without a trial, so
            // a product must offer a paid non-trial SKU here.
            StoreSku paidSubscriptionInfoSku = GetPaidSubscriptionInfoSku(productInfo);

            StoreSku initiallyAcquiredSubscriptionInfoSku;
            // if trial is still present stl plan update, to prevent overwriting
            if (currentlyAcquiredSku.CollectionData.IsTrial)
            {
                initiallyAcquiredSubscriptionInfoSku = GetTrialSubscriptionInfoSku(productInfo);
            }
            else
            {
                initiallyAcquiredSubscriptionInfoSku = paidSubscriptionInfoSku;
            }

            // The campaign id is read from the store here rather than from the acquired SKU.
            string campaignId = await store.GetCampaignId();

            string pricingPlanName = await GetPricingPlanName(inAppId);

            // The acquired SKU is sent as the current one, priced by the paid SKU.
            return paymentCreator.Create(productInfo.StoreId, pricingPlanName, inAppId, customerStoreId, currentlyAcquiredSku, campaignId, validTo, paidSubscriptionInfoSku.Price, initiallyAcquiredSubscriptionInfoSku.SubscriptionInfo, abTestGroup, promotion, goPremiumSource);
        }

        /// <summary>
        /// Builds a durable add-on payment: collections token and id, the acquired SKU with its own
        /// price, and no subscription info.
        /// </summary>
        private async Task<Payment> PrepareOneOffDurablePayment(string licenseSkuId, StoreProduct productInfo, string inAppId, DateTimeOffset validTo, string abTestGroup, string promotion, string goPremiumSource)
        {
            const string microsoftStoreAudienceUri = "https://onestore.microsoft.com/b2b/keys/create/collections";
            string azureAdAccessToken = await GetAzureAdAccessToken(microsoftStoreAudienceUri, CancellationToken.None);

            string customerStoreId = await store.GetCustomerCollectionsId(azureAdAccessToken);

            StoreSku acquiredSku = GetAcquiredSku(productInfo, licenseSkuId);

            string campaignId = await store.GetCampaignId();

            string pricingPlanName = await GetPricingPlanName(inAppId);
            Log.WriteRelease(nameof(WindowsStoreConnect), "Payment creator info prepared.");

            // Passes null for the subscription info because a durable purchase has no subscription
            // terms.
            return paymentCreator.Create(productInfo.StoreId, pricingPlanName, inAppId, customerStoreId, acquiredSku, campaignId, validTo, acquiredSku.Price, null, abTestGroup, promotion, goPremiumSource);
        }

        /// <summary>
        /// For a SKU id such as "ABC/0010" this gives "ABC"; with no separator the whole id is
        /// returned.
        /// </summary>
        private string GetProductId(string skuId)
        {
            // Split always yields at least one element, so First does not throw for a non-null id.
            return skuId.Split(SkuIdSeparator).First();
        }

        /// <summary>
        /// Prefers the owned SKU whose id equals the license SKU id and falls back to the first
        /// owned SKU. It throws InvalidOperationException when the product has no owned SKU.
        /// </summary>
        private StoreSku GetAcquiredSku(StoreProduct productInfo, string licenseSkuId)
        {
            StoreSku acquiredSku = productInfo.Skus.FirstOrDefault(sku => sku.IsInUserCollection && sku.StoreId == licenseSkuId);

            if (acquiredSku == null)
            {
                // Fallback for when the license SKU id matches no owned SKU exactly.
                acquiredSku = productInfo.Skus.First(sku => sku.IsInUserCollection);
            }

            return acquiredSku;
        }

        /// <summary>
        /// Takes the first unowned SKU that offers a trial. It throws when there is none.
        /// </summary>
        private StoreSku GetTrialSubscriptionInfoSku(StoreProduct productInfo)
        {
            return productInfo.Skus.First(sku => !sku.IsInUserCollection && sku.HasTrial());
        }

        /// <summary>
        /// Takes the first unowned SKU without a trial; its price and terms describe the paid plan.
        /// </summary>
        private StoreSku GetPaidSubscriptionInfoSku(StoreProduct productInfo)
        {
            return productInfo.Skus.First(sku => !sku.IsInUserCollection && !sku.HasTrial());
        }

        /// <summary>
        /// Wraps the audience URI as the token resource and passes the request to the API.
        /// </summary>
        private Task<string> GetAzureAdAccessToken(string audienceUri, CancellationToken ct)
        {
            AzureTokenPayload azureTokenPayload = new AzureTokenPayload
            {
                Resource = audienceUri
            };

            return brivoVia.GetAzureAdAccessToken(azureTokenPayload, ct);
        }

        /// <summary>
        /// Builds an in-app id to result map from the app license and every subscription license,
        /// consolidates the purchases, pushes the result and the login state to the updater, and
        /// then persists the map when needed. It returns the raw license check for callers.
        /// </summary>
        private async Task<LicenseCheckResult> RefreshFromContextCore(IntPtr windowHandle)
        {
            Dictionary<string, HandleLicenseResult> purchases = new Dictionary<string, HandleLicenseResult>();

            Dictionary<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> storedPurchases = storeSettings.StoredPurchases;
            DateTime lastFeaturesRefreshUtc = storeSettings.LastFeaturesRefreshUtc;

            // Settings and the last refresh time are read before this call, so every HandleLicense
            // call compares against the same snapshot.
            LicenseCheckResult licensesCheckResult = await store.CheckLicensesAsync(windowHandle);
            if (licensesCheckResult.AppLicenseCheckResult.HasAppLicense)
            {
                StoreAppLicense license = licensesCheckResult.AppLicenseCheckResult.StoreAppLicense;

                string inAppId = licensesCheckResult.AppLicenseCheckResult.InAppId;
                HandleLicenseResult handlePurchaseResult = await HandleLicense(inAppId,
                                       storedPurchases,
                                       license.ExpirationDate.UtcDateTime,
                                       lastFeaturesRefreshUtc);

                // Keyed by in-app id, so a subscription that uses the same id later overwrites
                // this entry.
                purchases[inAppId] = handlePurchaseResult;
            }

            if (licensesCheckResult.SubsciptionLicenses.Any())
            {
                foreach (var license in licensesCheckResult.SubsciptionLicenses)
                {
                    string inAppId = license.InAppOfferToken;
                    HandleLicenseResult handlePurchaseResult = await HandleLicense(inAppId,
                                           storedPurchases,
                                           license.ExpirationDate.UtcDateTime,
                                           lastFeaturesRefreshUtc);

                    // Licenses are handled one at a time, and each one may make its own service
                    // call.
                    purchases[inAppId] = handlePurchaseResult;
                }
            }

            IPurchaseInfo consolidatedPurchase = null;
            // With no licenses the updater receives null, and the settings are cleared below.
            if (purchases.Any())
            {
                consolidatedPurchase = purchaseConsolidator.Consolidate(purchases.Values.Select(handlePurchaseResult => handlePurchaseResult.Purchase).ToArray());
            }

            // Pushed before persisting, so the updater reflects the licenses even if the save
            // below throws.
            storePurchaseUpdater.UpdateStorePurchase(consolidatedPurchase, brivoViaService.User.IsLogged);
            // Runs after the updater so the timestamp set there is current for the settings
            // notification.
            StorePurchaseToSettingsIfNeeded(purchases);
            return licensesCheckResult;
        }

        /// <summary>
        /// Returns one of three outcomes. A stored in-app that is still fresh keeps its stored
        /// purchase (Skipped). A stored in-app that is stale is fetched (Refreshed), or keeps the
        /// stored purchase if the fetch fails (still Skipped). An unknown in-app is fetched, or
        /// falls back to a default plan (Failed).
        /// </summary>
        private async Task<HandleLicenseResult> HandleLicense(string newInAppId, 
                                                              Dictionary<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> storedPurchases, 
                                                              DateTime newExpirtionDateUtc,
                                                              DateTime lastRefreshUtc)
        {
            RefreshStatus refreshStatus = RefreshStatus.Skipped;
            QuareFen.BrivoVia.Data.PurchaseInfoModel purchase;
            if (storedPurchases.TryGetValue(newInAppId, out QuareFen.BrivoVia.Data.PurchaseInfoModel storedPurchase))
            {
                // One staleness value covers all in-apps, because lastRefreshUtc is a single
                // settings timestamp.
                if (ShouldRefreshFeatures(lastRefreshUtc))
                {
                    try
                    {
                        purchase = await GetBrivoViaCorespondingPlan(newInAppId);
                        refreshStatus = RefreshStatus.Reffreshed;
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh of a known purchase keeps the stored one and leaves the
                        // status Skipped, so it does not force a retry timestamp.
                        LogFailWhenGetingInAppFeatures(ex, newInAppId);
                        purchase = storedPurchase;
                    }
                }
                else
                {
                    purchase = storedPurchase;
                }
            }
            else
            {
                // An in-app not in settings is always fetched, regardless of staleness.
                try
                {
                    purchase = await GetBrivoViaCorespondingPlan(newInAppId);
                    refreshStatus = RefreshStatus.Reffreshed;
                }
                catch (Exception ex)
                {
                    LogFailWhenGetingInAppFeatures(ex, newInAppId);
                    // Failed makes StorePurchaseToSettingsIfNeeded save with DateTime.MinValue,
                    // which forces a refetch on the next refresh.
                    refreshStatus = RefreshStatus.Failed;
                    purchase = GetBrivoViaDefaultPlan(newInAppId, newExpirtionDateUtc);
                }
            }

            return new HandleLicenseResult(purchase, refreshStatus);
        }

        /// <summary>
        /// True when more than one day has passed. For example, a refresh 25 hours ago gives true,
        /// and DateTime.MinValue always does.
        /// </summary>
        private bool ShouldRefreshFeatures(DateTime lastRefreshUtc)
        {
            return (DateTime.UtcNow - lastRefreshUtc) > refreshFeaturesInterval;
        }

        /// <summary>
        /// Chooses one of three persistence actions. An empty map clears settings. Any Failed
        /// result saves with DateTime.MinValue to force a retry. A Refreshed result, or a count
        /// that differs from the stored map, saves with the current time. Otherwise nothing is
        /// written.
        /// </summary>
        private void StorePurchaseToSettingsIfNeeded(Dictionary<string, HandleLicenseResult> purchases)
        {
            // For an empty map this set is empty, which is harmless because the empty case is
            // handled first.
            HashSet<RefreshStatus> refreshStatuses = purchases.Values.Select(handlePurchaseResult => handlePurchaseResult.RefreshStatus).ToHashSet();
            if (purchases.Count == 0)
            {
                storeSettings.Clear();
            }
            else if (refreshStatuses.Contains(RefreshStatus.Failed))
            {
                // Set before Save so that a refresh notification carrying this timestamp matches
                // and is skipped by SettingsPurchasesRefreshed.
                lastRefreshDateTime = DateTime.MinValue;
                storeSettings.Save(purchases.ToDictionary(p => p.Key, p => p.Value.Purchase), lastRefreshDateTime);
            }
            else if(refreshStatuses.Contains(RefreshStatus.Reffreshed) || ContainsInvalidPurchase(purchases, storeSettings.StoredPurchases))
            {
                // Also set before Save for the same reason. A save here restarts the one-day
                // refresh window.
                lastRefreshDateTime = DateTime.UtcNow;
                storeSettings.Save(purchases.ToDictionary(p => p.Key, p => p.Value.Purchase), lastRefreshDateTime);
            }
        }

        /// <summary>
        /// Compares only the counts. With two stored purchases and one current purchase this
        /// returns true and the map is saved again; equal counts with different ids return false.
        /// </summary>
        private bool ContainsInvalidPurchase(Dictionary<string, HandleLicenseResult> currentPurchases, Dictionary<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> storedPurchases)
        {
            return currentPurchases.Count != storedPurchases.Count;
        }

        /// <summary>
        /// Applies purchases saved through the settings, using the timestamp to skip this
        /// instance's own saves. After a save at time T, a notification for T is ignored and one
        /// for T2 reloads, consolidates and pushes the stored purchases.
        /// </summary>
        private void SettingsPurchasesRefreshed(object sender, DateTime refreshDateTimeUtc)
        {
            if (lastRefreshDateTime != refreshDateTimeUtc)
            {
                IPurchaseInfo purchase = GetStoredPurchase();
                storePurchaseUpdater.UpdateStorePurchase(purchase, brivoViaService.User.IsLogged);
                // Recorded after the push, so a repeated notification for the same time is
                // ignored.
                lastRefreshDateTime = refreshDateTimeUtc;
            }
        }

        private void LogFailWhenGetingInAppFeatures(Exception ex, string inappId)
        {
            Log.WriteRelease(nameof(WindowsStoreConnect), $"Failed to get Features for store Inapp with id '{inappId}'. Exception: {ex}.");
        }

        /// <summary>
        /// Fetches the in-app's features from the service and converts them to a stored purchase
        /// model. The features call throws on failure, and HandleLicense handles that.
        /// </summary>
        private async Task<QuareFen.BrivoVia.Data.PurchaseInfoModel> GetBrivoViaCorespondingPlan(string inappId)
        {
            QuareFen.BrivoVia.Data.PurchaseInfoModel purchase = QuareFen.BrivoVia.Data.Extensions.PurchaseInfoExtensions.ToPurchaseInfoModel(QuareFen.BrivoVia.Data.Extensions.FeaturesResultExtensions.ToPurchaseInfo(await (brivoVia as Contracts.IPayments).GetFeaturesInapp(inappId, CancellationToken.None)));

            // A Free status with the plan name "Free" is treated as an in-app the service does not
            // define. It is reported, but the free purchase is still returned and stored.
            if (purchase.Status == QuareFen.BrivoVia.Data.PurchaseInfoStatus.Free && purchase.PlanName == "Free")
            {
                string message = $"'{inappId}' InApp is not defined in BrivoVia.";
                telemetry.SendMessage(message, SeverityLevel.Error, false);
            }
            return purchase;
        }

        /// <summary>
        /// Fallback used when fetching an unknown in-app fails. It grants every default feature as
        /// "yes"; for example, features a and b give {a: yes, b: yes}, with Free status and the
        /// license expiry.
        /// </summary>
        private QuareFen.BrivoVia.Data.PurchaseInfoModel GetBrivoViaDefaultPlan(string inAppId, DateTime expirationDateUtc)
        {
            // ToDictionary throws if a default feature name appears twice.
            Dictionary<string, string> features = subscriptionFeatures.Features.ToDictionary(
                                                                                feature => feature,
                                                                                feature => "yes");

            return new QuareFen.BrivoVia.Data.PurchaseInfoModel(QuareFen.BrivoVia.Data.PurchaseInfoStatus.Free,
                                              inAppId,
                                              expirationDateUtc,
                                              features);
        }

        /// <summary>
        /// Consolidates the persisted purchases for the settings-refresh handler. A null or empty
        /// map gives null, matching what RefreshFromContextCore sends when there are no licenses.
        /// </summary>
        private IPurchaseInfo GetStoredPurchase()
        {
            Dictionary<string, QuareFen.BrivoVia.Data.PurchaseInfoModel> storedPurchases = storeSettings.StoredPurchases;

            if (storedPurchases != null && storedPurchases.Any())
            {
                return purchaseConsolidator.Consolidate(storedPurchases.Values.ToArray());
            }

            return null;
        }

        /// <summary>
        /// Reports only the "invalidPayment" status as a failed link.
        /// </summary>
        private void SendLinkFailedTelemetryIfNeeded(string status)
        {
            if (status == "invalidPayment")
            {
                telemetry.SendMessage(LinkPurchaseFailedMsg, SeverityLevel.Error, false);
            }
        }

        /// <summary>
        /// Returns the pricing plan name for the in-app, or an empty string when the features
        /// result or its plan name is null.
        /// </summary>
        private async Task<string> GetPricingPlanName(string inAppId)
        {
            FeaturesResult featuresForInApp = await (brivoVia as Contracts.IPayments).GetFeaturesInapp(inAppId, CancellationToken.None);
            return featuresForInApp?.PricingPlanName ?? string.Empty;
        }
    }
}
