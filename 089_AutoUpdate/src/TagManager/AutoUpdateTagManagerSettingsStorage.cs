/*
 * Keeps the tag manager's last check time as a UTC timestamp in the application settings
 * repository, reading and writing it through the new tag manager settings extensions.
 */
using System;
using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.TagManager;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GarnoVia.Fetch;

namespace AutoUpdate.TagManager
{
    public class AutoUpdateTagManagerSettingsStorage : ITagManagerSettingsStorage
    {
        private readonly IApplicationSettingsRepository applicationSettingsRepository;

        /// <summary>
        /// The parameterless form gets the repository from the global service locator, which must
        /// be set up before this runs.
        /// </summary>
        public AutoUpdateTagManagerSettingsStorage()
            : this(ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>())
        {
        }

        public AutoUpdateTagManagerSettingsStorage(IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
        }

        public DateTime GetLastCheckTime()
        {
            return INewTagManagerSettingsExtensions.Read<INewTagManagerSettings>((ISettingsRepository)applicationSettingsRepository).LastCheckTimeUtc;
        }

        public void SetLastCheckTime()
        {
            // Stores the current UTC time rather than a passed-in value, so each call stamps the
            // moment it runs.
            INewTagManagerSettingsExtensions.Write((ISettingsRepository)applicationSettingsRepository, (INewTagManagerSettings settings) => settings.LastCheckTimeUtc = DateTime.UtcNow);
        }
    }
}
