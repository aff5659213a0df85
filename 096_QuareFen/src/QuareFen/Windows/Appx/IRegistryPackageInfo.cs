/*
 * Carries the identity fields of a package, from full name through version, architecture, resource
 * id and publisher id to family name.
 */
namespace QuareFen.Windows.Appx;

public interface IRegistryPackageInfo
{
    string FullName { get; }
    
    string Name { get; }
    
    string Version { get; }
    
    string Architecture { get; }
    
    string ResourceId { get; }
    
    string PublisherId { get; }
    
    string FamilyName { get; }
}
