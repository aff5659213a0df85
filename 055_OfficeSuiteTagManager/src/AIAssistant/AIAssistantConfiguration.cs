/*
 * Holds, without setters, a flag for the AI assistant and the consumable configs to offer with it,
 * plus three shared presets built once at type initialisation; all three presets leave the flag
 * false.
 */
using System.Collections.Generic;
using OfficeSuite.TagManager.Consumables;

namespace OfficeSuite.TagManager.AIAssistant
{
	public class AIAssistantConfiguration
	{
		public AIAssistantConfiguration(bool aiAssistantEnabled, IEnumerable<ConsumableConfig> aiConsumableConfigs)
		{
			AIAssistantEnabled = aiAssistantEnabled;
			AIConsumableConfigs = aiConsumableConfigs;
		}

		public bool AIAssistantEnabled { get; }
		public IEnumerable<ConsumableConfig> AIConsumableConfigs { get; }

		/// <summary>
		/// Of the two consumables in each non-empty preset, only the second is marked both selected
		/// and highlighted; DefaultPdfExtra below passes an empty list rather than null.
		/// </summary>
		public static AIAssistantConfiguration DefaultUwp { get; } = new AIAssistantConfiguration(false,
			new List<ConsumableConfig>
			{
				new ConsumableConfig("com.quarefen.office.windows.universal.ai-consumables.4.99.notrial.oneoff",
					false, false),
				new ConsumableConfig(
					"com.quarefen.office.windows.universal.ai-consumables.49.99.notrial.oneoff", true, true)
			});

		public static AIAssistantConfiguration DefaultWpf { get; } = new AIAssistantConfiguration(false,
			new List<ConsumableConfig>
			{
				new ConsumableConfig("com.quarefen.office.windows.ai-consumables.4.99.notrial.oneoff", false, false),
				new ConsumableConfig("com.quarefen.office.windows.ai-consumables.49.99.notrial.oneoff", true, true)
			});

		public static AIAssistantConfiguration DefaultPdfExtra { get; } =
			new AIAssistantConfiguration(false, new List<ConsumableConfig>());
	}
}
