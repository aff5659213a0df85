/*
 * Treats a package as a development build when its name ends with ".Dev"; a null name counts as
 * not dev.
 */
using Windows.ApplicationModel;

namespace QuareFen.Windows.Extensions
{
	public static class PackageIdExtensions
	{
		public static bool IsDevPackage(this PackageId packageId) 
			=> packageId.Name?.EndsWith(".Dev") ?? false;

		public static bool IsDevPackage(this MSPackageId packageId) 
			=> packageId.Name?.EndsWith(".Dev") ?? false;
	}
}
