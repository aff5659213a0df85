/*
 * Represents the parent key that holds one subkey per package. Create makes it if it is missing,
 * and Packages lazily opens it read-only and yields a PackageRegistry for each subkey name, or
 * nothing when the key cannot be opened.
 */
namespace QuareFen.Windows.Appx
{
    public class PackagesRegistry
    {
        private readonly IMsRegistryKeyInfo parentKeyInfo;

        public PackagesRegistry(IMsRegistryKeyInfo parentKeyInfo)
        {
            this.parentKeyInfo = parentKeyInfo;
        }

        public void Create()
        {
            using (var packagesKey = new MsRegistryKey(parentKeyInfo.Name, true))
            {
                packagesKey.OpenOrCreate();
            }
        }

        public IEnumerable<PackageRegistry> Packages
        {
            get
            {
                using var packagesKey = new MsRegistryKey(parentKeyInfo.Name, false);
                if (!packagesKey.Open())
                {
                    yield break;
                }

                foreach (var packageFullName in packagesKey.GetSubKeyNames())
                {
                    // A subkey name with fewer than five underscore parts makes
                    // RegistryPackageInfo throw, which ends the enumeration.
                    yield return new PackageRegistry(packagesKey, packageFullName);
                }
            }
        }
    }
}
