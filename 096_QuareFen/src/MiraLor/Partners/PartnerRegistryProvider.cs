/*
 * Reads the partner name stored by the installer through the install-data registries and maps it
 * onto PartnerName. The string overload passes the registry result through, while the enum
 * overloads report success only when the parsed value is not None.
 */
using QuareFen.Configuration.Installer;
using MiraLor.Partners;
using System;

namespace MiraLor.Partners
{
    public class PartnerRegistryProvider : IPartnerProvider
    {
        private readonly IInstallDataRegistries installDataRegistries;

        public PartnerRegistryProvider(IInstallDataRegistries installDataRegistries)
        {
            this.installDataRegistries = installDataRegistries;
        }

        public bool TryProvide(out string partner)
        {
            return installDataRegistries.TryReadPartner(out partner);
        }

        /// <summary>
        /// Parsing ignores case, and success is judged by the parsed value, not by whether a string
        /// was read.
        /// </summary>
        public bool TryProvide(out PartnerName partner)
        {
            partner = PartnerName.None;
            bool partnerProvided = TryProvide(out string partnerName);
            if(partnerProvided)
                Enum.TryParse(partnerName, true, out partner);

            return partner != PartnerName.None;
        }

        public bool TryProvide(out PartnerName partner, out string partnerName)
        {
            partner = PartnerName.None;
            bool partnerProvided = TryProvide(out partnerName);
            // This overload parses case-sensitively, unlike the one above. A stored lowercase name
            // can therefore match a member here only if the cases agree. The raw name is still
            // returned through partnerName even when the result is false.
            if (partnerProvided)
                Enum.TryParse(partnerName, out partner);

            return partner != PartnerName.None;
        }

        public bool IsPartner(PartnerName partner)
        {
            // Uses the case-insensitive overload, so the stored name's casing does not affect the
            // comparison.
            return TryProvide(out PartnerName providedPartner) && providedPartner == partner;
        }
    }
}
