/*
 * Answers whether the docs, sheets and slides modules are present by looking up names taken from
 * the app package's optional packages. The names are read once, on the first query, and cached for
 * every later call.
 */
using Windows.ApplicationModel;
using QuareFen.Windows;

namespace MiraLor.Installations;

public class DraraTorPackageModules : IDraraTorPackageModules
{
    private bool arePackagesInitialized;
    private HashSet<string> packagesNames = new();
    
    public bool HasAll()
    {
        return HasDocs() && HasSheets() && HasSlides();
    }

    public bool HasDocs()
    {
        return HasPackage("QuareFen.DraraTor.ElranexDocs");
    }

    public bool HasSheets()
    {
        return HasPackage("QuareFen.DraraTor.TaldeTra");
    }
    
    public bool HasSlides()
    {
        return HasPackage("QuareFen.DraraTor.ElranexSlides");
    }

    private bool HasPackage(string packageName)
    {
        InitPackagesIfNeeded();
        return packagesNames.Contains(packageName);
    }

    private void InitPackagesIfNeeded()
    {
        if (!arePackagesInitialized)
        {
            var package = Package.Current;

            if (package != null)
            {
                var optionalPackages = package.GetOptionalPackages();

                // With no optional packages, the main package's own name is recorded instead, so a
                // check succeeds only when the main package carries that module's name.
                if (optionalPackages.Any())
                {
                    packagesNames = optionalPackages.Select(package => package.Id.Name).ToHashSet();
                }
                else
                {
                    packagesNames.Add(package.Id.Name);
                }
            }

            // Set even when there is no current package, which leaves the set empty so every check
            // returns false from then on.
            arePackagesInitialized = true;
        }
    }
}
