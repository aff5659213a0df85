/*
 * Groups a per-severity integer map with a list of display rules; both properties have setters.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.WinBack
{
	public class WinBackConfiguration
	{
		public WinBackConfiguration(
			IDictionary<WinBackSeverity, int> severities,
			IEnumerable<DisplayRuleConfig> displayRules)
		{
			Severities = severities;
			DisplayRules = displayRules;
		}

		public IDictionary<WinBackSeverity, int> Severities { get; set; }

		public IEnumerable<DisplayRuleConfig> DisplayRules { get; set; }

		/// <summary>
		/// Default returns one shared instance with a mutable Dictionary and settable properties,
		/// so changes made through it reach every caller; its rules cover periods 0–3, 4–7 and
		/// 8–14, the first with all limits zero.
		/// </summary>
		public static WinBackConfiguration Default { get; } = new WinBackConfiguration(
			new Dictionary<WinBackSeverity, int>
			{
				[WinBackSeverity.High] = 1,
				[WinBackSeverity.Normal] = 7,
				[WinBackSeverity.Low] = 14,
			},
			new DisplayRuleConfig[]
			{
				new DisplayRuleConfig(new DisplayRulePeriod(0, 3), 0, 0, 0),
				new DisplayRuleConfig(new DisplayRulePeriod(4, 7), 3, 1, 1),
				new DisplayRuleConfig(new DisplayRulePeriod(8, 14), 3, 1, 2)
			});
	}
}
