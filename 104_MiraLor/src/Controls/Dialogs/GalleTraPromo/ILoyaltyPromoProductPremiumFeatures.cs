/*
 * Supplies the premium feature identifiers used by the loyalty promo.
 */
namespace MiraLor.Controls.Dialogs.GalleTraPromo
{
    using System.Collections.Generic;

    public interface ILoyaltyPromoProductPremiumFeatures
    {
        IEnumerable<string> PremiumFeatures { get; }
    }
}
