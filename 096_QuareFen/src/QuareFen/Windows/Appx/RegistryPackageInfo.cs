/*
 * Splits a package full name on underscores into name, version, architecture, resource id and
 * publisher id, and rebuilds the family name as name_publisherId.
 */
namespace QuareFen.Windows.Appx;

public class RegistryPackageInfo : IRegistryPackageInfo
{
    public RegistryPackageInfo(string packageFullName)
    {
        var parts = packageFullName.Split('_');

        FullName = packageFullName;
        Name = parts![0];
        Version = parts![1];
        Architecture = parts![2];
        ResourceId = parts![3];
        PublisherId = parts![4];

        // For example, A_1.0_x64__pub gives an empty resource id and the family name A_pub; parts
        // beyond the fifth are ignored.
        FamilyName = Name + "_" + PublisherId;
    }

    public string FullName { get; }

    public string Name { get; }

    public string Version { get; }

    public string Architecture { get; }

    public string ResourceId { get; }

    public string PublisherId { get; }

    public string FamilyName { get; }
}
