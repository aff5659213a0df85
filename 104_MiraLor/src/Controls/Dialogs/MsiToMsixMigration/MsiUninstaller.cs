/*
 * Finds a bundle in the 32-bit Uninstall registry view and runs its uninstall command. The lookup
 * first opens a named subkey, then falls back to scanning every subkey under Uninstall. A subkey
 * matches when the first entry of its BundleUpgradeCode equals the upgrade code, ignoring case,
 * and it has an UninstallString; the result comes back as a BundleInfo. UninstallBundle hands that
 * string to cmd.exe in a hidden window and returns the started process, or null if the process
 * could not start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using Microsoft.Win32;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    public class MsiUninstaller
    {
        private const string UninstallStringRegistryName = "UninstallString";

        private readonly ILogger logger;

        public MsiUninstaller(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The command is appended after /C without quoting, so cmd.exe parses it as a full command
        /// line and exits when that command ends.
        /// </summary>
        public Process UninstallBundle(string command)
        {
            // CreateNoWindow takes effect only when UseShellExecute is false, which keeps the
            // console hidden.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = $"/C {command}",
                UseShellExecute = false,
                CreateNoWindow = true
            };

            try
            {
                logger.LogInfo("Uninstall started.");
                logger.LogInfo("Please wait...");
                // Starts the process and returns it without waiting; a caller that must know when
                // the uninstall ends waits on it. Only a failure to start is logged.
                return Process.Start(startInfo);
            }
            catch( Exception ex)
            {
                // A start failure is logged and turned into null, so a caller must check for null
                // before waiting on the process.
                logger.LogError($"An error occurred while uninstalling the WIX bundle: {ex.Message}");
                return null;
            }         
        }

        /// <summary>
        /// Runs the same lookup on a thread-pool thread; any exception is logged and reported as
        /// not installed, instead of faulting the task.
        /// </summary>
        public Task<BundleInfo> IsBundleInstalledAsync(string upgradeCode, string registryUpgradeCode)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Task with 32 bit registry check (WOW6432Node).
                    return IsBundleInstalledCore(upgradeCode, registryUpgradeCode);
                }
                catch (Exception ex)
                {
                    logger.LogError($"An error occurred while checking the 32 bit registry: {ex.Message}");
                }

                // Reached only after an exception, because a successful lookup returns from inside
                // the try.
                logger.LogInfo($"{upgradeCode} is not found.");
                return new BundleInfo(false, string.Empty);
            });
        }

        /// <summary>
        /// Synchronous variant; unlike the async one, it catches no exception from the registry
        /// scan or from opening the base key.
        /// </summary>
        public BundleInfo IsBundleInstalled(string upgradeCode, string registryUpgradeCode)
        {
            return IsBundleInstalledCore(upgradeCode, registryUpgradeCode);
        }

        /// <summary>
        /// A missing Uninstall key yields not installed, because the helper treats a null key as no
        /// match.
        /// </summary>
        private BundleInfo IsBundleInstalledCore(string upgradeCode, string registryUpgradeCode)
        {
            string uninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // Access the registry with 32 bit (WOW6432Node).
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var uninstallKey = localMachine.OpenSubKey(uninstallPath))
            {
                if (GetUninstallCommandIfPresent(upgradeCode, registryUpgradeCode, uninstallKey, out string uninstallCommand))
                {
                    return new BundleInfo(true, uninstallCommand);
                }
            }

            return new BundleInfo(false, string.Empty);
        }

        /// <summary>
        /// The caller-supplied subkey name is opened directly first. If that subkey is missing,
        /// fails to open or does not match, every subkey is scanned in enumeration order and the
        /// first match wins.
        /// </summary>
        private bool GetUninstallCommandIfPresent(string upgradeCode, string uninstallBundleRegistryKey, RegistryKey uninstallKey, out string uninstallCommand)
        {
            if (uninstallKey != null)
            {

                try
                {
                    using (var bundleKey = uninstallKey.OpenSubKey(uninstallBundleRegistryKey))
                    {
                        if (ExtractUninstallBundleCommand(upgradeCode, bundleKey, out uninstallCommand))
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                    // Only exceptions land here; a subkey that simply does not exist opens as null
                    // and falls through to the scan without this log.
                    logger.LogError($"{uninstallBundleRegistryKey} not presented. Search for a registry containing the bundle's upgrade code.");
                }

                //we have to look into all the registries

                foreach (var registryName in uninstallKey.GetSubKeyNames())
                {
                    logger.LogInfo($"{registryName}");
                    using (var registryKey = uninstallKey.OpenSubKey(registryName))
                    {
                        if (ExtractUninstallBundleCommand(upgradeCode, registryKey, out uninstallCommand))
                        {
                            return true;
                        }
                    }
                }
            }

            uninstallCommand = string.Empty;
            return false;
        }

        /// <summary>
        /// A subkey matches only when BundleUpgradeCode is a multi-string value whose first element
        /// equals upgradeCode, ignoring case, and UninstallString is a string value. For example, a
        /// single-string BundleUpgradeCode fails the string[] cast and is skipped.
        /// </summary>
        private bool ExtractUninstallBundleCommand(string upgradeCode, RegistryKey productKey, out string uninstallCommand)
        {
            if (productKey != null)
            {
                var upgradeCodes = productKey.GetValue("BundleUpgradeCode") as string[];
                if (upgradeCodes != null && upgradeCodes.Any())
                {
                    // Only the first element is compared; any later upgrade codes are ignored.
                    var first = upgradeCodes.First();
                    if (string.Equals(first, upgradeCode, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.LogInfo($"{first} is found.");
                        // A matching bundle without a string UninstallString returns false, so the
                        // scan moves on to the next subkey.
                        var uninstallPropertyValue = productKey.GetValue(UninstallStringRegistryName) as string;
                        if (uninstallPropertyValue != null)
                        {
                            uninstallCommand = uninstallPropertyValue;
                            return true;
                        }
                    }
                }
            }

            uninstallCommand = string.Empty;
            return false;
        }
    }
}
