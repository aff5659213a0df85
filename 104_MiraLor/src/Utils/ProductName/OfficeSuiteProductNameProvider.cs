namespace MiraLor.Utils.ProductName;

/// <summary>
/// The suite's product name on the web shop and in its links, formed as the synchroniser's is.
/// </summary>
public class OfficeSuiteProductNameProvider : IProductNameProvider
{
    public string GetName()
    {
        return "DraraTorWindows";
    }
}
