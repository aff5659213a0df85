/*
 * Reads the disk client's root folder path from the current user's registry, trying the 64-bit
 * registry view first and falling back to the 32-bit view.
 */
using Microsoft.Win32;
using QuareFen.Core;

namespace MiraLor.Controls.FileMenuWindow.Common
{
    public class YandexDiskRegistryStore
    {
        private const string currentUserSubKey = @"SOFTWARE\Yandex\Yandex.Disk.2";

        private const string yandexDiskRootLocationRegistryName = "RootFolder";

        public bool TryReadYandexDiskRootLocation(out string yandexDiskRootLocation)
        {
            bool ret = true;

            if (!RegistryStore.TryReadRegistry(
                RegistryHive.CurrentUser,
                currentUserSubKey,
                yandexDiskRootLocationRegistryName,
                out yandexDiskRootLocation,
                RegistryView.Registry64))
            {
                // Reached only when the 64-bit read fails; the out value then comes from this
                // second call, and ret turns false only if both views fail.
                if (!RegistryStore.TryReadRegistry(
                RegistryHive.CurrentUser,
                currentUserSubKey,
                yandexDiskRootLocationRegistryName,
                out yandexDiskRootLocation,
                RegistryView.Registry32))
                {
                    ret = false;
                }
            }

            return ret;
        }
    }
}
