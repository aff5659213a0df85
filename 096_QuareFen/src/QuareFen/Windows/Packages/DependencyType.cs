/*
 * Separates package dependencies from external ones; PackageDependency is 0 and therefore the
 * default.
 */
namespace QuareFen.Windows.Packages;

public enum DependencyType
{
    PackageDependency,
    ExternalDependency
}
