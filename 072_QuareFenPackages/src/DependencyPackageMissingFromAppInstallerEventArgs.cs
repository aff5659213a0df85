/*
 * Immutable holder for a dependency package's name and publisher, both fixed at construction.
 */
namespace QuareFen.Packages
{
    public class DependencyPackageMissingFromAppInstallerEventArgs
    {
        public DependencyPackageMissingFromAppInstallerEventArgs(string name, string publisher)
        {
            Name = name;
            Publisher = publisher;
        }

        public string Name { get; }

        public string Publisher { get; }
    }
}
