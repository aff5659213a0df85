/*
 * Writes install configuration data to a per-user registry key under HKEY_CURRENT_USER, one named
 * value per field, and coordinates writers through a named mutex. The constructor fixes the target
 * path once. Store waits up to mutexWaitTimeout for the mutex, opens or creates the key, writes
 * every field, and releases the mutex only if it was obtained. Exceptions from any of these steps
 * are logged, not rethrown.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;

namespace QuareFen.Configuration.Installer;

public class WindowsRegistryInstallConfigurationDataStore : IInstallConfigurationNonTransientDataStore
{
    private const int mutexWaitTimeout = 5000; // 5 seconds. Used to avoid deadlocks in case of failure to release the mutex.
    /// <summary>
    /// The Local\ prefix places the mutex in the session namespace, so only processes in the same
    /// logon session share it.
    /// </summary>
    private readonly string mutexName = @"Local\WindowsRegistryInstallConfigurationMutex";
    private readonly ILogger logger;
    private readonly string registryKeyPath;

    public WindowsRegistryInstallConfigurationDataStore(ILogger logger, string registryKeyPath)
    {
        this.logger = logger;
        // Values go under an InstallationData subkey, so a path of A\B becomes
        // A\B\InstallationData.
        this.registryKeyPath = registryKeyPath + @"\InstallationData";
    }

    public void Store(InstallConfigurationData msAppConfigurationData)
    {
        try
        {
            // The mutex is created unowned. Its handle is disposed at the end of the outer try,
            // after the inner finally has released ownership.
            using var mutex = new Mutex(false, mutexName, out bool createdNew);

            bool lockTaken;

            try
            {
                // On timeout WaitOne returns false. The registry writes below still run, and the
                // finally skips ReleaseMutex, because releasing an unowned mutex throws.
                lockTaken = mutex.WaitOne(mutexWaitTimeout);
            }
            catch (AbandonedMutexException ame)
            {
                // When this exception is thrown, the waiting thread still gains ownership, so the
                // lock counts as taken and must be released.
                lockTaken = true;
                logger.LogWarn("Mutex was abandoned by another process or thread.", ame);
            }

            try
            {
                // OpenSubKey returns null when the key is absent; CreateSubKey then creates it.
                using var key = Registry.CurrentUser.OpenSubKey(registryKeyPath, true) ?? Registry.CurrentUser.CreateSubKey(registryKeyPath);

                // The finally still runs on this early return, so a held mutex is released.
                if (key is null)
                {
                    logger.LogError($"Failed to create or open registry key: {registryKeyPath}");
                    return;
                }

                // Version, IsAutoGenerated, EulaVersion and UpdateChannel are written as DWORDs.
                // Other fields are strings, and null is written as an empty string, so every value
                // name exists after a complete store.
                key.SetValue(ConfigurationRegistryData.VersionKey, msAppConfigurationData.Version, RegistryValueKind.DWord);
                key.SetValue(ConfigurationRegistryData.ReferrerKey, msAppConfigurationData.Referrer ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.ExchangeCodeKey, msAppConfigurationData.ExchangeCode ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.AccountIdKey, msAppConfigurationData.AccountId ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.ActivationKey, msAppConfigurationData.ActivationKey ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.AnalyticsIdKey, msAppConfigurationData.AnalyticsId ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.FbpKey, msAppConfigurationData.Fbp ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.FbcKey, msAppConfigurationData.Fbc ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.UccKey, msAppConfigurationData.Ucc ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.AwcKey, msAppConfigurationData.Awc ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.PermileKey, msAppConfigurationData.Permile ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.CountryCodeKey, msAppConfigurationData.CountryCode ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.MediaSourceKey, msAppConfigurationData.MediaSource ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.MediumKey, msAppConfigurationData.Medium ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.CampaignKey, msAppConfigurationData.Campaign ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.InstallerIdKey, msAppConfigurationData.InstallerId ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.IsAutoGeneratedKey, msAppConfigurationData.IsAutoGenerated, RegistryValueKind.DWord);
                // Lists are joined with commas, for example [A, B] becomes "A,B". A null list
                // becomes an empty string.
                key.SetValue(ConfigurationRegistryData.ProductsKey, string.Join(",", msAppConfigurationData.Products ?? []), RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.OptionalModulesKey, string.Join(",", msAppConfigurationData.OptionalModules ?? []), RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.DownloadWebSiteKey, msAppConfigurationData.DownloadWebSite ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.DownloadPagePathKey, msAppConfigurationData.DownloadPagePath ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.InstallationSourceKey, msAppConfigurationData.InstallationSource ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.PartnerKey, msAppConfigurationData.Partner ?? string.Empty, RegistryValueKind.String);
                key.SetValue(ConfigurationRegistryData.EulaVersionAcceptedKey, msAppConfigurationData.EulaVersion, RegistryValueKind.DWord);
                key.SetValue(ConfigurationRegistryData.UpdateChannelKey, msAppConfigurationData.UpdateChannel, RegistryValueKind.DWord);
            }
            finally
            {
                if (lockTaken)
                {
                    mutex.ReleaseMutex();
                }
            }
        }
        catch (System.Exception ex)
        {
            // Failures in mutex creation, waiting or registry access end here, and Store then
            // returns normally.
            logger.LogError("Failed to store installation configuration data in the registry.", ex);
        }
    }
}
