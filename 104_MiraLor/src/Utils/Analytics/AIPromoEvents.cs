/*
 * Analytics event names for the AI promotion's free offer and flyout.
 */
namespace MiraLor.Utils.Analytics
{
	internal class AIPromoEvents
	{
		public const string AIPromoFreeShown = "ai_promo_free_shown";
		public const string AIPromoFreeClicked = "ai_promo_free_clicked";
		public const string AIPromoFlyoutShown = "ai_promo_flyout_shown";
	}
}
