/*
 * Picks the discount code for an upgrade. The code from the multiple-plans config is used by
 * default, and it is replaced by the partner's requested code whenever the partner check passes.
 */
using MiraLor.Partners;
using MiraLor.Controls.Dialogs.MultiplePlans;

namespace MiraLor.BrivoVia.Upgrade
{
	internal class DiscountCodeProvider : IDiscountCodeProvider
	{
		private readonly PartnerDiscount partnerDiscount;
		private readonly IMultiplePlansConfigProvider multiplePlansConfigProvider;

		public DiscountCodeProvider(PartnerDiscount partnerDiscount, IMultiplePlansConfigProvider multiplePlansConfigProvider)
		{
			this.partnerDiscount = partnerDiscount;
			this.multiplePlansConfigProvider = multiplePlansConfigProvider;
		}

		public string GetDiscountCode()
		{
			string discountCode = multiplePlansConfigProvider.GetMultiplePlansConfig().DiscountCode;

			if (partnerDiscount.IsBriveria())
			{
				discountCode = partnerDiscount.RequestDiscountCode();
			}

			return discountCode;
		}
	}
}
