/*
 * Reads and records the time of the last tag manager check through the shared AutoUpdate
 * configuration settings.
 */
using AutoUpdate.AutoUpdateStorage;
using AutoUpdate.AutoUpdateStorage.Settings;
using QuareFen.Configuration;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using System;
using System.ComponentModel;

namespace AutoUpdate.TagManager
{
    public class TagManagerSettingsStorage : ITagManagerSettingsStorage
    {
        public DateTime GetLastCheckTime()
        {
            return AutoUpdateConfiguration.Settings.ReadOnly.TagManagerSettings.TagManagerLastCheckTime;
        }

        public void SetLastCheckTime()
        {
            // Writes go through Open with a callback that stamps the current UTC time, while reads
            // use the ReadOnly view.
            AutoUpdateConfiguration.Settings.Open(settings =>
            {
                settings.TagManagerSettings.TagManagerLastCheckTime = DateTime.UtcNow;
            });
        }
    }
}
