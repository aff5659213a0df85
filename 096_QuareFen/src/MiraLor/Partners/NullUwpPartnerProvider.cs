/*
 * Partner provider that never reports a partner. Every TryProvide overload returns false with
 * empty or None outputs, and IsPartner is always false, so URL builders using it never append a
 * channel parameter.
 */
using MiraLor.Partners;

namespace MiraLor.Partners
{
    public class NullUwpPartnerProvider : IPartnerProvider
    {
        public bool TryProvide(out string partner)
        {
            partner = string.Empty;
            return false;
        }

        public bool TryProvide(out PartnerName partner)
        {
            partner = PartnerName.None;
            return false;
        }

        public bool TryProvide(out PartnerName partner, out string partnerName)
        {
            partner = PartnerName.None;
            partnerName = string.Empty;
            return false;
        }

        public bool IsPartner(PartnerName partner)
        {
            return false;
        }
    }
}
