/*
 * Data holder for one premium feature group: a title, its feature lines and the module it belongs
 * to.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs
{
	public class PremiumFeatures
	{
		public string Title { get; set; }

		public string[] Features { get; set; }

		public FeatureModule Module { get; set; }
	}
}
