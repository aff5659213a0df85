/*
 * Maps the error of a key activation result to a localized message from SharedStrings. Any error
 * not listed falls back to the generic subscription-with-key error.
 */
using QuareFen.Localization.Resources;
using QuareFen.Monetization.Activation;

namespace MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey
{
    public static class ActivationErrorMessages
    {
        public static string For(ActivationResult result)
        {
            switch (result.Error)
            {
                case ActivationError.InvalidKey:
                    return SharedStrings.SubscriptionKeyNotFoundError;

                case ActivationError.KeyUsedByDifferentAccount:
                    // ConsumedByAccount fills the format placeholder here; the other cases return
                    // their strings unchanged.
                    return string.Format(SharedStrings.SubKeyUsedByDiffAccountError, result.ConsumedByAccount);

                case ActivationError.KeyUsedByDifferentDevice:
                    return SharedStrings.SubKeyUsedByDiffDeviceError;

                case ActivationError.KeyConsumed:
                    return SharedStrings.SubscriptionKeyAlreadyConsumed;

                case ActivationError.ConnectionRequired:
                    return SharedStrings.NoConnectionError;

                default:
                    return SharedStrings.SubscriptionWithKeyError;
            }
        }
    }
}
