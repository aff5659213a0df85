/*
 * Reports a successful Microsoft Store purchase to GA4 analytics by reading the purchased product,
 * billing period and trial period from the upgrade result's payment payload. It also derives the
 * offer type from trial availability and sets the membership source to an empty string.
 */
namespace MiraLor.WindowsStore;

using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using OfficeSuite.BrivoVia.Data.SavePayment;

public static class MicrosoftStorePurchaseAnalyticsExtensions
{
    public static void TrackPurchaseSuccess(
        this IGA4Analytics ga4Analytics,
        UwpUpgradeResult upgradeResult,
        string inApp,
        bool isTrialAvailable,
        GA4UserFlowData userFlowData)
    {
        // A trial being available maps to "regular" and no trial to "upgrade"; the evaluator gives
        // the detailed offer type from the same flag.
        string offerType = isTrialAvailable ? "regular" : "upgrade";
        string offerTypeDetails = new GA4OfferTypeEvaluator().Evaluate(isTrialAvailable);

        PaymentPayload paymentPayload = upgradeResult.PaymentData.Payment.Payload;

        ga4Analytics.TrackPurchaseSuccess(
            offerType: offerType,
            membershipSource: string.Empty,
            purchaseProduct: paymentPayload.PurchaseProduct,
            storeProduct: inApp,
            billingPeriod: paymentPayload.BillingPeriod,
            trialPeriod: paymentPayload.TrialPeriod,
            userFlowData: userFlowData,
            offerTypeDetails: offerTypeDetails,
            isSubscription: upgradeResult.StoreProduct.IsSubscription(),
            isTrial: upgradeResult.StoreProduct.IsTrial());
    }
}
