/*
 * Read-only on/off flag and consumable list for the Torlatix consumables feature, with three
 * shared presets created once per type.
 */
using System.Collections.Generic;
using OfficeSuite.TagManager.Consumables;

namespace OfficeSuite.TagManager.TorlatixConsumables
{
	public class TorlatixConsumablesConfiguration
	{
		public TorlatixConsumablesConfiguration(bool isEnabled, IEnumerable<ConsumableConfig> consumables)
		{
			this.IsEnabled = isEnabled;
			this.Consumables = consumables;
		}

		public bool IsEnabled { get; }

		public IEnumerable<ConsumableConfig> Consumables { get; }

		/// <summary>
		/// Both this preset and Default are enabled and list two consumables, with only the second
		/// marked selected and highlighted; their identifiers differ only by the universal segment.
		/// </summary>
		public static TorlatixConsumablesConfiguration DefaultMicrosoftStore { get; } = new TorlatixConsumablesConfiguration(
			true,
			new List<ConsumableConfig>
			{
				new ConsumableConfig(
					"com.quarefen.office.windows.universal.convert-consumables.4.99.notrial.oneoff", false,
					false),
				new ConsumableConfig(
					"com.quarefen.office.windows.universal.convert-consumables.29.99.notrial.oneoff", true, true)
			});

		public static TorlatixConsumablesConfiguration Default { get; } = new TorlatixConsumablesConfiguration(
			true,
			new List<ConsumableConfig>
			{
				new ConsumableConfig("com.quarefen.office.windows.convert-consumables.4.99.notrial.oneoff", false,
					false),
				new ConsumableConfig("com.quarefen.office.windows.convert-consumables.29.99.notrial.oneoff", true,
					true)
			});

		/// <summary>
		/// DefaultPdfExtra is disabled and holds an empty array, so enumerating its Consumables
		/// yields no items rather than null.
		/// </summary>
		public static TorlatixConsumablesConfiguration DefaultPdfExtra { get; } =
			new TorlatixConsumablesConfiguration(false, new ConsumableConfig[0]);
	}
}
