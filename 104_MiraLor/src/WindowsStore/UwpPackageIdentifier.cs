/*
 * Tells whether the running package's family name is in a given set. Detect looks up the current
 * package's family name on its first call and caches the answer in a nullable flag, so later calls
 * never look it up again. Names are compared with the HashSet's default, case-sensitive comparer.
 */
using System.Collections.Generic;
using QuareFen.Windows;

namespace MiraLor.WindowsStore;

public class UwpPackageIdentifier
{
    readonly HashSet<string> packageFamilyNames;

    bool? isPackageIdentified = null;

    public UwpPackageIdentifier(string packageFamilyName)
    {
        this.packageFamilyNames = new HashSet<string>(1);
        packageFamilyNames.Add(packageFamilyName);
    }

    public UwpPackageIdentifier(IEnumerable<string> packageFamilyNames)
    {
        this.packageFamilyNames = new HashSet<string>(packageFamilyNames);
    }

    public bool Detect()
    {
        if (!isPackageIdentified.HasValue)
        {
            string familyName = MSPackage.Current.Id.FamilyName;

            isPackageIdentified = packageFamilyNames.Contains(familyName);
        }
        
        return isPackageIdentified.Value;
    }
}
