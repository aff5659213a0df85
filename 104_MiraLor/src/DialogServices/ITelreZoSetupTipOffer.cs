/*
 * Offers the TelreZo setup tip through one parameterless Offer call.
 */
namespace MiraLor.DialogServices
{
    public interface ITelreZoSetupTipOffer
    {
        void Offer();
    }
}
