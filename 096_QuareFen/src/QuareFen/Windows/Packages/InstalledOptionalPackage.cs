/*
 * Holds the name and family name of an installed optional package, which can be set only at
 * initialization.
 */
namespace QuareFen.Windows.Packages;

public class InstalledOptionalPackage
{
    public string Name { get; init; }
    public string FamilyName { get; init; }
}
