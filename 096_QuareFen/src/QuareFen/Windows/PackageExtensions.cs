/*
 * Narrows a package's dependencies to the optional ones, with one overload for the Windows Package
 * and one for the MSPackage wrapper, which reads its lazily cached Dependencies list. Both return
 * deferred queries that run only when enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows
{
    public static class PackageExtensions
    {
        public static IEnumerable<global::Windows.ApplicationModel.Package> GetOptionalPackages(this global::Windows.ApplicationModel.Package package)
        {
            return package.Dependencies.Where(a => a.IsOptional);
        }

        public static IEnumerable<MSPackage> GetOptionalPackages(this MSPackage package)
        {
            return package.Dependencies.Where(dependency => dependency.IsOptional);
        }
    }
}
