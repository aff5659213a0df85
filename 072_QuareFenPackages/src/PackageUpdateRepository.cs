/*
 * Keeps package update bookkeeping as string values under one per-user registry key: the last
 * known version, the staged update date and the first uninstall attempt date. Each public member
 * delegates to a small private helper that opens the key for that call only and disposes it
 * afterwards. Writes create the key when it is missing, while reads and clears do nothing when it
 * is absent.
 */
using Microsoft.Win32;
using QuareFen.Windows;
using QuareFen.Windows.Appx;
using System;

namespace QuareFen.Packages
{
    public class PackageUpdateRepository : IPackageUpdateRepository
    {
        const string LastKnownVersionValueName = "LastKnownVersion";
        const string StagedPackageUpdateDateTimeValueName = "StagedUpdateDateTime";
        const string UninstallAttemptPackageUpdateDateTimeValueName = "UninstallAttemptPackageUpdate";

        /// <summary>
        /// Subkey path under HKEY_CURRENT_USER, used by every read, write and clear.
        /// </summary>
        string quarefenRegistry;

        public PackageUpdateRepository()
        {
            // The path is computed once from the detected deployment type and kept for the
            // object's lifetime.
            quarefenRegistry = new DefaultMsRegistryKeyNameProvider(DeploymentTypeDetector.DeploymentType).GetBaseKeyPath();
        }


        /// <summary>
        /// Returns false and leaves the default value when the key is absent, the value is absent,
        /// or its text does not parse as a date.
        /// </summary>
        bool TryReadDateTime(out DateTimeOffset dateTimeOffset, string valueName)
        {
            dateTimeOffset = default;
            bool result = false;

            using (var key = Registry.CurrentUser.OpenSubKey(quarefenRegistry))
            {
                if (key != null)
                {
                    var value = key.GetValue(valueName);
                    if (value != null)
                        result = DateTimeOffset.TryParse(value.ToString(), out dateTimeOffset);
                }
            }

            return result;
        }

        void WriteDateTime(DateTimeOffset stagedDateTime, string valueName)
        {
            // CreateSubKey opens or creates the key, so the first write works even before any key
            // exists. The round-trip "o" format keeps the offset and full precision, so
            // TryReadDateTime gets back the same instant.
            using (var key = Registry.CurrentUser.CreateSubKey(quarefenRegistry))
                key?.SetValue(valueName, stagedDateTime.ToString("o"), RegistryValueKind.String);
        }


        /// <inheritdoc />
        public bool TryReadLastStagedVersionDate(out DateTimeOffset dateTimeOffset) =>
            TryReadDateTime(out dateTimeOffset, StagedPackageUpdateDateTimeValueName);
        
        /// <inheritdoc />
        public void WriteLastStagedVersionDate(DateTimeOffset stagedDateTime) =>
            WriteDateTime(stagedDateTime, StagedPackageUpdateDateTimeValueName);

        /// <inheritdoc />
        public void WriteFirstUninstallAttemptDate(DateTimeOffset lastUninstallAttemptDate) =>
            WriteDateTime(lastUninstallAttemptDate, UninstallAttemptPackageUpdateDateTimeValueName);
        
        /// <inheritdoc />
        public bool TryReadFirstUninstallAttemptDate(out DateTimeOffset lastUninstallAttemptDate) =>
            TryReadDateTime(out lastUninstallAttemptDate, UninstallAttemptPackageUpdateDateTimeValueName);


        /// <inheritdoc />
        public bool TryReadLastKnownVersion(out Version currentVersion)
        {
            currentVersion = default;
            bool result = false;

            using (var key = Registry.CurrentUser.OpenSubKey(quarefenRegistry))
            {
                if (key != null)
                {
                    var value = key.GetValue(LastKnownVersionValueName);
                    if (value != null)
                        result = Version.TryParse(value.ToString(), out currentVersion);
                }
            }
            return result;
        }

        /// <inheritdoc />
        public void WriteLastKnownVersion(Version version)
        {
            // version must not be null, because ToString is called on it. TryReadLastKnownVersion
            // parses that string back.
            using (var key = Registry.CurrentUser.CreateSubKey(quarefenRegistry))
                key?.SetValue(LastKnownVersionValueName, version.ToString(), RegistryValueKind.String);
        }
        void ClearValue(string valueName)
        {
            // Opened writable because DeleteValue needs write access. Checking the value first
            // avoids the exception DeleteValue throws for a missing name.
            using (var key = Registry.CurrentUser.OpenSubKey(quarefenRegistry, true))
            {
                if (key != null)
                {
                    var value = key.GetValue(valueName);
                    if (value != null)
                        key.DeleteValue(valueName);
                }
            }
        }

        /// <inheritdoc />
        public void ClearStagedPackageDate() =>
            ClearValue(StagedPackageUpdateDateTimeValueName);

        /// <inheritdoc />
        public void ClearFirstUninstallAttemptDate() =>
            ClearValue(UninstallAttemptPackageUpdateDateTimeValueName);
    }
}
