using Microsoft.Win32;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Platform;
using QuareFen.Utils;
using QuareFen.Windows.Constants;
using System;

namespace QuareFen.Windows.Registries;

/// <summary>
/// Persists the user's preferred update channel in the registry under the product key of the
/// given deployment. For side-loaded builds the <c>InstallationData</c> sub-key is preferred,
/// with a legacy fallback to the product key that is migrated on read. <c>TryWrite</c> always
/// targets the channel key.
/// </summary>
public sealed class UpdateChannelRegistry
{
    private const string ChannelValueName = "UpdateChannel";
    private readonly string channelKeyPath;
    private readonly string legacyKeyPath;

    public UpdateChannelRegistry(DeploymentType deploymentType, string productName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(productName);

        string productRegistryPath = $@"{WindowsRegistryConstants.Software}\{MsRegistryKeyNameProvider.GetQuareFenRootKeyName(deploymentType)}\{productName}";

        // Only side-loading has a legacy location; an empty legacy path disables the fallback in
        // Read.
        if (deploymentType == DeploymentType.SideLoading)
        {
            channelKeyPath = productRegistryPath + @"\InstallationData";
            legacyKeyPath = productRegistryPath;
        }
        else
        {
            channelKeyPath = productRegistryPath;
            legacyKeyPath = string.Empty;
        }
    }

    public string KeyPath => channelKeyPath;

    public UpdateChannel Read()
    {
        if (TryReadFrom(channelKeyPath, out UpdateChannel channel))
        {
            return channel;
        }

        if (legacyKeyPath.Length > 0 && TryReadFrom(legacyKeyPath, out channel))
        {
            // Migrates the legacy value to the channel key; a failed write still returns the value
            // read.
            TryWrite(channel);
            return channel;
        }

        // Missing, non-DWORD or undefined values all fall back to Release.
        return UpdateChannel.Release;
    }

    public bool TryWrite(UpdateChannel updateChannel)
    {
        try
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(channelKeyPath, writable: true)!;
            key.SetValue(ChannelValueName, (int)updateChannel, RegistryValueKind.DWord);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static bool TryReadFrom(string keyPath, out UpdateChannel updateChannel)
    {
        updateChannel = UpdateChannel.Release;
        try
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(keyPath, writable: false);
            // Only a DWORD read as int that maps to a defined enum member is accepted.
            if (key?.GetValue(ChannelValueName) is not int value
                || !Enum.IsDefined(typeof(UpdateChannel), value))
            {
                return false;
            }

            updateChannel = (UpdateChannel)value;
            return true;
        }
        catch (Exception)
        {
            // Registry access can throw (access-denied, disposed handle, hive unload in edge cases).
            return false;
        }
    }
}
