/*
 * Mutable display rule of a period, view limits and a frequency; constructor order is period,
 * maxViews, maxViewsPerDay, then frequency.
 */
namespace OfficeSuite.TagManager.WinBack
{
	public class DisplayRuleConfig
	{
		public DisplayRuleConfig(DisplayRulePeriod period, int maxViews, int maxViewsPerDay, int frequency)
		{
			Period = period;
			MaxViews = maxViews;
			MaxViewsPerDay = maxViewsPerDay;
			Frequency = frequency;
		}

		public DisplayRulePeriod Period { get; set; }

		public int Frequency { get; set; }

		public int MaxViews { get; set; }

		public int MaxViewsPerDay { get; set; }
	}
}
