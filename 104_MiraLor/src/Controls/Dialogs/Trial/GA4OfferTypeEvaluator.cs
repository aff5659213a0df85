using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.Trial
{
    /// <summary>
    /// The offer type that a purchase is reported under: a plan offered with a trial starts the
    /// trial, any other is bought directly.
    /// </summary>
    public class GA4OfferTypeEvaluator
    {
        public string Evaluate(bool isTrialAvailable)
        {
            return isTrialAvailable ? GA4OfferTypes.Trail : GA4OfferTypes.DirectPurchase;
        }
    }
}
