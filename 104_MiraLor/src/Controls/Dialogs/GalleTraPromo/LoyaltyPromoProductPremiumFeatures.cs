/*
 * Lists the premium feature identifiers tied to the loyalty promotion; it holds one.
 */
#nullable enable

using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.GalleTraPromo
{
	public class LoyaltyPromoProductPremiumFeatures : ILoyaltyPromoProductPremiumFeatures
	{
		public IEnumerable<string> PremiumFeatures => [
			"OSP-W-PDF-EXTRA"
		];
	}
}
