/*
 * Builds a GoPremiumConfiguration from the JSON model field by field. FrequencyVariable becomes
 * frequencyPeriodInMinutes and ViewsVariable becomes maxViews.
 */
namespace OfficeSuite.TagManager.GoPremium
{
    public class JsonConfigToGoPremiumConfigurationConverter
    {
        public GoPremiumConfiguration Convert(GoPremiumJsonConfig config)
        {
            return new GoPremiumConfiguration(
                displayDialog: config.DisplayDialogVariable,
                frequencyPeriodInMinutes: config.FrequencyVariable,
                maxViews: config.ViewsVariable);
        }
    }
}
