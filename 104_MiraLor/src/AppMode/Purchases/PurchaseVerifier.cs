/*
 * Decides, from a purchase record's status, expiry and feature dictionaries, which licensing
 * states and features apply to a product. Subclasses supply the product-specific codes and lists
 * and may override the virtual checks, which return false unless overridden. Most checks ask
 * FeatureVerifier about purchase.Features. PDF editing and add-ons look in purchase.Available, and
 * previous one-offs look in both. Many feature checks first require IsPremium, which needs an Ok
 * status plus at least one premium feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data;
using PurchaseInfoStatus = QuareFen.BrivoVia.Data.PurchaseInfoStatus;

namespace MiraLor.AppMode.Purchases
{
    public abstract class PurchaseVerifier : IPurchaseVerifier
    {
        /// <summary>
        /// Created in the base constructor, so it already exists before any subclass constructor
        /// body runs.
        /// </summary>
        protected readonly FeatureVerifier featureVerifier;
        public abstract string OneOffEdition { get; }
        public abstract string PdfConvertFeature { get; }
        /// <summary>
        /// Empty by default, so GetOwnedAddOns returns an empty list unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual IEnumerable<string> AddOnFeatures { get; } = new List<string>();
        protected abstract IEnumerable<string> PremiumFeatures { get; }
        /// <summary>
        /// The features that make this product itself premium: its premium features, unless a product
        /// names others.
        /// </summary>
        protected virtual IEnumerable<string> ProductPremiumFeatures => PremiumFeatures;
        protected abstract IEnumerable<string> PreviousOneOffs { get; }
        /// <summary>
        /// False for null, empty or whitespace editions, which stops HasOneOffFeature from looking
        /// up an empty code.
        /// </summary>
        private bool IsOneOffAllowed => !string.IsNullOrWhiteSpace(OneOffEdition);

        protected PurchaseVerifier()
        {
            featureVerifier = new FeatureVerifier();
        }

        /// <summary>
        /// A null purchase counts as not expired; only the Expired status returns true.
        /// </summary>
        public bool IsExpired(IPurchaseInfo purchase)
        {
            if (purchase == null)
                return false;

            return purchase.Status == PurchaseInfoStatus.Expired;
        }

        public bool IsRestrictedByDeviceLimit(IPurchaseInfo purchase)
        {
            if (purchase == null)
                return false;

            return purchase.Status == PurchaseInfoStatus.DeviceLimit;
        }

        /// <summary>
        /// Expired and DeviceLimit purchases are never premium, even when they carry premium
        /// features.
        /// </summary>
        public bool IsPremium(IPurchaseInfo purchase)
        {
            return purchase != null
                   && purchase.Status == PurchaseInfoStatus.Ok
                   && HasAnyPremiumFeature(purchase);
        }

        /// <summary>
        /// Checks only the feature map and ignores status, which is why IsStandaloneTrial can use
        /// it on subscription features.
        /// </summary>
        public bool IsPremium(IReadOnlyDictionary<string, string> features)
        {
            return HasAnyPremiumFeature(features);
        }

        /// <summary>
        /// Reads purchase.Features without a null check or status check, so callers must pass a
        /// non-null purchase.
        /// </summary>
        public bool HasAnyProductPremiumFeature(IPurchaseInfo purchase) =>
            HasAnyPremiumFeatureCore(ProductPremiumFeatures, purchase.Features);

        public virtual bool IsUltimate(IPurchaseInfo purchase) => false;

        public virtual bool IsOCRSupported(IPurchaseInfo purchaseInfo) => false;
        public virtual bool IsRedactSupported(IPurchaseInfo purchaseInfo) => false;
        public virtual bool IsEvrotrustSupported(IPurchaseInfo purchaseInfo) => false;

        /// <summary>
        /// Requires Ok status and an expiry of exactly DateTime.MaxValue, then accepts either this
        /// product's one-off code or any premium feature. For example, an Ok lifetime purchase with
        /// a premium feature but no edition code returns true with an empty edition.
        /// </summary>
        public bool IsOneOff(IPurchaseInfo purchase, out string supportedOneOffEdition)
        {
            // Set first so the out value is defined when an earlier condition short-circuits
            // before HasOneOffFeature runs.
            supportedOneOffEdition = string.Empty;

            return purchase != null
                   && (purchase.Status == PurchaseInfoStatus.Ok)
                   && IsLifetimeLicense(purchase.Expires)
                   && (HasOneOffFeature(purchase, out supportedOneOffEdition) || IsPremium(purchase));
        }

        /// <summary>
        /// A premium purchase never counts as a previous one-off. A null purchase reaches the
        /// lookup, which reads purchase.Features, so callers must pass a non-null purchase.
        /// </summary>
        public bool IsPreviousOneOff(IPurchaseInfo purchase, out string previousOneOffEdition)
        {
            previousOneOffEdition = string.Empty;

            return !IsPremium(purchase) && HasAnyPreviousOneOff(purchase, out previousOneOffEdition);
        }

        public bool IsPdfConvertSupported(IPurchaseInfo purchase)
        {
            return IsPremium(purchase) && featureVerifier.IsFeatureSupported(PdfConvertFeature, purchase.Features);
        }

        public virtual bool IsConvertDocumentsToPdfSupported(IPurchaseInfo purchase) => false;

        public virtual bool IsPaidEnginesPdfConvertSupported(IPurchaseInfo purchase) => IsPdfConvertSupported(purchase);

        public virtual bool IsEditFormsPdfSupported(IPurchaseInfo purchase) => false;

        /// <summary>
        /// Checks purchase.Available instead of Features and does not require premium.
        /// </summary>
        public bool IsPdfEditingSupported(IPurchaseInfo purchase) => 
            featureVerifier.IsFeatureSupported("OSP-W-PDF-EXTRA", purchase.Available);

        /// <summary>
        /// Like the Android and iOS checks below, this needs premium first and then the specific
        /// code in Features.
        /// </summary>
        public bool IsAppleiworkFileConvertSupported(IPurchaseInfo purchase)
        {
            return IsPremium(purchase) && featureVerifier.IsFeatureSupported("OSP-W-IWORK-CONVERT", purchase.Features);
        }

        /// <summary>
        /// Unlike its neighbours, this does not require premium.
        /// </summary>
        public bool IsOfficeSuitePdfSupported(IPurchaseInfo purchase)
        {
            return featureVerifier.IsFeatureSupported("OSP-W-PDF-OFFICESUITE", purchase.Features);
        }

        public bool IsAndroidSupported(IPurchaseInfo purchase)
        {
            return IsPremium(purchase) && featureVerifier.IsFeatureSupported("OSP-A", purchase.Features);
        }

        public bool IsIOSSupported(IPurchaseInfo purchase)
        {
            return IsPremium(purchase) && featureVerifier.IsFeatureSupported("OSP-I", purchase.Features);
        }

        public virtual bool IsTranslationSupported(IPurchaseInfo purchase)
        {
            return featureVerifier.IsFeatureSupported("OSP-W-TRANSL", purchase.Features);
        }

        public virtual bool IsExportToPdfSupported(IPurchaseInfo purchase) =>
            IsPremium(purchase) && featureVerifier.IsFeatureSupported("OSP-W-CONVERT-TO-PDF", purchase.Features);

        public bool IsAIAssistantSupported(IPurchaseInfo purchase) =>
            featureVerifier.IsFeatureSupported("OSP-W-AI-Assistant", purchase.Features);

        /// <summary>
        /// Keeps the order of AddOnFeatures, and ToList runs the checks once rather than on each
        /// enumeration.
        /// </summary>
        public IEnumerable<string> GetOwnedAddOns(IPurchaseInfo purchaseInfo) =>
            AddOnFeatures
                .Where(addOn => featureVerifier.IsFeatureSupported(addOn, purchaseInfo.Available))
                .ToList();
        
        /// <summary>
        /// A null or empty list gives false.
        /// </summary>
        public bool IsInTrial(IEnumerable<SubscriptionResult> subscriptions) =>
            subscriptions?.Any() == true && subscriptions.Any(sub => sub.InTrial == true);

        /// <summary>
        /// True only when the purchase is premium and every subscription carrying a premium feature
        /// has OriginId PARTNER_TRIAL; subscriptions without premium features are ignored. For
        /// example, a premium partner-trial subscription plus a non-premium one gives true, while
        /// adding a premium subscription from another origin gives false.
        /// </summary>
        public bool IsStandaloneTrial(IPurchaseInfo purchaseInfo, IEnumerable<SubscriptionResult> subscriptions)
        {
            if (subscriptions?.Any() != true || !IsPremium(purchaseInfo))
                return false;

            var premiumSubscriptions = subscriptions.Where(subscription =>
                HasAnyPremiumFeature(subscription.Features)).ToList();

            // The Any check matters because All over an empty list would return true.
            return premiumSubscriptions.Any() && premiumSubscriptions.All(subscription =>
                subscription.OriginId == "PARTNER_TRIAL");
        }

        private bool HasAnyPremiumFeature(IPurchaseInfo purchase)
        {
            return HasAnyPremiumFeature(purchase.Features);
        }

        private bool HasAnyPremiumFeature(IReadOnlyDictionary<string, string> features)
        {
            return HasAnyPremiumFeatureCore(PremiumFeatures, features);
        }

        private bool HasAnyPremiumFeatureCore(
            IEnumerable<string> premiumFeatures,
            IReadOnlyDictionary<string, string> features)
        {
            // Null or empty feature maps return false before any lookup is made.
            if (features == null || features.Count == 0)
            {
                return false;
            }
            return premiumFeatures.Any(feature => featureVerifier.IsFeatureSupported(feature, features));
        }

        private bool HasAnyPreviousOneOff(IPurchaseInfo purchase, out string previousEdition)
        {
            // Takes the first code in PreviousOneOffs order that is found in either dictionary;
            // with no match FirstOrDefault yields null, which the check below treats as false.
            previousEdition = PreviousOneOffs.FirstOrDefault(feature => 
                featureVerifier.IsFeatureSupported(feature, purchase.Features) 
                || featureVerifier.IsFeatureSupported(feature, purchase.Available));

            return !string.IsNullOrEmpty(previousEdition);
        }

        private bool HasOneOffFeature(IPurchaseInfo purchase,out string resultEdition)
        {
            // Only this product's own OneOffEdition is looked up, and only in Features.
            if (IsOneOffAllowed
                && featureVerifier.IsFeatureSupported(OneOffEdition, purchase.Features))
            {
                resultEdition = OneOffEdition;
            }
            else
            {
                resultEdition = string.Empty;
            }
            
            return !string.IsNullOrWhiteSpace(resultEdition);
        }

        /// <summary>
        /// Only exactly DateTime.MaxValue counts as lifetime; any finite expiry, however far off,
        /// does not.
        /// </summary>
        private bool IsLifetimeLicense(DateTime expirationDateTime) => expirationDateTime == DateTime.MaxValue;
    }
}
