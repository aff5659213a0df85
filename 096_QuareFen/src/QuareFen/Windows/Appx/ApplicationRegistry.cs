/*
 * Reads, writes and deletes three string values (ShortcutPath, AliasPath, ShortcutFilePath) under
 * one app's subkey of a parent registry key. No handle is held between calls: every property
 * access and method asks the parent for the AppId subkey and disposes it through using. Reads ask
 * without write access and give null when the subkey cannot be opened. Writes and value deletes
 * ask for write access and open or create the subkey first. DeleteIfEmpty only opens an existing
 * subkey, so it can follow the value deletes to remove a subkey left with nothing in it.
 */
using System;

namespace QuareFen.Windows.Appx;

public class ApplicationRegistry
{
    /// <summary>
    /// Parent key under which each app has a subkey named by AppId; it is asked again for that
    /// subkey on every access.
    /// </summary>
    private readonly IMsRegistryKeyInfo parentKeyInfo;
    /// <summary>
    /// Each name is shared by one property's getter and setter and its delete method, so all three
    /// reach the same registry value.
    /// </summary>
    private static readonly string ShortcutPathValueName = "ShortcutPath";
    private static readonly string AliasPathValueName = "AliasPath";
    private static readonly string ShortcutFilePathValueName = "ShortcutFilePath";

    public string AppId { get; }

    public ApplicationRegistry(IMsRegistryKeyInfo parentKeyInfo, string appId)
    {
        // AppId is the subkey name on every later call, so a blank one is rejected here instead of
        // at first use.
        if (string.IsNullOrWhiteSpace(appId))
        {
            throw new ArgumentException($"'{nameof(appId)}' cannot be null or whitespace.", nameof(appId));
        }

        this.parentKeyInfo = parentKeyInfo;
        AppId = appId;
    }

    /// <summary>
    /// Deletes the ShortcutPath value from this application's subkey.
    /// </summary>
    public void DeleteShortcutPathValue()
    {
        // The existence check means DeleteValue is only called for a value that is present.
        using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
        if (appSubKey.OpenOrCreate() && appSubKey.DoesValueExist(ShortcutPathValueName))
        {
            appSubKey.DeleteValue(ShortcutPathValueName);
        }
    }

    /// <summary>
    /// Deletes the AliasPath value from this application's subkey.
    /// </summary>
    public void DeleteAliasPathValue()
    {
        using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
        if (appSubKey.OpenOrCreate() && appSubKey.DoesValueExist(AliasPathValueName))
        {
            appSubKey.DeleteValue(AliasPathValueName);
        }
    }

    /// <summary>
    /// Deletes the ShortcutFilePath value from this application's subkey.
    /// </summary>
    public void DeleteShortcutFilePathValue()
    {
        using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
        if (appSubKey.OpenOrCreate() && appSubKey.DoesValueExist(ShortcutFilePathValueName))
        {
            appSubKey.DeleteValue(ShortcutFilePathValueName);
        }
    }

    /// <summary>
    /// Checks if the application's subkey is empty after deleting all values and subkeys, and deletes it if so.
    /// </summary>
    public void DeleteIfEmpty()
    {
        using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
        // Open rather than OpenOrCreate, so a missing subkey stays missing instead of being
        // created just to be tested and removed.
        if (appSubKey.Open())
        {
            appSubKey.DeleteIfEmpty();
        }
    }

    public string? ShortcutPath
    {
        get
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, false);
            // A missing subkey yields null without creating anything; otherwise the result is
            // whatever GetValue<string> returns for this value name.
            return appSubKey.Open() ? appSubKey.GetValue<string>(ShortcutPathValueName) : null;
        }
        set
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
            // If the subkey can be neither opened nor created, the value is not written and no
            // error is raised.
            if (appSubKey.OpenOrCreate())
            {
                appSubKey.SetValue(ShortcutPathValueName, value);
            }
        }
    }

    public string? AliasPath
    {
        get
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, false);
            return appSubKey.Open() ? appSubKey.GetValue<string>(AliasPathValueName) : null;
        }
        set
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
            if (appSubKey.OpenOrCreate())
            {
                appSubKey.SetValue(AliasPathValueName, value);
            }
        }
    }

    public string? ShortcutFilePath
    {
        get
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, false);
            return appSubKey.Open() ? appSubKey.GetValue<string>(ShortcutFilePathValueName) : null;
        }
        set
        {
            using var appSubKey = parentKeyInfo.GetSubKey(AppId, true);
            if (appSubKey.OpenOrCreate())
            {
                appSubKey.SetValue(ShortcutFilePathValueName, value);
            }
        }
    }
}
