using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels
{
    /// <summary>
    /// Finds the local folders of the cloud-drive clients installed for this user. Each method
    /// returns null when its client's folder is not found; the options then stay hidden.
    /// </summary>
    public static class CloudDrivesManager
    {
        private static readonly string UserProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>The client writes its folders to info.json ("personal" or "business" → "path").</summary>
        public static string GetDropboxDirectory()
        {
            foreach (var folder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
            {
                string info = Path.Combine(Environment.GetFolderPath(folder), "Dropbox", "info.json");
                if (File.Exists(info))
                {
                    Match match = Regex.Match(File.ReadAllText(info), "\"path\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
                    if (match.Success)
                    {
                        return Regex.Unescape(match.Groups[1].Value);
                    }
                }
            }

            return ExistingOrNull(Path.Combine(UserProfile, "Dropbox"));
        }

        /// <summary>The client mounts a drive holding "My Drive"; older clients keep a folder in the profile.</summary>
        public static string GetGoogleDriveDirectory()
        {
            string mounted = DriveInfo.GetDrives()
                .Where(d => d.IsReady)
                .Select(d => Path.Combine(d.RootDirectory.FullName, "My Drive"))
                .FirstOrDefault(Directory.Exists);
            return mounted ?? ExistingOrNull(Path.Combine(UserProfile, "Google Drive"));
        }

        public static string GetBoxDriveDirectory() => ExistingOrNull(Path.Combine(UserProfile, "Box"));

        /// <summary>The client sets the OneDrive variable to its folder.</summary>
        public static string GetOneDriveDirectory() =>
            ExistingOrNull(Environment.GetEnvironmentVariable("OneDrive") ?? Path.Combine(UserProfile, "OneDrive"));

        public static string GetYandexDiskDirectory() =>
            new YandexDiskRegistryStore().TryReadYandexDiskRootLocation(out string root) ? ExistingOrNull(root) : null;

        /// <summary>The root of the first network drive whose label names MyWorkDrive.</summary>
        public static string GetMyWorkDriveLetter() =>
            DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Network && d.IsReady
                    && d.VolumeLabel.IndexOf("MyWorkDrive", StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(d => d.RootDirectory.FullName)
                .FirstOrDefault();

        /// <summary>Whether the drive's client syncs a folder, still on disk, for this account.</summary>
        public static bool IsTelreZoConfigured(string account, ITelreZoLocations telreZoLocations)
        {
            TelreZoInfo telreZoInfo = telreZoLocations.GetTelreZoDirectory();
            return telreZoInfo != null && string.Equals(telreZoInfo.AccountId, account, StringComparison.OrdinalIgnoreCase)
                && Directory.Exists(telreZoInfo.SyncPath);
        }

        private static string ExistingOrNull(string path) => Directory.Exists(path) ? path : null;
    }
}
