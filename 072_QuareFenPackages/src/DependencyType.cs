/*
 * Declares two kinds of dependency: a package dependency and an external dependency.
 */
namespace QuareFen.Packages
{
    public enum DependencyType
    {
        PackageDependency,
        ExternalDependency
    }
}
