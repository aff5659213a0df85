/*
 * Wraps one package's registry subkey, named by the package full name, under a parent key. Every
 * member opens a fresh subkey handle and disposes it before finishing, so no handle is held
 * between calls. Create and CreateApplicationRegistry make the key if it is missing. Applications
 * yields one entry per child subkey, or nothing when the key cannot be opened. DeleteIfEmpty
 * removes the key only if it opens and is empty, while Delete removes the whole tree.
 */
namespace QuareFen.Windows.Appx
{
	public class PackageRegistry
    {
        private readonly IMsRegistryKeyInfo parentKeyInfo;

        public RegistryPackageInfo PackageInfo { get; }

        public PackageRegistry(IMsRegistryKeyInfo parentKeyInfo, string packageFullName)
        {
            if (string.IsNullOrWhiteSpace(packageFullName))
            {
                // Only blank names are rejected here; RegistryPackageInfo then throws unless the
                // name splits into at least five underscore-separated parts.
                throw new ArgumentException($"'{nameof(packageFullName)}' cannot be null or whitespace.", nameof(packageFullName));
            }

            this.parentKeyInfo = parentKeyInfo;

            PackageInfo = new RegistryPackageInfo(packageFullName);
        }

        public void Create()
        {
            using (var packageKey = parentKeyInfo.GetSubKey(PackageInfo.FullName, writable: true))
            {
                packageKey.OpenOrCreate();
            }
        }

        public ApplicationRegistry CreateApplicationRegistry(string appId)
        {
            using (var packageKey = parentKeyInfo.GetSubKey(PackageInfo.FullName, writable: true))
            {
                packageKey.OpenOrCreate();

                return new ApplicationRegistry(packageKey, appId);
            }
        }

        public IEnumerable<ApplicationRegistry> Applications
        {
            get
            {
                // The getter is a lazy iterator: the read-only key opens when enumeration starts
                // and stays open until enumeration ends or the enumerator is disposed.
                using var packageKey = parentKeyInfo.GetSubKey(PackageInfo.FullName, writable: false);
                if (!packageKey.Open())
                {
                    yield break;
                }

                foreach (string appId in packageKey.GetSubKeyNames())
                {
                    yield return new ApplicationRegistry(packageKey, appId);
                }
            }
        }

        public void DeleteIfEmpty()
        {
            using (var packageKey = parentKeyInfo.GetSubKey(PackageInfo.FullName, writable: true))
            {
                // Opening first means a missing key is left alone instead of being created or
                // raising an error.
                if (packageKey.Open())
                {
                    packageKey.DeleteIfEmpty();
                }
            }
        }

        public void Delete()
        {
            using (var packageKey = parentKeyInfo.GetSubKey(PackageInfo.FullName, writable: true))
            {
                packageKey.DeleteSubKeyTree();
            }
        }
    }
}
