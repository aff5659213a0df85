namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System.Collections.Generic;

    /// <summary>
    /// Factory for reading Teams settings with or without Safe DesktopConfig.
    /// </summary>
    internal interface ITeatordaNoConfigContainerFactory
    {
        /// <summary>
        /// Builds one container over the Teams desktop config at path, falling back to
        /// defaultSettings; the flag selects the safe container variant.
        /// </summary>
        ISettingContainer GetTeatordaNoConfigContainerFactory(
            IReadOnlyDictionary<Setting, SettingItem> defaultSettings,
            string path,
            bool useSafeDesktopConfigContainer);
    }
}
