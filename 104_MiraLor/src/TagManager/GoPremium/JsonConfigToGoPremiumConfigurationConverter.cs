using System;

namespace MiraLor.TagManager.GoPremium
{
    public class JsonConfigToGoPremiumConfigurationConverter
    {
        /// <summary>
        /// Copies values one-to-one without range checks, so zero or negative numbers pass through.
        /// </summary>
        public GoPremiumConfiguration Convert(GoPremiumJsonConfig config)
        {
            return new GoPremiumConfiguration
            {
                DisplayDialog = config.DisplayDialogVariable,
                FrequencyPeriodInMinutes = config.FrequencyVariable,
                MaxViews = config.ViewsVariable
            };
        }
    }
}
