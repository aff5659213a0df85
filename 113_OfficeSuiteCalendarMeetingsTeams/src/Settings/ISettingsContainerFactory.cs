namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Meetings.Teams.Discovery;

    /// <summary>
    /// Settings container interface
    /// </summary>
    internal interface ISettingsContainerFactory
    {
        /// <summary>
        /// Rreturns list for setting containers
        /// </summary>
        /// <param name="teamsFlavor">Teams flavor<see cref="TeamsFlavor"/></param>
        /// <param name="defaultSettings">Default Settings</param>
        /// <param name="useSafeDesktopConfigContainer">Whether to use the safe DesktopConfig container</param>
        /// <returns>Setting container list</returns>
        IList<ISettingContainer> GetSettingsContainer(
            TeamsFlavor teamsFlavor,
            IReadOnlyDictionary<Setting, SettingItem> defaultSettings,
            bool useSafeDesktopConfigContainer); 
    }
}
