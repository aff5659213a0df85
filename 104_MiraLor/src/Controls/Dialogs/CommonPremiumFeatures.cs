/*
 * Supplies the premium feature list shown in dialogs. It returns only the common group from the
 * provider, wrapped in a one-item list.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs
{
	public class CommonPremiumFeatures : IPremiumFeatures
	{
		private PremiumFeaturesProvider _provider;

		public CommonPremiumFeatures(PremiumFeaturesProvider provider)
		{
			_provider = provider;
		}

		public IEnumerable<PremiumFeatures> GetPremiumFeatures()
		{
			List<PremiumFeatures> features = new List<PremiumFeatures>();
			// Fetched on each call, so its localized text reflects the language active at that
			// moment.
			features.Add(_provider.GetCommonPremiumFeatures());

			return features;
		}
	}
}
