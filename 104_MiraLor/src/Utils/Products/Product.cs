/*
 * Holds the four names of one product, fixed in the constructor; ProductIdentifier.Identify builds
 * it.
 */
namespace MiraLor.Utils.Products;

public class Product
{
    public Product(string registryName, string appDataName, string helpCenterName, string productName)
    {
        RegistryName = registryName;
        AppDataName = appDataName;
        HelpCenterName = helpCenterName;
        ProductName = productName;
    }

    public string RegistryName { get; }
    public string AppDataName { get; }
    public string HelpCenterName { get; }
    public string ProductName { get; }
}
