/*
 * Reads and creates per-package registry records of desktop shortcuts: all records, those of one
 * package family, the current package's record, previously stored shortcut infos for a package,
 * and a new record keyed by full package name.
 */
using System.Collections.Generic;

namespace QuareFen.Windows.Appx;

public interface IPackageDesktopShortcutsRegistry
{
    IEnumerable<PackageRegistry> GetPackageRegistries();
    
    IEnumerable<PackageRegistry> GetPackageRegistries(string packageFamilyName);
    
    PackageRegistry GetCurrentPackageRegistry(IRegistryPackageInfo registryPackageInfo);
    
    IEnumerable<RegistryShortcutInfo> GetPreviousShortcutInfos(IRegistryPackageInfo registryPackageInfo);
    
    PackageRegistry CreatePackageRegistry(string packageFullName);
}
