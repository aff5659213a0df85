/*
 * Holds the long-term free user promo settings; a zero day threshold or a null cap is replaced by
 * a built-in value.
 */
namespace PDFEditor.Apps.Common.TagManager.Configurations
{
	public class LongTermFreeUserPromoConfiguration
	{
		public LongTermFreeUserPromoConfiguration(
			bool isEnabled,
			int daysSinceInstallThresholdOld, 
			int daysSinceInstallThresholdOlder,
			int daysSinceInstallThresholdOldest,
			int? maxViewsPerDay,
			int? maxDaysShownPerMonth,
			int? maxDaysShown)
		{
			// If value not fetched, use default
			IsEnabled = isEnabled;
			// Zero means the threshold is unset, so the inputs (0, 300, 0) become 180, 300 and
			// 365.
			DaysSinceInstallThresholdOld = daysSinceInstallThresholdOld != 0 ? daysSinceInstallThresholdOld : 180;
			DaysSinceInstallThresholdOlder = daysSinceInstallThresholdOlder != 0 ? daysSinceInstallThresholdOlder : 280;
			DaysSinceInstallThresholdOldest = daysSinceInstallThresholdOldest != 0 ? daysSinceInstallThresholdOldest : 365;
			// Only null takes the default, so a cap passed as 0 stays 0.
			MaxViewsPerDay = maxViewsPerDay ?? 2;
			MaxDaysShownPerMonth = maxDaysShownPerMonth ?? 3;
			MaxDaysShown = maxDaysShown ?? 200;
		}

		public bool IsEnabled { get; }
		public int DaysSinceInstallThresholdOld { get; }
		public int DaysSinceInstallThresholdOlder { get; }
		public int DaysSinceInstallThresholdOldest { get; }
		public int MaxViewsPerDay { get; }
		public int MaxDaysShownPerMonth{ get; }
		public int MaxDaysShown{ get; }
    }
}
