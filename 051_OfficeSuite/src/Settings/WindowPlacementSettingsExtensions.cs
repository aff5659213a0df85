/*
 * Reads and writes one JSON string per window name, keyed by that name under the fixed
 * "WindowsPlacement" category; both methods reject a null repository before building the Key.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.LocalStorage;
using System;

namespace OfficeSuite.Settings;

public static class WindowPlacementSettingsExtensions
{
    /// <summary>
    /// The category text differs from the class name; changing it would leave placements stored
    /// under the old category unreachable.
    /// </summary>
    private const string WindowPlacementCategory = "WindowsPlacement";
    
    public static bool TryReadWindowPlacement(this ISettingsRepository settingsRepository, string windowName, out string? jsonData)
    {
        if (settingsRepository == null)
            throw new ArgumentNullException(nameof(settingsRepository));

        return settingsRepository.TryLoadValue(new Key(windowName, WindowPlacementCategory), out jsonData);
    }

    public static void WriteWindowPlacement(this ISettingsRepository settingsRepository, string windowName, string jsonData)
    {
        if (settingsRepository == null)
            throw new ArgumentNullException(nameof(settingsRepository));

        settingsRepository.StoreValue(new Key(windowName, WindowPlacementCategory), jsonData);
    }
}
