/*
 * Extension methods on ISettingsRepository that load and save a window's placement string under a
 * key made from the window name and one fixed category, so a write and a later read with the same
 * name use the same entry.
 */
namespace OfficeSuite.Settings
{
    using System;

    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.LocalStorage;

    public static class WindowPlacementSettings
    {
        /// <summary>
        /// Both methods use this category, so changing it stops reads from finding placements saved
        /// under the old value.
        /// </summary>
        private const string WindowPlacementCategory = "WindowsPlacement";

        public static bool TryReadWindowsPlacement(this ISettingsRepository settingsRepository, string windowName, out string xmlData)
        {
            // Extension methods can be called on a null receiver, so this explicit check is
            // needed.
            if (settingsRepository == null)
            {
                throw new ArgumentNullException(nameof(settingsRepository));
            }

            return settingsRepository.TryLoadValue(new Key(windowName, WindowPlacementCategory), out xmlData);
        }

        public static void WriteWindowsPlacement(this ISettingsRepository settingsRepository, string windowName, string xmlData)
        {
            if (settingsRepository == null)
            {
                throw new ArgumentNullException(nameof(settingsRepository));
            }

            settingsRepository.StoreValue(new Key(windowName, WindowPlacementCategory), xmlData);
        }
    }
}
