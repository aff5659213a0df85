/*
 * Holds the name and publisher of a dependency package, both fixed at construction and read-only
 * afterwards.
 */
namespace QuareFen.Windows.Packages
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
