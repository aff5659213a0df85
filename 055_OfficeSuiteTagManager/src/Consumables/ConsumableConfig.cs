/*
 * Immutable record of one consumable's in-app identifier plus its selected and highlighted flags,
 * all fixed at construction.
 */
namespace OfficeSuite.TagManager.Consumables
{
	public class ConsumableConfig
	{
		public ConsumableConfig(string inApp, bool isSelected, bool isHighlighted)
		{
			InApp = inApp;
			IsSelected = isSelected;
			IsHighlighted = isHighlighted;
		}

		public string InApp { get; }

		public bool IsSelected { get; }

		public bool IsHighlighted { get; }
	}
}
