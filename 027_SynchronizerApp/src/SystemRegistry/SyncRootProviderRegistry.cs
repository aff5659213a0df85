/*
 * Registers the app as a Windows sync-root provider for the current Windows user under the
 * machine-wide SyncRootManager key, and removes those registrations, only on Windows 10 or later.
 * Registration writes a display name and the entry assembly's icon, and under UserSyncRoots it
 * writes the sync folder keyed by the user's SID. Writing under HKEY_LOCAL_MACHINE can fail
 * without sufficient rights, and RegisterAsSyncRootProvider lets that exception propagate.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

namespace SynchronizerApp.SystemRegistry
{
    public class SyncRootProviderRegistry : ISyncRootProviderRegister
    {
        private const string SyncRootManagerKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\SyncRootManager";

        private const string StorageProviderId = "TelreZo";
        private const string AccountId = "personal";

        private const string DisplayNameResourceRegistryName = "DisplayNameResource";
        private const string IconResourceRegistryName = "IconResource";
        private const string UserSyncRootKey = "UserSyncRoots";
        private const char SyncRootIdSeparator = '!';

        public void RegisterAsSyncRootProvider(string rootDirectory)
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                return;
            }

            string windowsUserSid = this.GetWindowsUserSID();
            string syncRootIdPath = this.BuildSyncRootIdKeyPath(windowsUserSid);

            // The key name is "TelreZo!<user SID>!personal", so each Windows user gets a separate
            // entry.
            using (RegistryKey syncRootHandlerkey = Registry.LocalMachine.CreateSubKey(syncRootIdPath, true))
            {
                syncRootHandlerkey.SetValue(DisplayNameResourceRegistryName, StorageProviderId);
                syncRootHandlerkey.SetValue(IconResourceRegistryName, this.GetIconResource());
                using (RegistryKey userSyncRootKey = syncRootHandlerkey.CreateSubKey(UserSyncRootKey, true))
                {
                    // The value name is the SID and its data is the folder path, so registering
                    // again for the same user overwrites the folder.
                    userSyncRootKey.SetValue(windowsUserSid, rootDirectory);
                }
            }
        }

        public void Unregister()
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                return;
            }

            // If the SyncRootManager key is missing, the null handle throws below and the catch
            // ends Unregister with nothing deleted.
            try
            {
                using (RegistryKey syncRootManagerHandle = Registry.LocalMachine.OpenSubKey(SyncRootManagerKeyPath, true))
                {
                    // Matches any subkey whose name contains TelreZo anywhere, so entries for
                    // every Windows user are deleted, not just the current user's.
                    var syncRootsForApp = syncRootManagerHandle.GetSubKeyNames().Where(subKey => subKey.Contains(StorageProviderId));
                    foreach (var syncRootForApp in syncRootsForApp)
                    {
                        syncRootManagerHandle.DeleteSubKeyTree(syncRootForApp);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string BuildSyncRootIdKeyPath(string userSID)
        {
            string providerId = $"{StorageProviderId}{SyncRootIdSeparator}{userSID}{SyncRootIdSeparator}{AccountId}";
            return $@"{SyncRootManagerKeyPath}\{providerId}";
        }

        private string GetWindowsUserSID()
        {
            // The SID string of the identity the process runs as.
            return WindowsIdentity.GetCurrent().User.ToString();
        }

        private string GetIconResource()
        {
            return $@"{Assembly.GetEntryAssembly().Location},0";
        }
    }
}
