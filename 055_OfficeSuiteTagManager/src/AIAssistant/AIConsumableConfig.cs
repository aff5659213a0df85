/*
 * Carries a string and two flags, fixed once by the constructor because every property is
 * get-only.
 */
namespace OfficeSuite.TagManager.AIAssistant
{
    public class AIConsumableConfig
    {
        public AIConsumableConfig(string inApp, bool isSelected, bool isHighlighted)
        {
            // Stored as passed, null included.
            this.InApp = inApp;
            this.IsSelected = isSelected;
            this.IsHighlighted = isHighlighted;
        }

        public string InApp { get; }

        public bool IsSelected { get; }

        public bool IsHighlighted { get; }
    }
}
