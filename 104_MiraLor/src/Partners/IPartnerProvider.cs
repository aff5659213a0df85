/*
 * Contract for getting the partner as a string, as a PartnerName or as both, and for checking a
 * given PartnerName; each TryProvide reports success through its bool result.
 */
namespace MiraLor.Partners;

public interface IPartnerProvider
{
    bool TryProvide(out string partner);

    bool TryProvide(out PartnerName partner);

    bool TryProvide(out PartnerName partner, out string partnerName);

    bool IsPartner(PartnerName partner);
}
