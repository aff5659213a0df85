/*
 * Works out partner-specific behaviour from the partner that an IPartnerProvider reports.
 * PartnerDiscount lower-cases the provider's string partner into a code, or uses an empty code
 * when there is none, and compares it with the lower-cased Briveria name. The extension methods
 * ask the provider for a typed PartnerName instead, and send both the provider form and the enum
 * form through one private switch, so the monetization rule is kept in one place.
 */
namespace MiraLor.Partners
{
    public class PartnerDiscount
    {
        private readonly IPartnerProvider partnerProvider;

        public PartnerDiscount(IPartnerProvider partnerProvider)
        {
            this.partnerProvider = partnerProvider;
        }

        public string RequestDiscountCode()
        {
            string discountCode;
            // When TryProvide reports no partner, the empty code returned here makes IsBriveria
            // false.
            var hasPartner = partnerProvider.TryProvide(out string partner);
            if (hasPartner)
                discountCode = partner.ToLower();
            else
                discountCode = string.Empty;
            
            return discountCode;
        }

        public bool IsBriveria()
        {
            string discount = RequestDiscountCode();
            // Both sides are lower-cased, so a provider value that differs from the enum name only
            // in letter case still matches.
            return discount == PartnerName.Briveria.ToString().ToLower();
        }
    }

    public static class PartnerProviderExtensions
    {
        public static bool ShouldUseCustomMonetization(this IPartnerProvider partnerProvider)
        {
            // The && short-circuits, so when the provider has no partner the result is false and
            // the switch is not consulted.
            return partnerProvider.TryProvide(out PartnerName partner) &&
                   ShouldUseCustomMonetizationCore(partner);
        }

        public static bool ShouldUseCustomMonetization(this PartnerName partner)
        {
            return ShouldUseCustomMonetizationCore(partner);
        }

        public static bool IsActivationKeyRequired(this PartnerName partner)
        {
            // Only KeyRequiredRetail needs an activation key; every other value, unknown ones
            // included, returns false.
            return partner == PartnerName.KeyRequiredRetail;
        }

        /// <summary>
        /// Dalmeza is the only partner with custom monetization; every other value, including
        /// unknown ones, gets the default.
        /// </summary>
        private static bool ShouldUseCustomMonetizationCore(PartnerName partner)
        {
            switch (partner)
            {
                case PartnerName.Dalmeza:
                    return true;

                default:
                    return false;
            }
        }
    }
}
