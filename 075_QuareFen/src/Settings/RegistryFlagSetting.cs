using Microsoft.Win32;
using System;

namespace QuareFen.Settings;

/// <summary>
/// A bool setting stored as a DWORD under <c>&lt;Product registry&gt;\&lt;subkey&gt;\&lt;value&gt;</c>.
/// </summary>
public class RegistryFlagSetting
{
    private readonly string settingsRegistryPath;
    private readonly string valueName;
    private readonly bool defaultWhenMissing;

    /// <param name="productRegistryPath">Product registry root, for example <c>Software\CompleteOffice</c>.</param>
    /// <param name="valueName">Value name under the <c>Settings</c> subkey.</param>
    /// <param name="defaultWhenMissing">Returned while the value is missing or unreadable.</param>
    public RegistryFlagSetting(string productRegistryPath, string valueName, bool defaultWhenMissing)
        : this(productRegistryPath, "Settings", valueName, defaultWhenMissing)
    {
    }

    /// <param name="productRegistryPath">Product registry root, for example <c>Software\CompleteOffice</c>.</param>
    /// <param name="subkeyName">Subkey under the product registry root.</param>
    /// <param name="valueName">Value name under <paramref name="subkeyName"/>.</param>
    /// <param name="defaultWhenMissing">Returned while the value is missing or unreadable.</param>
    public RegistryFlagSetting(string productRegistryPath, string subkeyName, string valueName, bool defaultWhenMissing)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(productRegistryPath);
        ArgumentException.ThrowIfNullOrWhiteSpace(subkeyName);
        ArgumentException.ThrowIfNullOrWhiteSpace(valueName);

        // Relative path under HKEY_CURRENT_USER, for example Software\CompleteOffice plus
        // DockedModulesRollout gives Software\CompleteOffice\DockedModulesRollout.
        settingsRegistryPath = productRegistryPath + @"\" + subkeyName;
        this.valueName = valueName;
        this.defaultWhenMissing = defaultWhenMissing;
    }

    /// <summary>
    /// Stored value, otherwise the constructor default.
    /// </summary>
    public bool IsEnabled => TryReadStored(out bool stored) ? stored : defaultWhenMissing;

    /// <summary>
    /// Whether an integer DWORD is present under the setting key.
    /// </summary>
    public bool HasStoredValue => TryReadStored(out _);

    /// <summary>
    /// Raw registry read: a numeric DWORD only, treated as bool (non-zero is true). Anything else reads as unset.
    /// </summary>
    private bool TryReadStored(out bool stored)
    {
        stored = false;
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(settingsRegistryPath, writable: false);
            int dword;
            // Only a value read back as int counts; a string "1", a QWORD or a missing key all
            // read as unset, so HasStoredValue is false and IsEnabled yields the default.
            if (key?.GetValue(valueName) is int dwordValue)
            {
                dword = dwordValue;
            }
            else
            {
                return false;
            }

            // Any non-zero DWORD reads as true, for example 2 or -1, though this class itself only
            // writes 0 or 1.
            stored = dword != 0;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Writes the value as 0 or 1. Returns <see langword="false"/> when the key cannot be written.
    /// </summary>
    public bool TrySetEnabled(bool enabled)
    {
        try
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(settingsRegistryPath)!;
            key.SetValue(valueName, enabled ? 1 : 0, RegistryValueKind.DWord);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
