/*
 * Exposes the last synchronization time and version as properties backed by the shared settings
 * repository, which is read or written on every access with no local copy.
 */
using MiraLor.TagManager;
using OfficeSuite.Settings;
using System;

namespace MiraLor.TagManager
{
    /// <summary>
    /// Wrapper for the TagManager Synchronization info.
    /// </summary>
    public class TagManagerSynchronizationInfo : ITagManagerSynchronizationInfo
    {
        #region Members

        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

        #endregion

        #region Construction

        public TagManagerSynchronizationInfo(ISharedSettingsRepository officeSuiteSettingsRepository)
        {
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        }

        #endregion

        #region ITagManagerSynchronizationInfo Properties

        public DateTime LastSynchronizationUtc
        {
            // Reads the settings afresh on each get, so repeated reads can differ if the
            // repository changes.
            get => officeSuiteSettingsRepository.Read<ITagManagerSettings>().LastSynchronizationUtc;
            // The setter passes a lambda that assigns only this property on the settings object it
            // receives.
            set => officeSuiteSettingsRepository.Write(settings => settings.LastSynchronizationUtc = value);
        }

        public long TagManagerVersion
        {
            get => officeSuiteSettingsRepository.Read<ITagManagerSettings>().TagManagerVersion;
            set => officeSuiteSettingsRepository.Write(settings => settings.TagManagerVersion = value);
        }

        #endregion
    }
}
