/*
 * Supplies a product name string through GetName.
 */
namespace MiraLor.Utils.ProductName
{
    public interface IProductNameProvider
    {
        string GetName();
    }
}
