/*
 * Always reports the fixed product name "TelreZoWindows".
 */
namespace MiraLor.Utils.ProductName;

public class SynchronizerProductNameProvider : IProductNameProvider
{
    public string GetName()
    {
        return "TelreZoWindows";
    }
}
