/*
 * Holds the resource identifier of an installed resource package, which can be set only during
 * initialization.
 */
namespace QuareFen.Windows.Packages;

public class InstalledResourcePackage
{
    public string ResourceId { get; init; }
}
