/*
 * Adapts an MSPackage for desktop-shortcut handling, postponing both lookups until first read and
 * caching the results. The optional-package set holds the family names of dependencies flagged as
 * optional, so repeated family names collapse into one entry. Every read returns the same set
 * instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows.Appx
{
    public class DesktopShortcutPackageInfo : IDesktopShortcutPackageInfo
    {
        private readonly Lazy<string> installedLocationLazy;
        private readonly Lazy<HashSet<string>> optionalPackageFamilyNamesLazy;

        public DesktopShortcutPackageInfo(MSPackage msPackage)
        {
            this.installedLocationLazy = new Lazy<string>(() => msPackage.InstalledPath);
            this.optionalPackageFamilyNamesLazy = new(() => msPackage.Dependencies.Where(x => x.IsOptional).Select(x => x.Id.FamilyName).ToHashSet());
        }

        public string InstalledLocation => this.installedLocationLazy.Value;
        public HashSet<string> OptionalPackagesFamilyNames => this.optionalPackageFamilyNamesLazy.Value;
    }
}
