/*
 * Copies the enabled flag, frequency and view cap from the JSON model into a new
 * StartupLoginConfiguration, unchanged and unchecked.
 */
using System;

namespace OfficeSuite.TagManager.StartupLogin
{
    public class JsonToStartupLoginConfigConverter
    {
        public StartupLoginConfiguration Convert(StartupLoginJsonConfiguration config)
        {
            return new StartupLoginConfiguration(
                isEnabled: config.IsEnabled,
                frequency: config.Frequency,
                maxViews: config.MaxViews);
        }
    }
}
