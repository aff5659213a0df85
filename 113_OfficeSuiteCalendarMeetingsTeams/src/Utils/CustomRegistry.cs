/*
 * Gives access to the current user's registry hive in the default view, wrapped in
 * CustomRegistryKey; each read of CurrentUser opens a new base key.
 */
using Microsoft.Win32;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils;

public class CustomRegistry : IRegistry
{
    public IRegistryKey CurrentUser
    {
        get => new CustomRegistryKey(
            RegistryKey.OpenBaseKey(
                RegistryHive.CurrentUser,
                RegistryView.Default));
    }
}
