using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;

namespace MiraLor.Controls.Dialogs.Login
{
    /// <summary>
    /// What handling a sign-in gave: the outcome of linking an earlier purchase and of activating the
    /// stored key (each null when it was not tried or failed) and the account's features.
    /// </summary>
    public class LoginHandlingResult
    {
        public LoginHandlingResult(SavePaymentResult subscriptionLink, CreateSubscriptionWithKeyResult keyActivation, ExtendedFeaturesResult features)
        {
            SubscriptionLink = subscriptionLink;
            KeyActivation = keyActivation;
            Features = features;
        }

        public SavePaymentResult SubscriptionLink { get; }

        public CreateSubscriptionWithKeyResult KeyActivation { get; }

        public ExtendedFeaturesResult Features { get; }
    }
}
