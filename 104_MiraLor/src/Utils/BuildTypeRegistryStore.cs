/*
 * Reads the BuildType value under the current user's registry key, trying the 64-bit view first
 * and then the 32-bit view.
 */
using Microsoft.Win32;
using QuareFen.Core;

namespace MiraLor.Utils
{
    public class BuildTypeRegistryStore
    {
        private const string BuildTypeRegistryName = "BuildType";
        private const string RegistryPath = @"Software\Quarefen\OfficeSuite";

        /// <summary>
        /// Returns true with buildType from the first view whose read succeeds. It returns false
        /// only when both reads fail, and buildType then holds whatever the second read left.
        /// </summary>
        public bool TryReadBuildType(out string buildType)
        {
            // read for 64-bit registry
            if (!RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, RegistryPath, BuildTypeRegistryName,
                    out buildType, RegistryView.Registry64))

                // read for 32-bit registry
                if (!RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, RegistryPath, BuildTypeRegistryName,
                        out buildType, RegistryView.Registry32))
                    return false;

            return true;
        }
    }
}
