using System.Collections.Generic;
using QuareFen.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.AppMode.Purchases
{
    /// <summary>
    /// Tells what a purchase grants in the running product.
    /// </summary>
    public interface IPurchaseVerifier
    {
        string OneOffEdition { get; }
        string PdfConvertFeature { get; }
        bool IsExpired(IPurchaseInfo purchase);
        bool IsRestrictedByDeviceLimit(IPurchaseInfo purchase);
        bool IsPremium(IPurchaseInfo purchase);
        bool IsPremium(IReadOnlyDictionary<string, string> features);
        bool HasAnyProductPremiumFeature(IPurchaseInfo purchase);
        bool IsUltimate(IPurchaseInfo purchase);
        bool IsOCRSupported(IPurchaseInfo purchaseInfo);
        bool IsRedactSupported(IPurchaseInfo purchaseInfo);
        bool IsEvrotrustSupported(IPurchaseInfo purchaseInfo);
        bool IsOneOff(IPurchaseInfo purchase, out string supportedOneOffEdition);
        bool IsPreviousOneOff(IPurchaseInfo purchase, out string previousOneOffEdition);
        bool IsPdfConvertSupported(IPurchaseInfo purchase);
        bool IsConvertDocumentsToPdfSupported(IPurchaseInfo purchase);
        bool IsPaidEnginesPdfConvertSupported(IPurchaseInfo purchase);
        bool IsEditFormsPdfSupported(IPurchaseInfo purchase);
        bool IsPdfEditingSupported(IPurchaseInfo purchase);
        bool IsAppleiworkFileConvertSupported(IPurchaseInfo purchase);
        bool IsOfficeSuitePdfSupported(IPurchaseInfo purchase);
        bool IsAndroidSupported(IPurchaseInfo purchase);
        bool IsIOSSupported(IPurchaseInfo purchase);
        bool IsTranslationSupported(IPurchaseInfo purchase);
        bool IsExportToPdfSupported(IPurchaseInfo purchase);
        bool IsAIAssistantSupported(IPurchaseInfo purchase);
        IEnumerable<string> GetOwnedAddOns(IPurchaseInfo purchaseInfo);
        bool IsInTrial(IEnumerable<SubscriptionResult> subscriptions);
        bool IsStandaloneTrial(IPurchaseInfo purchaseInfo, IEnumerable<SubscriptionResult> subscriptions);
    }
}
