/*
 * Tells whether the running app's package family name is one of a given set, computing the answer
 * on the first Detect call and returning the cached value after that.
 */
namespace QuareFen.Windows.WindowsStore;

public class PackageFamilyIdentifier
{
    private readonly HashSet<string> packageFamilyNames;
    private bool? isPackageIdentified;
    
    public PackageFamilyIdentifier(string packageFamilyName)
    {
        this.packageFamilyNames = new HashSet<string>(1);
        this.packageFamilyNames.Add(packageFamilyName);
    }
    
    public PackageFamilyIdentifier(IEnumerable<string> packageFamilyNames)
    {
        // Duplicates collapse, and comparison uses the default string comparer, which is
        // case-sensitive.
        this.packageFamilyNames = new HashSet<string>(packageFamilyNames);
    }
    
    public bool Detect()
    {
        if (!this. isPackageIdentified.HasValue)
        {
            var packageFamilyName = MSPackage.Current.Id.FamilyName;
            this.isPackageIdentified = this.packageFamilyNames.Contains(packageFamilyName);
        }
        
        return this.isPackageIdentified.Value;
    }
}
